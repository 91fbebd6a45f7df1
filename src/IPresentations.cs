using GlobalDataKeys;

// Web pages and videos shown by the device over the app; the id comes back when they close.
public interface IPresentations
{
	void PresentWebPage(string url, string shareMessage, ShareType shareTypes, bool showControls, int viewId);
	void PresentYoutube(string videoID, int outsideEventID);
	void PresentVimeo(string videoID, int outsideEventID);
}
