#region Using Directives

using System.IO;

#endregion

/// <summary>
/// ServerRequestGenerator is responsible for generating our URL request.
///  
/// </summary>
public class ServerRequestGenerator
{
	#region Constructors	

	public ServerRequestGenerator ()
	{

	}

	#endregion

	#region Target
	
	/// <summary>
	/// Returns the target request URL.
	/// </summary>
	/// <returns>The target GET request URL.</returns>
	/// <param name="targetID">Target ID.</param>
	public string GetTargetRequestURL(string targetID)
	{
		string ret = GetBaseRequest(GlobalDataKeys.IO.ServerRequests.RequestTypes.TARGET_GET, targetID);

		// Path.Combine inserts the platform as a path segment; if the platform were rooted it
		// would replace the whole URL.
		ret = Path.Combine(ret, App.Main.Configuration.CoreIdentity.Platform);
		
		ret += "?mobile_app_id="+ConfigurationManager.CurrentIdentity.AppID;
		
		return ret;
	}
	
	/// <summary>
	/// Returns the target POST request URL.
	/// </summary>
	/// <returns>The target POST request URL.</returns>
	/// <param name="targetID">Target ID.</param>
	public string GetTargetPostURL(string targetID)
	{
		string ret = GetBaseRequest(GlobalDataKeys.IO.ServerRequests.RequestTypes.TARGET_POST);
		
		return ret;
	}
	#endregion

	#region Card
	
	/// <summary>
	/// Returns the card request URL.
	/// </summary>
	/// <returns>The card request URL.</returns>
	/// <param name="cardID">Card ID.</param>
	public string GetCardRequestURL(int cardID)
	{
		return GetBaseRequest(GlobalDataKeys.IO.ServerRequests.RequestTypes.CARD, cardID.ToString());
	}
	#endregion
	
	#region Card Stream
	
	/// <summary>
	/// Returns the card stream URL.
	/// </summary>
	/// <returns>The card stream URL.</returns>
	public string GetCardStreamURL()
	{
		// An explicit card stream URL on the identity takes precedence over the built template.
		if(!string.IsNullOrEmpty(ConfigurationManager.CurrentIdentity.CardStreamURL))
			return ConfigurationManager.CurrentIdentity.CardStreamURL;
		else
			return GetBaseRequest(GlobalDataKeys.IO.ServerRequests.RequestTypes.CARD_STREAM, ConfigurationManager.CurrentIdentity.AppID.ToString());
	}
	#endregion
	
	#region Configuration
	
	public string GetConfigurationRequestURL()
	{
		// An app config URL overrides the identity-based template; otherwise a current identity is
		// required.
		if(!string.IsNullOrEmpty(ConfigurationManager.AppConfigURL))
			return ConfigurationManager.AppConfigURL;
		else
			return GetBaseRequest(GlobalDataKeys.IO.ServerRequests.RequestTypes.CONFIGURATION, ConfigurationManager.CurrentIdentity.AppID.ToString());
	}
	#endregion
	
	#region Base
	/// <summary>
	/// Fills the GET template with the base URL, request type and ID, in that order.
	/// </summary>
	private string GetBaseRequest(string requestType, string requestID)
	{
		string ret = string.Format(GlobalDataKeys.IO.ServerRequests.Templates.SERVER_BASE_REQUEST_TEMPLATE ,ConfigurationManager.CurrentIdentity.BaseRequestURL, requestType, requestID);
		
		return ret;
	}
	/// <summary>
	/// The POST template takes no ID; the target ID travels in the body.
	/// </summary>
	private string GetBaseRequest(string requestType)
	{
		string ret = string.Format(GlobalDataKeys.IO.ServerRequests.Templates.SERVER_BASE_REQUEST_TEMPLATE_POST, ConfigurationManager.CurrentIdentity.BaseRequestURL, requestType);
		
		return ret;
	}
	#endregion

	#region Screenshots
	public string GetScreenshotURL( string id)
	{
		return GetBaseRequest( GlobalDataKeys.IO.ServerRequests.RequestTypes.SCREENSHOT, id);
	}

	public string GetScreenshotUploadURL()
	{
		return Path.Combine(ConfigurationManager.CurrentIdentity.BaseRequestURL, GlobalDataKeys.IO.ServerRequests.RequestTypes.SCREENSHOT_UPLOAD);
	}
	#endregion
}
