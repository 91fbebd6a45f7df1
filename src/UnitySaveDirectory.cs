using System.IO;
using UnityEngine;

using Connection;
using Utilities;

/// <summary>
/// Unity save directory.
/// Used as a shorthand way to save content in a specific
/// directory by using an enum.
/// </summary>
public enum UnitySaveDirectory
{
	/*
	@breif This is the same as the assets path for all platforms except on iOS 
	where it will return <app_path>/Documents/Data
	On Unity iOS devices where it will return <app_path>/Documents/Data
	This should be used to save files that should be visible to the user when the device is plugged in.
	*/
	DataPath,
	
	/*
	@breif save in the hidden only to the project directory for each platform
	This should be used to save files that should be hidden from the user when the device is plugged in.
	Platform	Result
	Standalone	<user_home>/Library/Preferences/company_name/product_name
	Web Player	Variable (using “%AppData%” as a default)
	Web Player (Internet Explorer)	Variable (using “%AppData%” as a default)
	iOS	<app_path>/Documents
	Android	/data/data/<bundleid>/files (on most phones) or /mnt/sdcard/Android/data/<bundleid>/files (on phones with an SD slot)
	*/
	PersistantDataPath,
	
	/*
	@breif The path to the StreamingAssets folder
	On android this folder is within the apk file. Which is compressed and will return from www class but not file.
	Platform	Result
	Standalone	Path to the folder StreamingAssets next to the application folder.
	Web Player	Path to the folder StreamingAssets from the web server.
	iOS	<path to your app bundle>/Data/Raw
	Android	Path to the file inside the APK file with “jar:file://” prepended to it.
	*/
	StreamingAssetsPath,
	
	// On iOS devices the random file name generated
	// will be in <app_path>/tmp/Cache
	// On Android it will be in the apps package cache
	// On other platforms it does not appear to
	// generate a file location. 
	TemporaryCachePath
}
