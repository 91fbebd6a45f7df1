	/// <summary>
	/// Plain holder for the app's identity settings: brand, numeric id and version, request,
	/// configuration, card-stream and localization URLs, server API level, service tokens and
	/// bundle version. Setters are protected, so only this class or a subclass can assign them, and
	/// the public constructor leaves them all at null or zero. ConfigurationManager reads
	/// AppConfigLightURL or AppConfigURL from the current instance.
	/// </summary>
	public class Identity
	{
		public Identity ()
		{}
	
		public string AppBrand { get; protected set; }
		public int AppID { get; protected set; }
		public string AppVersion { get; protected set; }
		public string BaseRequestURL { get; protected set; }
		public int ServerAPILevel { get; protected set; }
		public string TestFlightToken { get; protected set; }
		public string FlurryTokenAndroid { get; protected set; }
		public string FlurryTokenIOS { get; protected set; }
		public string AppConfigURL { get; protected set; }
        public string AppConfigLightURL { get; protected set; }
        public string CardStreamURL { get; protected set; }
		public string LocalizationURL { get; protected set; }
		public string UnityBundleVersion { get; protected set; }
	
		public override string ToString ()
		{
			return string.Format ("[Identity: AppBrand={0}, AppID={1}, AppVersion={2}, BaseRequestURL={3}, ServerAPILevel={4}, TestFlightToken={5}, FlurryTokenAndroid={6}, FlurryTokenIOS={7}, AppConfigURL={8}, CardStreamURL={9}, LocalizationURL={10}, UnityBundleVersion={11}]",
				AppBrand,
				AppID,
				AppVersion,
				BaseRequestURL,
				ServerAPILevel,
				TestFlightToken,
				FlurryTokenAndroid,
				FlurryTokenIOS,
				AppConfigURL,
				CardStreamURL,
				LocalizationURL,
				UnityBundleVersion );
		}
	}
