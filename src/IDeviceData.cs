// The device's paths, language and carrier.
public interface IDeviceData
{
	string StreamingAssetsPath { get; }
	string ApplicationCachePath { get; }
	string UserPreferredLanguage { get; }
	string CarrierName { get; }
}
