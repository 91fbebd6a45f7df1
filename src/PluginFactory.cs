using System;
using UnityEngine;
using Galdarix.App.AR.Cameras;
using Galdarix.App.AR.TrackerManagers;
using GlobalDataKeys;
using App.Main;

internal class PluginFactory
{
	/// <summary>
	/// Instance of the utility plugins container.
	/// </summary>
	private static INativePluginBindings utilityPluginsInstance = null;

    /// <summary>
    /// Creates an <see cref="INativeAlertView"/> to display message to the user.
    /// </summary>
    /// <param name="title">Title text.</param>
    /// <param name="message">Message text.</param>
    /// <param name="dismissed">The dismissal callback.</param>
    public static INativeAlertView CreateAlertView(string title, string message, Action dismissed)
    {
        // The alert goes through the shared AlertViews plugin. The dismissed callback is not
        // invoked here, and callers always get null.
        Utilities.AlertViews.ShowAlertWithTitleAndMessage(title, message);
        return null;
    }

    /// <summary>
    /// This plugin method is DEPRECATED until Unity updates their UnityWebViewObject plugin.
    /// Please adjust accordingly.
    /// </summary>
    /// <returns>An INativeWebView.</returns>
    public static INativeWebView CreateNativeWebView ()
    {
        return new NativeWebViewAndroid();
    }

	/// <summary>
	/// Factory for creating one instance of the plugins container.
	/// </summary>
	public static INativePluginBindings UtilityPlugins 
	{
        get 
		{
            // Each property creates its instance lazily on first access and returns that same
            // instance afterwards. There is no locking.
            if (utilityPluginsInstance == null) 
			{
                utilityPluginsInstance = new PluginBindingsAndroid();
            }
            return utilityPluginsInstance;
        }
    }

	/// <summary>
	/// Factory for creating one instance of <see cref="Galdarix.App.AR.Cameras.CameraDevice_Vuforia"/>.
	/// </summary>
	public static ICameraDevice CameraDevice 
	{
        get 
		{
            if (cameraDeviceInstance == null) 
			{
                cameraDeviceInstance = new CameraDevice_Vuforia();
            }
            return cameraDeviceInstance;
        }
    }

	/// <summary>
	/// Factory for creating one instance of <see cref="Galdarix.App.AR.TrackerManagers.TrackerManager_Vuforia"/>.
	/// </summary>
	public static ITrackerManager TrackerManager 
	{
        get 
		{
            if (trackerManagerInstance == null) 
			{
                trackerManagerInstance = new TrackerManager_Vuforia();
            }
            return trackerManagerInstance;
        }
    }

    /// <summary>
    /// Gets the CertificateValidator plugin.
    /// </summary>
    /// <value>The CertificateValidator plugin.</value>
    public static ICertificateValidation CertificateValidator
    {
        get
        {
            if (validator == null)
            {
                validator = new MonoCertificateValidator();
            }
            return validator;
        }
    }

    /// <summary>
    /// Instantiates the appropriate decompressor (if we need to).
    /// Use AssetBundleDecompressor to access the instance.
    /// </summary>
    public static void InitDecompressor()
    {
        // Android ART builds use the managed decompressor, and every other build uses the native
        // C++ one.
        if (App.Main.Configuration.CoreIdentity.IsAndroidArt)
        {
            decompressor = new AssetBundleDecompressor_CSharp();
        }
        else
        {
            decompressor = new AssetBundleDecompressor_CPP();
        }
    }

    /// <summary>
    /// Gets the AssetBundleDecompressor plugin.
    /// </summary>
    /// <value>The AssetBundleDecompressor plugin.</value>
    /// <exception cref="MemberAccessException">If AssetBundleDecompressor hasn't been
    /// initialized using InitDecompressor()</exception>
    public static IDecompressor AssetBundleDecompressor
    {
        get
        {
            // InitDecompressor must run before this getter is used. Until then, every access
            // throws instead of returning null.
            if (decompressor == null)
            {
                throw new MemberAccessException("Attempted to access PluginFactory::AssetBundleDecompressor " +
                "before it was initialized!");
            }
            return decompressor;
        }
    }

    /// <summary>
    /// Instance of <see cref="ICameraDevice"/>.
    /// </summary>
    private static ICameraDevice cameraDeviceInstance;

	/// <summary>
	/// Instance of <see cref="Galdarix.App.AR.TrackerManagers.ITrackerManager"/>.
	/// </summary>
	private static ITrackerManager trackerManagerInstance;

	/// <summary>
	/// Instance of <see cref="ICertificateValidation"/>.
	/// </summary>
	private static ICertificateValidation validator;

    /// <summary>
    /// Instance of <see cref="IDecompressor"/>.
    /// </summary>
    private static IDecompressor decompressor;
}
