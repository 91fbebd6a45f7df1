/// <summary>
/// What EvmevanManager is doing; it follows the UI state (OnUIStateChange) and starts Unitialized
/// until Initialize runs.
/// </summary>
public enum EvmevanManagerState
{
	Unitialized,
	Inactive,
	Scanning,
	ColorRecoMode,
	TextureExtractionMode,
	MagicCrayonUnlockMode,
	Tracking,
	InstantOnMode,
	SelfieMode
}
