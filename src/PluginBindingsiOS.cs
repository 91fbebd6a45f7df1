using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GlobalDataKeys;
using UnityEngine;
using System.Runtime.InteropServices;
using Galdarix.App.AR.Cameras;
using Galdarix.App.AR.TrackerManagers;
using Utilities;

/// <summary>
/// Apple specific plugin bindings for <see cref="INativePluginBindings"/>.
/// </summary>
public class PluginBindingsiOS : NativePluginBindingsBase,
    IBundleVersion, IPrinting, IUniqueIDs,
    INativePluginBindings, IMailAndSMS,
    IPresentations, ISharePanels, IAlertViews,
    IAnalytics, ILogging, INetworkUtilities,
    IMemory, IDeviceData
{
    #region IAlertViews

    /// <summary>
    /// Creates the alert view.
    /// </summary>
    /// <returns>The alert view.</returns>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    [DllImport("__Internal")]
    private static extern uint _galdarixCreateAlertView(string title, string message);
    
    /// <summary>
    /// Shows the alert with title message and buttons.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="buttons">Buttons.</param>
    [DllImport("__Internal")]
    private static extern void _galdarixShowAlertWithTitleMessageAndButtons(string title, string message, string buttons);
    
    /// <summary>
    /// Sets the prompt colors.
    /// </summary>
    /// <param name="borderColor">Border color.</param>
    /// <param name="gradientStopOne">Gradient stop one.</param>
    /// <param name="gradientStopTwo">Gradient stop two.</param>
    [DllImport("__Internal")]
    private static extern void _galdarixSetPromptColors(uint borderColor, uint gradientStopOne, uint gradientStopTwo);
    
    /// <summary>
    /// Shows the prompt with one field.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="placeHolder">Place holder.</param>
    /// <param name="autocomplete">If set to <c>true</c> autocomplete.</param>
    [DllImport("__Internal")]
    private static extern void _galdarixShowPromptWithOneField(string title, string message, string placeHolder, bool autocomplete);
    
    /// <summary>
    /// Shows the prompt with two fields.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="message">Message.</param>
    /// <param name="placeHolder1">Place holder1.</param>
    /// <param name="placeHolder2">Place holder2.</param>
    /// <param name="autocomplete">If set to <c>true</c> autocomplete.</param>
    [DllImport("__Internal")]
    private static extern void _galdarixShowPromptWithTwoFields(string title, string message, string placeHolder1, string placeHolder2, bool autocomplete);

    public static uint CreateAlertView(string title, string message)
    {
        return _galdarixCreateAlertView(title, message);
    }

    public void ShowAlertWithTitleAndMessage(string title, string message)
    {
        // An empty bracketed list is passed so the native alert shows only its default button,
        // using the same button format that ShowAlertWithTitleMessageAndButtons forwards.
        _galdarixShowAlertWithTitleMessageAndButtons(title, message, "[]");
    }

    public void ShowAlertWithTitleMessageAndButtons(string title, string message, string buttons)
    {
        _galdarixShowAlertWithTitleMessageAndButtons(title, message, buttons);
    }

    public void SetPromptColors(uint borderColor, uint gradientStopOne, uint gradientStopTwo)
    {
        _galdarixSetPromptColors(borderColor, gradientStopOne, gradientStopTwo);
    }

    public void ShowPromptWithOneField(string title, string message, string placeHolder, bool autocomplete)
    {
        _galdarixShowPromptWithOneField(title, message, placeHolder, autocomplete);
    }

    public void ShowPromptWithTwoFields(string title, string message, string placeHolder1, string placeHolder2, bool autocomplete)
    {
        _galdarixShowPromptWithTwoFields(title, message, placeHolder1, placeHolder2, autocomplete);
    }
    #endregion

    #region IPresentations
    /// <summary>
	/// Calls out to iOS to present a web page.
	/// </summary>
    /// <param name="url">The URL.</param>
    /// <param name="shareMessage">The share message.</param>
	/// <param name="viewId">The Unity-passed view ID.</param>
	/// <param name="showExtendedControls">If set to <c>true</c> show controls.</param>
	[DllImport("__Internal")]
	private static extern void _galdarixPresentWebPage(string url, string shareMessage, int viewId, bool showExtendedControls);

    /// <summary>
    /// Presents a youtube video.
    /// </summary>
    /// <param name="videoID">Video ID.</param>
    /// <param name="outsideEventID">Outside event ID.</param>
    [DllImport("__Internal")]
    private static extern void _galdarixPresentYoutube(string videoID, int outsideEventID);

    /// <summary>
    /// Presents the vimeo.
    /// </summary>
    /// <param name="videoID">Video ID.</param>
    /// <param name="outsideEventID">Outside event ID.</param>
    [DllImport("__Internal")]
    private static extern void _galdarixPresentVimeo(string videoID, int outsideEventID);

    /// <summary>
    /// Create a web view natively on iOS and get its ID.
    /// </summary>
    [DllImport("__Internal")]
	private static extern uint _galdarixCreateWebView();
	
	/// <summary>
    /// Destroy a native web view.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixDestroyWebView(uint webViewID);
	
	/// <summary>
    /// Use to set the position of the web view relative to the unity view.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    /// <param name="x">The x co-od relative to the unity view.</param>
    /// <param name="y">The y co-od relative to the unity view.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    /// <param name="animationDuration">Animation duration.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixSetWebViewPosition(uint webViewID, float x, float y, bool animated, float animationDuration);
	
	/// <summary>
    /// Use to set the position of the web view relative to the unity view in Pixels.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    /// <param name="x">The x co-od relative to the unity view in pixels.</param>
    /// <param name="y">The y co-od relative to the unity view in pixels.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    /// <param name="animationDuration">Animation duration.</param>	
	[DllImport("__Internal")]
	private static extern void _galdarixSetWebViewPositionPixels(uint webViewID, int x, int y, bool animated, float animationDuration);
	
	/// <summary>
    /// Sets the size of the web view.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    /// <param name="animationDuration">Animation duration.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixSetWebViewSize(uint webViewID, float width, float height, bool animated, float animationDuration);

	/// <summary>
    /// Sets the size of the web view relative screen in pixels.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    /// <param name="width">Width.</param>
    /// <param name="height">Height.</param>
    /// <param name="animated">If set to <c>true</c> animated.</param>
    /// <param name="animationDuration">Animation duration.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixSetWebViewSizePixels(uint webViewID, int width, int height, bool animated, float animationDuration);
	
	/// <summary>
    /// Sets the web view URL.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    /// <param name="URL">URL.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixSetWebViewURL(uint webViewID, string URL);
	
	/// <summary>
    /// Sets a value indicating if the web view allows scrolling.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    /// <param name="allow">If set to <c>true</c> allow scrolling.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixSetWebViewAllowScrolling(uint webViewID, bool allow);
	
	/// <summary>
    /// Sets a value indicating if the web view allows pinch-zooming.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    /// <param name="allow">If set to <c>true</c> allow.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixSetWebViewAllowZooming(uint webViewID, bool allow);

	/// <summary>
    /// Shows a web view natively. Need to call twice to fully show a web view, for some known iOS/Vuforia
    /// rendering issue we're sidestepping.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixShowWebView(uint webViewID);
	
	/// <summary>
    /// Hides a web view natively.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixHideWebView(uint webViewID);

	/// <summary>
    /// Gets a value indicating whether this <see cref="PluginBindingsiOS"/> can web view go back.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    [DllImport("__Internal")]
	private static extern bool _galdarixWebViewCanGoBack(uint webViewID);
	
	/// <summary>
    /// Gets a value indicating whether this <see cref="PluginBindingsiOS"/> can web view go forward.
    /// </summary>
    /// <param name="webViewID">Web view ID.</param>
    [DllImport("__Internal")]
	private static extern bool _galdarixWebViewCanGoForward(uint webViewID);

	/// <summary>
    /// Takes a screen capture of the web view on iOS.
    /// </summary>
    /// <returns>The path for the image captured.</returns>
    /// <param name="webViewID">Web view ID.</param>
    /// <param name="pathName">Path name.</param>
    [DllImport("__Internal")]
	private static extern string _galdarixWebViewCapture(uint webViewID, string pathName);

    /// <summary>
    /// The share types are not passed on iOS. The native page offers whichever share services the
    /// device has enabled.
    /// </summary>
    public void PresentWebPage(string url, string shareMessage, ShareType shareTypes, bool showControls, int viewId)
    {
        _galdarixPresentWebPage(url, shareMessage, viewId, showControls);
    }

    public void PresentYoutube(string videoID, int outsideEventID)
    {
        _galdarixPresentYoutube(videoID, outsideEventID);
    }

    public void PresentVimeo(string videoID, int outsideEventID)
    {
        _galdarixPresentVimeo(videoID, outsideEventID);
    }

    public static uint CreateWebView()
    {
        return _galdarixCreateWebView();
    }

    public static void DestroyWebView(uint webViewID)
    {
        _galdarixDestroyWebView(webViewID);
    }

    public static void SetWebViewPosition(uint webViewID, float x, float y, bool animated, float animationDuration)
    {
        _galdarixSetWebViewPosition(webViewID, x, y, animated, animationDuration);
    }

    public static void SetWebViewPositionPixels(uint webViewID, int x, int y, bool animated, float animationDuration)
    {
        _galdarixSetWebViewPositionPixels(webViewID, x, y, animated, animationDuration);
    }

    public static void SetWebViewSize(uint webViewID, float width, float height, bool animated, float animationDuration)
    {
        _galdarixSetWebViewSize(webViewID, width, height, animated, animationDuration);
    }

    public static void SetWebViewSizePixels(uint webViewID, int width, int height, bool animated, float animationDuration)
    {
        _galdarixSetWebViewSizePixels(webViewID, width, height, animated, animationDuration);
    }

    public static void SetWebViewURL(uint webViewID, string URL)
    {
        _galdarixSetWebViewURL(webViewID, URL);
    }

    public static void SetWebViewAllowScrolling(uint webViewID, bool allow)
    {
        _galdarixSetWebViewAllowScrolling(webViewID, allow);
    }

    public static void SetWebViewAllowZooming(uint webViewID, bool allow)
    {
        _galdarixSetWebViewAllowZooming(webViewID, allow);
    }

    public static void ShowWebView(uint webViewID)
    {
        _galdarixShowWebView(webViewID);
    }

    public static void HideWebView(uint webViewID)
    {
        _galdarixHideWebView(webViewID);
    }

    public static bool WebViewCanGoBack(uint webViewID)
    {
        return _galdarixWebViewCanGoBack(webViewID);
    }

    public static bool WebViewCanGoForward(uint webViewID)
    {
        return _galdarixWebViewCanGoForward(webViewID);
    }

    public static string WebViewCapture(uint webViewID, string pathName)
    {
        return _galdarixWebViewCapture(webViewID, pathName);
    }
    #endregion

    #region INetworkUtilities

    /// <summary>
    /// Registers a URL handler.
    /// </summary>
    /// <remarks>The plugin shouldn't have to do anything for the web view to listen on the
    /// given pattern, but if we need to do something later to problems, we have the call ready to go.</remarks>
    /// <returns>The native result.</returns>
    /// <param name="pattern">Pattern.</param>
    [DllImport("__Internal")]
	private static extern int _galdarixRegisterURLHandler(string pattern);

	/// <summary>
    /// Gets the headers.
    /// </summary>
    /// <remarks>The web view will automatically call -getHeaders- after a URL response, so this exists as a stub.</remarks>
    /// <returns>The headers.</returns>
    /// <param name="url">URL.</param>
    [DllImport("__Internal")]
	private static extern int _galdarixGetHeaders(string url);
	
	/// <summary>
    /// Gets the network status.
    /// </summary>
    /// <returns>The network status.</returns>
    [DllImport("__Internal")]
	private static extern string _galdarixNetworkStatus();

    public int RegisterURLHandler(string pattern)
    {
        return _galdarixRegisterURLHandler(pattern);
    }

    public int GetHeaders(string url)
    {
        return _galdarixGetHeaders(url);
    }

    /// <summary>
    /// Gets the type of the active network.
    /// </summary>
    /// <value>The type of the active network.</value>
    public string ActiveNetworkType
    {
        get
        {
            return _galdarixNetworkStatus();
        }
    }
    #endregion

    #region IMailAndSMS

    /// <summary>
    /// Checks if email is available.
    /// </summary>
    /// <returns>The email available.</returns>
    [DllImport("__Internal")]
	private static extern bool _galdarixIsEmailAvailable();
	
	/// <summary>
    /// Checks if SMS is available.
    /// </summary>
    /// <returns>The SMS available.</returns>
    [DllImport("__Internal")]
	private static extern bool _galdarixIsSMSAvailable();
	
	/// <summary>
    /// Shows the mail composer.
    /// </summary>
    /// <param name="toAddress">To address.</param>
    /// <param name="subject">Subject.</param>
    /// <param name="body">Body.</param>
    /// <param name="isHTML">If set to <c>true</c> is HTML.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixShowMailComposer(string toAddress, string subject, string body, bool isHTML);
	
	/// <summary>
    /// Shows the mail composer with attachment.
    /// </summary>
    /// <param name="filePathToAttachment">File path to attachment.</param>
    /// <param name="attachementMimeType">Attachement mime type.</param>
    /// <param name="attachmentFilename">Attachment filename.</param>
    /// <param name="toAddress">To address.</param>
    /// <param name="subject">Subject.</param>
    /// <param name="body">Body.</param>
    /// <param name="isHTML">If set to <c>true</c> is HTML.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixShowMailComposerWithAttachment(string filePathToAttachment, string attachementMimeType,
		string attachmentFilename, string toAddress, string subject, string body, bool isHTML);
	
	/// <summary>
    /// Shows the SMS composer.
    /// </summary>
    /// <param name="body">Body.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixShowSMSComposer(string body);

    public bool IsEmailAvailable
    {
        get
        {
            return _galdarixIsEmailAvailable();
        }
    }

    public bool IsSMSAvailable
    {
        get
        {
            return _galdarixIsSMSAvailable();
        }
    }

    public void ShowMailComposer(string toAddress, string subject, string body, bool isHTML)
    {
        _galdarixShowMailComposer(toAddress, subject, body, isHTML);
    }

    /// <summary>
    /// Takes a screenshot and shows the mail composer with it attached.
    /// </summary>
    public IEnumerator ShowMailComposerWithScreenshot(MonoBehaviour mono, string toAddress, string subject, string body, bool isHTML)
    {
        // A fresh GUID name keeps each screenshot from overwriting one taken earlier or still
        // waiting to be attached.
        string tempName = Guid.NewGuid() + ".png";
        // Waiting for the capture coroutine to finish makes sure the file exists before the
        // composer tries to attach it.
        yield return mono.StartCoroutine(Utilities.Core.TakeScreenShot(tempName, null));
        // The path is built on the assumption that TakeScreenShot writes the file under
        // persistentDataPath using the bare name it is given.
        string path = Application.persistentDataPath + "/" + tempName;
        ShowMailComposerWithAttachment(path, "image/png", "screenshot.png", toAddress, subject, body, isHTML);
    }

    public void ShowMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string attachmentFilename, string toAddress, string subject, string body, bool isHTML)
    {
        _galdarixShowMailComposerWithAttachment(filePathToAttachment, attachmentMimeType, attachmentFilename, toAddress, subject, body, isHTML);
    }

    public void ShowSMSComposer(string body)
    {
        _galdarixShowSMSComposer(body);
    }
    #endregion

    #region ISharePanels

    /// <summary>
	/// Shows the iOS share panel using the message passed. This panel is composed of the social / messaging
	/// services the user has enabled on their device, and is used to produce the desired message / string in the
	/// desired format.
	/// </summary>
	/// <param name="shareMessage">The message string to share.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="viewId">The Unity-passed view ID.</param>
	[DllImport("__Internal")]
	private static extern void _galdarixShowSharePanelForMessage(string shareMessage, string subject, int viewId);

	/// <summary>
	/// Shows the iOS share panel using a URL and a message. These arguments are combined and linked correctly before
	/// being sent to the feed.
	/// </summary>
	/// <param name="shareURL">The URL to share.</param>
	/// <param name="shareMessage">The message to share.</param>
	/// <param name="subject">Subject.</param>
    /// <param name="mediaURL">A media url, which is a file associated with the URL (a video, etc)</param>
    /// <param name="imageURL">An image <see cref="UnityEngine.Texture2D"/> URL, to be included.</param>
	/// <param name="viewId">The Unity-passed view ID.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixShowSharePanelForURL(string shareURL, string shareMessage, string subject, string mediaURL, string imageURL, int viewId);
	
	/// <summary>
	/// Shows the iOS share panel using an image file path and a message. These arguments are combined correctly as
	/// appropriate for the social media service.
	/// </summary>
	/// <param name="imagePath">The full local file path to a .jpg or .png file.</param>
	/// <param name="shareMessage">The message to share.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="mediaURL">A media url, which is a file associated with the URL (a video, etc)</param>
	/// <param name="viewId">The Unity-passed view ID.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixShowSharePanelForImage(string imagePath, string shareMessage, string subject, string mediaURL, int viewId);
	
	/// <summary>
	/// Shows the iOS share panel using a URL, image file path, and a message.
	/// </summary>
	/// <param name="shareURL">The URL to share.</param>
	/// <param name="imagePath">The full local file path to a .jpg or .png file.</param>
	/// <param name="shareMessage">The message to share.</param>
	/// <param name="subject">Subject.</param>
	/// <param name="viewId">The Unity-passed view ID.</param>
    [DllImport("__Internal")]
	private static extern void _galdarixShowSharePanelForURLAndImage(string shareURL, string imagePath, string shareMessage, string subject, int viewId);

    public void ShowSharePanelForMessage(string shareMessage, string subject, ShareType shareMethods, int viewId)
    {
        _galdarixShowSharePanelForMessage(shareMessage, subject, viewId);
    }

    public void ShowSharePanelForURL(string shareURL, string shareMessage, string subject, string mediaURL, ShareType shareMethods, int viewId)
    {
        // The image argument is the local cached path of the media URL. The two native arguments
        // therefore point at the same asset, once remote and once local.
        _galdarixShowSharePanelForURL(shareURL, shareMessage, subject, mediaURL, IOManager.GetLocalPath(mediaURL), viewId);
    }

    public void ShowSharePanelForImage(string imagePath, string shareMessage, string subject, string mediaURL, ShareType shareMethods, int viewId)
    {
        _galdarixShowSharePanelForImage(imagePath, shareMessage, subject, mediaURL, viewId);
    }

    public void ShowSharePanelForURLAndImage(string shareURL, string imagePath, string shareMessage, string subject, ShareType shareMethods, int viewId)
    {
        _galdarixShowSharePanelForURLAndImage(shareURL, imagePath, shareMessage, subject, viewId);
    }

    #endregion

    #region IUniqueIDs

    /// <summary>
    /// Gets the vendor ID
    /// </summary>
    [DllImport("__Internal")]
    private static extern string _galdarixGetVendorID();

    /// <summary>
    /// Gets the Apple advertiser ID
    /// </summary>
    [DllImport("__Internal")]
    private static extern string _galdarixGetAppleAdvertiserID();

    /// <summary>
    /// Gets the Apple advertiser or vendor ID
    /// </summary>
    [DllImport("__Internal")]
    private static extern string _galdarixGetAppleAdvertiserOrVendorID();

    public string VendorID
    {
        get
        {
            return _galdarixGetVendorID();
        }
    }

    public string AdvertiserID
    {
        get
        {
            return _galdarixGetAppleAdvertiserID();
        }
    }

    public string AppleAdvertiserOrVendorID
    {
        get
        {
            return _galdarixGetAppleAdvertiserOrVendorID();
        }
    }

    #endregion

    #region INativePluginBindings

    /// <summary>
    /// Checks for camera video permission.
    /// </summary>
    [DllImport("__Internal")]
	private static extern bool _galdarixHasVideoPermission(bool askForPermissionIfNotDetermined);

	/// <summary>
	/// Requests the location permission.
	/// </summary>
	/// <param name="alwaysOn">If set to <c>true</c> always on.</param>
	[DllImport("__Internal")]
	private static extern void _galdarixRequestLocationPermission(bool alwaysOn);
	
	/// <summary>
	/// Gets the streaming assets path.
	/// </summary>
	/// <returns>The streaming assets path.</returns>
	[DllImport("__Internal")]
	private static extern string _galdarixGetStreamingAssetsPath();
	
	/// <summary>
	/// Gets the application cache path.
	/// </summary>
	/// <returns>The application cache path.</returns>
	[DllImport("__Internal")]
	private static extern string _galdarixGetAppCachePath();

	/// <summary>
	/// Gets the user's preferred language.
	/// </summary>
	/// <returns>The user's preferred language.</returns>
	[DllImport("__Internal")]
	private static extern string _galdarixUserPreferredLanguage();

	/// <summary>
	/// Gets the carrier name.
	/// </summary>
	/// <returns>The carrier name.</returns>
	[DllImport("__Internal")]
	private static extern string _galdarixCarrierName();
	
	/// <summary>
	/// Gets the mobile country code.
	/// </summary>
	/// <returns>The mobile country code.</returns>
	[DllImport("__Internal")]
	private static extern string _galdarixMobileCountryCode();
	
	/// <summary>
	/// Gets the mobile network code.
	/// </summary>
	/// <returns>The mobile network code.</returns>
	[DllImport("__Internal")]
	private static extern string _galdarixMobileNetworkCode();

    public override bool GetCameraVideoPermission(bool ask)
    {
        return _galdarixHasVideoPermission(ask);
    }

    public override void RequestLocationPermission(bool alwaysOn)
    {
        _galdarixRequestLocationPermission(alwaysOn);
    }

    public override string StreamingAssetsPath
    {
        get
        {
            return _galdarixGetStreamingAssetsPath();
        }
    }

    public override string ApplicationCachePath
    {
        get
        {
            return _galdarixGetAppCachePath();
        }
    }

    public string UserPreferredLanguage
    {
        get
        {
            return _galdarixUserPreferredLanguage();
        }
    }

    public string CarrierName
    {
        get
        {
            return _galdarixCarrierName();
        }
    }

    public string MobileCountryCode
    {
        get
        {
            return _galdarixMobileCountryCode();
        }
    }

    public string MobileNetworkCode
    {
        get
        {
            return _galdarixMobileNetworkCode();
        }
    }

    #endregion

    #region IBundleVersion

    /// <summary>
    /// Gets the version.
    /// </summary>
    /// <returns>The version.</returns>
    [DllImport("__Internal")]
	private static extern string _galdarixGetBundleVersion();

    public string BundleVersion
    {
        get
        {
            return _galdarixGetBundleVersion();
        }
    }

    #endregion

    #region other native functions
    private string streamingAssetsPath;

    private string temporaryCachePath;

    private GameObject unityMessageTarget;

    [DllImport("__Internal")]
	private static extern void _galdarixSetUnityMessageTarget(string objectName);
	
	/// <summary>
	/// Sets the temporary cache path.
	/// </summary>
	/// <param name="temporaryCachePath">Temporary cache path.</param>
	[DllImport("__Internal")]
	private static extern void _galdarixSetTemporaryCachePath(string temporaryCachePath);

	/// <summary>
	/// Shuts down the native part of the app on iOS.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void _galdarixShutdown();

    public override GameObject UnityMessageTarget
    {
        get
        {
            return unityMessageTarget;
        }
        set
        {
            unityMessageTarget = value;
            // value.name is read before the native call, so a null target throws here, after the
            // field has already been set.
            Utilities.Log.Debug("SETTING TARGET NAME: " + value.name);
            // Native code sends its messages to the GameObject with this name, so renaming the
            // object breaks those callbacks.
            _galdarixSetUnityMessageTarget(value.name);
        }
    }

    public string TemporaryCachePath
    {
        get
        {
            return temporaryCachePath;
        }
        set
        {
            // The path is stored first and then pushed to native, so the getter and the native
            // side hold the same value.
            temporaryCachePath = value;
            _galdarixSetTemporaryCachePath(temporaryCachePath);
        }
    }

    public override void Shutdown()
    {
        _galdarixShutdown();
    }
	#endregion

	#region IMemory

	/// <summary>
	/// Returns the memory used on the native iOS side.
	/// </summary>
	/// <returns>Memory used.</returns>
	[DllImport("__Internal")]
	private static extern int _galdarixMemoryUsed();
	
	/// <summary>
	/// Returns the free memory on the native iOS side.
	/// </summary>
	/// <returns>The free.</returns>
	[DllImport("__Internal")]
	private static extern int _galdarixMemoryFree();
	
	/// <summary>
	/// Returns the total memory on the native iOS side.
	/// </summary>
	/// <returns>The physical.</returns>
	[DllImport("__Internal")]
	private static extern int _galdarixMemoryPhysical();

    public int Used
    {
        get
        {
            return _galdarixMemoryUsed();
        }
    }

    public int Free
    {
        get
        {
            return _galdarixMemoryFree();
        }
    }

    public int PhysicalMemory
    {
        get
        {
            return _galdarixMemoryPhysical();
        }
    }
	#endregion
	
	#region IPrinting

    private static JSONSerializer jsonSerializer = new JSONSerializer();

    /// <summary>
    /// Completion handlers for pending camera roll saves, keyed by the native save ID.
    /// </summary>
    private static Dictionary<uint, Action<bool>> saveImageCallbacks = new Dictionary<uint, Action<bool>>();

	/// <summary>
	/// Prints an image.
	/// </summary>
	/// <param name="imagePath">Image path.</param>
	[DllImport("__Internal")]
	private static extern void _galdarixPrintImage(string imagePath);

	/// <summary>
    /// Saves the image to camera roll.
    /// </summary>
    /// <returns>The saved image.</returns>
    /// <param name="imagePath">Image path.</param>
    [DllImport("__Internal")]
	private static extern uint _galdarixSaveImageToCameraRoll(string imagePath);

    public void PrintImage(string imagePath)
    {
        _galdarixPrintImage(imagePath);
    }

    public bool PrintingIsAvailable()
    {
        return true;
    }

    /// <summary>
    /// A save ID of zero means the native side did not start the save. In that case no callback is
    /// registered and no completion event is expected.
    /// </summary>
    public void SaveImage(string imagePath, Action<bool> completionHandler = null)
    {
        uint saveId = _galdarixSaveImageToCameraRoll(imagePath);
        if (saveId > 0)
        {
            if (completionHandler != null)
            {
                // Dictionary.Add throws if native code returns an ID that is still pending.
                saveImageCallbacks.Add(saveId, completionHandler);
            }
            // Removing the handler before adding it keeps exactly one subscription, however many
            // saves are started.
            Utilities.Core.Instance.saveImageCompleteEvent -= SaveImageComplete;
            Utilities.Core.Instance.saveImageCompleteEvent += SaveImageComplete;
        }
        else
        {
            Utilities.Log.Error("Failed to save image from path '" + imagePath + "'");
        }
    }

    /// <summary>
    /// The result is a JSON object with optional "error", "id" and "success" string entries.
    /// </summary>
    private void SaveImageComplete(string result)
    {
        Utilities.Log.Verbose("saveImageComplete: '" + result + "'");
        Dictionary<string, string> resultData = jsonSerializer.Deserialize<Dictionary<string, string>>(result);
        string error = null;
        string idString = null;
        string successString = null;
        uint id = 0;

        // The error alert is shown on its own path. A callback can still run for the same result
        // if an ID and a success flag are also present.
        if (resultData.TryGetValue("error", out error))
        {
            Utilities.Log.Warning("SaveImageComplete with error '" + error + "'");
            // This exact native error text selects the photo-unavailable message. Any other error
            // text shows the generic photo error.
            if (error == "Data unavailable")
            {
                PluginFactory.CreateAlertView(Localization.Get(ErrorKeys.PHOTO_UNAVAILABLE_ERROR_TITLE),
                    Localization.Get(ErrorKeys.PHOTO_UNAVAILABLE_ERROR), () => { });
            }
            else
            {
                PluginFactory.CreateAlertView(Localization.Get(ErrorKeys.PHOTO_ERROR_TITLE),
                    Localization.Get(ErrorKeys.PHOTO_ERROR), () => { });
            }
        }

        bool success;
        // If the ID or the success flag is missing or cannot be parsed, no callback is invoked and
        // any pending entry stays in the dictionary.
        if (resultData.TryGetValue("id", out idString) && resultData.TryGetValue("success", out successString) &&
            uint.TryParse(idString, out id) && bool.TryParse(successString, out success))
        {
            Action<bool> callback;
            if (saveImageCallbacks.TryGetValue(id, out callback))
            {
                Utilities.Log.Verbose("saveImageComplete calling back for id " + id);
                callback(success);
                // The entry is removed only after the callback returns, so a callback that throws
                // leaves its entry behind.
                saveImageCallbacks.Remove(id);
            }
            else
            {
                Utilities.Log.Verbose("saveImageComplete no callback found for id " + id);
            }
        }
    }

    #endregion

    #region IAnalytics
    /// <summary>
	/// Calls to log a Flurry event
	/// </summary>
	/// <param name="eventName">Event name.</param>
	/// <param name="paramsData">Parameters data.</param>
	[DllImport("__Internal")]
	private static extern void _galdarixFlurryLog(string eventName, string paramsData);

    public void FlurryLog(string eventName, Dictionary<string, string> paramsData)
    {
        // Each pair becomes "key=value" followed by a newline. For example, {a:1, b:2} becomes
        // "a=1\nb=2\n". An empty dictionary sends an empty string, and a null dictionary throws
        // before the native call.
        string paramsString = string.Empty;
        foreach (KeyValuePair<string, string> pair in paramsData)
        {
            paramsString += pair.Key + "=" + pair.Value + "\n";
        }
        _galdarixFlurryLog(eventName, paramsString);
    }
    #endregion

    #region ILogging

    /// <summary>
    /// Logs the native message.
    /// </summary>
    [DllImport("__Internal")]
	private static extern void _galdarixLog(int level, string message, string stackTrace);

    /// <summary>
    /// An explicit stack trace always wins. Without one, only Error and higher levels capture the
    /// current Unity stack trace, which keeps lower-level logging cheap.
    /// </summary>
    public void Log(LogLevel level, string message, string stackTrace = null)
    {
        if (stackTrace != null)
        {
            _galdarixLog((int)level, message, stackTrace);
        }
        else if (level >= LogLevel.ERROR)
        {
            _galdarixLog((int)level, message, StackTraceUtility.ExtractStackTrace());
        }
        else
        {
            _galdarixLog((int)level, message, null);
        }
    }
	#endregion

	#region IErrorAlertsOld

	/// <summary>
	/// Calls to send an analytics event
	/// </summary>
	/// <param name="eventType">Event type.</param>
	/// <param name="eventData">Event data.</param>
	[DllImport("__Internal")]
	private static extern void _galdarixReportEvent(string eventType, string eventData);

	/// <summary>
	/// Calls to send a crash report
	/// </summary>
	[DllImport("__Internal")]
	private static extern void _galdarixReportCrash();

    public void ReportEvent(string eventType, string eventData)
    {
        _galdarixReportEvent(eventType, eventData);
    }

    public void ReportCrash()
    {
        _galdarixReportCrash();
    }
	#endregion

    #region INativePluginBindings
    [DllImport("__Internal")]
    private static extern void _CheckCameraAuthorization();

    [DllImport("__Internal")]
    private static extern void _ShowAlertNoCameraAccess(string title, string msg, string btnTitle);

    public static void CheckCameraAuthorization()
    {
        // The native symbol exists only in the iOS player, so the call is skipped on other
        // platforms and in the editor.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _CheckCameraAuthorization();
        }
    }

    public static void ShowAlertNoCameraAccess(string title, string msg, string btnTitle)
    {
        _ShowAlertNoCameraAccess(title, msg, btnTitle);
    }
    #endregion

}
