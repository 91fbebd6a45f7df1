using System;
using UnityEngine;

public class DeviceData
{	
	private string manufacturer;
	private string model;
	private string modelRegex;
	
	public DeviceData(){}
	
	/// <summary>
	/// The manufacturer, when given, must match. After that either an exact model or the regex must
	/// match; both checks ignore case.
	/// </summary>
	public bool Matches
	{
		get
		{
			// Uses the Android Build class, so this needs an Android runtime.
			AndroidJavaClass buildClass = new AndroidJavaClass("android.os.Build");
			
			string buildManufacturer = buildClass.GetStatic<string>("MANUFACTURER");
			if(!string.IsNullOrEmpty(manufacturer) && string.Compare(manufacturer, buildManufacturer, StringComparison.OrdinalIgnoreCase) != 0)
			{
				// if a manufacturer is specified but it does not match what this device is stop here and return false
				return false;
			}
			
			string buildModel = buildClass.GetStatic<string>("MODEL");
			if(!string.IsNullOrEmpty(model) && string.Compare(model, buildModel, StringComparison.OrdinalIgnoreCase) == 0)
			{
				// a model string is specified and it matches this device
				return true;
			}
			
			if(!string.IsNullOrEmpty(modelRegex) && System.Text.RegularExpressions.Regex.IsMatch(buildModel, modelRegex, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
			{
				// a modelRegex string is specified and it matches this device
				return true;
			}
			
			// no model or modelRegex given or neither matched this device
			return false;
		}
	}
}
