/*
 * One help page entry read through JSON or Unity serialization: a name plus raw thumbnail, overlay
 * and target-data paths, each expanded against the content base whenever its getter runs.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class PageHelperItem
{
	[JsonProperty]
	[SerializeField]
	public string name;

	[JsonProperty]
	[SerializeField]
	string thumbnailPath;

	[JsonProperty]
	[SerializeField]
	string overlayPath;

	[JsonProperty]
	[SerializeField]
	string targetDataPath;

	public string ThumbnailPath
	{
		get
		{
			// The literal "#ContentBase" marker is swapped for the current content base, so the
			// stored path must not be null.
			return thumbnailPath.Replace("#ContentBase", ARManager.ContentBase);
		}
	}

	public string TargetDataPath
	{
		get
		{
			return JSONSerializer.InsertContentBase(targetDataPath);
		}
	}
	
	public string OverlayPath
	{
		get
		{
			return JSONSerializer.InsertContentBase(overlayPath);
		}
	}
}
