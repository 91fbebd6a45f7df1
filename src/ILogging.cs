// The device's log.
public interface ILogging
{
}
