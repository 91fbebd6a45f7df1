/*
 * Abstract base that each platform's bindings extend, supplying permission requests, storage
 * paths, the Unity message target and shutdown.
 */
using UnityEngine;

// What every platform's plugin bindings must answer themselves.
public abstract class NativePluginBindingsBase
{
	public abstract bool GetCameraVideoPermission(bool ask);
	public abstract void RequestLocationPermission(bool alwaysOn);
	public abstract string StreamingAssetsPath { get; }
	public abstract string ApplicationCachePath { get; }
	public abstract GameObject UnityMessageTarget { get; set; }
	public abstract void Shutdown();
}
