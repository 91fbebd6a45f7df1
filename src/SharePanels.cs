/*
 * Static helpers open the native share sheet for a URL, for an image file, or for a new
 * screenshot. The first two log and then hand off to PluginFactory.UtilityPlugins. The screenshot
 * helper ends in the image helper once the capture coroutine calls back. Share-card data classes
 * and the ISharePanels interface follow.
 */
using System.IO;
using UnityEngine;
using System.Runtime.Serialization.Json;
using GlobalDataKeys;
using Utilities;

namespace Utilities
{
    // The device's share sheet, through the native plugin; the view id is passed on to it (-1: none).
    public static class SharePanels
    {
        /// <summary>
        /// The plugin takes the arguments in another order, with mediaUrl placed ahead of
        /// shareTypes.
        /// </summary>
        public static void ShowSharePanelForURL(string url, string message, string subject, ShareType shareTypes, AExperience experience, int viewId, string mediaUrl)
        {
            Log.Debug(string.Format("SharePanels: ShowSharePanelForURL: \"{0}\" (media \"{1}\").", url, mediaUrl));
            PluginFactory.UtilityPlugins.ShowSharePanelForURL(url, message, subject, mediaUrl, shareTypes, viewId);
        }

        public static void ShowSharePanelForImage(string imagePath, string message, string subject, ShareType shareTypes, AExperience experience, int viewId, string mediaUrl)
        {
            Log.Debug(string.Format("SharePanels: ShowSharePanelForImage: \"{0}\" (media \"{1}\").", imagePath, mediaUrl));
            PluginFactory.UtilityPlugins.ShowSharePanelForImage(imagePath, message, subject, mediaUrl, shareTypes, viewId);
        }

        // Takes a screenshot at the end of the frame and shares it as an image.
        public static void ShowSharePanelForScreenshot(string message, string subject, ShareType shareTypes, AExperience experience)
        {
            // The name is fixed before the coroutine starts, so the capture and the later share
            // point to the same file.
            string fileName = Core.GetTimestampedScreenshotFilename();
            // Loom.Current runs the capture, and the delegate runs only when Core.TakeScreenShot
            // invokes it, so sharing waits for the file.
            Loom.Current.StartCoroutine(Core.TakeScreenShot(fileName, delegate()
            {
                // The full path is persistentDataPath joined with the name. No media URL is
                // passed.
                ShowSharePanelForImage(Path.Combine(Application.persistentDataPath, fileName), message, subject, shareTypes, experience, -1, null);
            }));
        }
    }
}

/// <summary>
/// An empty base that AppShareData and ContentShareData derive from.
/// </summary>
public class ShareCardData
{}
public class AppShareData:ShareCardData
{
    public string failureMessage { get; set; }
    public string shareMessage { get; set; }
    public string subject { get; set; }
    /// <summary>
    /// Held here as a string, while ISharePanels takes a ShareType.
    /// </summary>
    public string shareMethods { get; set; }
}
public class ContentShareData : ShareCardData
{
    public string startURL { get; set; }
    public string imageURL { get; set; }
    public string mediaURL { get; set; }
}

public interface ISharePanels
{
    /// <summary>
    /// Each method takes the channels as ShareType flags and a view id.
    /// </summary>
    void ShowSharePanelForMessage( string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, int viewId );
    void ShowSharePanelForURL( string shareURL, string shareMessage, string subject, string mediaURL, GlobalDataKeys.ShareType shareMethods, int viewId );
    void ShowSharePanelForImage( string imagePath, string shareMessage, string subject, string mediaURL, GlobalDataKeys.ShareType shareMethods, int viewId );
    /// <summary>
    /// Unlike the URL and image variants, this one takes no media URL.
    /// </summary>
    void ShowSharePanelForURLAndImage( string shareURL, string imagePath, string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, int viewId );
}
