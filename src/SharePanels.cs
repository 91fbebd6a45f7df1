using UnityEngine;
using System.Runtime.Serialization.Json;
using GlobalDataKeys;
using Utilities;

/// <summary>
/// Carries no members; it exists only as the common base type of AppShareData and ContentShareData.
/// </summary>
public class ShareCardData
{}
public class AppShareData:ShareCardData
{
    public string failureMessage { get; set; }
    public string shareMessage { get; set; }
    public string subject { get; set; }
    /// <summary>
    /// Kept as a string here, while the panel methods take ShareType flags, so a conversion is
    /// needed before it can be passed on.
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
    /// shareMethods is a flag set, so methods combine: EMAIL | PRINT gives 4 + 16 = 20.
    /// </summary>
    void ShowSharePanelForMessage( string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, int viewId );
    void ShowSharePanelForURL( string shareURL, string shareMessage, string subject, string mediaURL, GlobalDataKeys.ShareType shareMethods, int viewId );
    void ShowSharePanelForImage( string imagePath, string shareMessage, string subject, string mediaURL, GlobalDataKeys.ShareType shareMethods, int viewId );
    void ShowSharePanelForURLAndImage( string shareURL, string imagePath, string shareMessage, string subject, GlobalDataKeys.ShareType shareMethods, int viewId );
}
