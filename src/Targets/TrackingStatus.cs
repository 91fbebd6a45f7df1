using Targets.Chapters;
using Targets.Chapters.Data;
using TrackingEffects;
using UnityEngine;

namespace Targets
{
	/// <summary>
	/// Tracking status. 
	/// This is the tracking stage that a target can be in and is used for:
	///		1) Clarity so we have obvious definitions for what stage a target is in. ex. 2 = Tracking
	/// </summary>
	public enum TrackingStatus
	{
		/// <summary>
		/// Unloaded is 0, so an unset TrackingStatus field reads as Unloaded.
		/// </summary>
		Unloaded,
		Untracked,
		Tracking,
		ExtendedTracking
	}
}
