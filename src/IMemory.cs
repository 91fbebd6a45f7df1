// The device's memory figures.
public interface IMemory
{
	int Used { get; }
	int Free { get; }
	int PhysicalMemory { get; }
}
