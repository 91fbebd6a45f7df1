// An alert shown by the device.
public interface INativeAlertView
{
}
