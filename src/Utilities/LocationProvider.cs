/*
 * Keeps the device location in one shared CoordinateResult, switched by two flags that must both
 * be true. Either setter calls Refresh, which acts only when the combined value changes. Switching
 * on asks for location permission and starts AcquireCoordinates on Loom.Current; switching off
 * stops Unity's location service. The coroutine clears acquired and failed, waits for the service
 * to start, then reads one latitude and longitude pair.
 */
using System.Collections;
using UnityEngine;

namespace Utilities
{
	// The device's position, from Unity's location service once both the configuration and the user
	// allow it. Coordinates is never null: enabled while allowed, then acquired or failed.
	public static class LocationProvider
	{
		private const float START_TIMEOUT = 20f;

		private static bool configurationAllowsGPS;

		private static bool allowGPS;

		private static readonly CoordinateResult coordinates = new CoordinateResult();

		public static bool ConfigurationAllowsGPS
		{
			set
			{
				configurationAllowsGPS = value;
				Refresh();
			}
		}

		public static bool AllowGPS
		{
			set
			{
				allowGPS = value;
				Refresh();
			}
		}

		public static CoordinateResult Coordinates
		{
			get { return coordinates; }
		}

		// Called on the main thread (configuration, menus).
		private static void Refresh()
		{
			bool enabled = configurationAllowsGPS && allowGPS;
			// Setting a flag to the value it already has does nothing, so permission is requested
			// and the coroutine started once per switch-on. For example, with the configuration
			// on, setting AllowGPS to true twice starts one coroutine.
			if (enabled == coordinates.enabled)
			{
				return;
			}
			coordinates.enabled = enabled;
			if (enabled)
			{
				PluginFactory.UtilityPlugins.RequestLocationPermission(false);
				Loom.Current.StartCoroutine(AcquireCoordinates());
			}
			else
			{
				Input.location.Stop();
			}
		}

		private static IEnumerator AcquireCoordinates()
		{
			coordinates.acquired = false;
			coordinates.failed = false;
			if (!Input.location.isEnabledByUser)
			{
				Log.Warning("LocationProvider: AcquireCoordinates: Location is off on the device.");
				coordinates.failed = true;
				yield break;
			}

			Input.location.Start();
			float timeout = Time.realtimeSinceStartup + START_TIMEOUT;
			while (Input.location.status == LocationServiceStatus.Initializing && Time.realtimeSinceStartup < timeout)
			{
				yield return null;
			}

			// This branch is also reached when the 20 seconds run out while the service is still
			// Initializing, so a slow start counts as failed.
			if (Input.location.status != LocationServiceStatus.Running)
			{
				Log.Warning("LocationProvider: AcquireCoordinates: The location service did not start: " + Input.location.status);
				coordinates.failed = true;
				yield break;
			}
			coordinates.coordinates = new Vector2(Input.location.lastData.latitude, Input.location.lastData.longitude);
			coordinates.acquired = true;
		}
	}
}
