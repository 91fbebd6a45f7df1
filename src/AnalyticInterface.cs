using System;

// The interface an analytics event comes from. Flags, so that a set of them can be named at once;
// an event read back from the cache file carries None, as its owner is not written there.
[Flags]
public enum AnalyticInterface
{
	None = 0,
	ApplicationAnalytics = 1,
	TargetAnalytics = 2,
	ExperienceAnalytics = 4,
	VideoAnalytics = 8,
	AudioAnalytics = 16,
	ErrorAnalytics = 32,
	Analytics4D = 64
}
