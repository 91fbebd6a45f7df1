// The app's version as the device's package gives it.
public interface IBundleVersion
{
}
