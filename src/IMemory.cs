// The device's memory figures.
public interface IMemory
{
}
