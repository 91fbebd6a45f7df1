/*
 * Settings for a VWSScanner: Create adds that component to the container's game object and
 * initializes it with the two stored keys, the error timeout (7.5 seconds by default) and the
 * container's callbacks. Equality compares only the keys, so settings differing only in timeout
 * count as equal.
 */
using UnityEngine;

public class VWSData : ScannerData
{
	string accessKey;
	string secretKey;
	double errorTimeoutSeconds = 7.5;

	public VWSData()
	{
		
	}
	
	public VWSData(string accessKey, string secretKey, double errorTimeoutSeconds)
	{
		this.accessKey = accessKey;
		this.secretKey = secretKey;
		this.errorTimeoutSeconds = errorTimeoutSeconds;
	}

	public override ScannerBase Create(ARManager container)
	{
		var scanner = container.gameObject.AddComponent<VWSScanner>();
		scanner.Init(accessKey, secretKey, errorTimeoutSeconds, container.RegisterARStateChange, container.AddTarget);
		return scanner;
	}

	public override bool Equals(object obj)
	{
		VWSData vwsData = obj as VWSData;
		if(vwsData == null)
			return false;
		return accessKey == vwsData.accessKey
			&& secretKey == vwsData.secretKey;
	}
}
