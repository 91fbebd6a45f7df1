// Stand-in for Vuforia 4 (QCAR): the host's side of the camera, not part of Vuforia's API. The host says which
// targets are in front of the camera and gives the camera image as a PNG file; each frame the stand-in turns
// that into trackable states and cloud results. Written from the callers in src/; see README.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Vuforia
{
	public static class CameraStandIn
	{
		class ShownTarget
		{
			internal string uniqueTargetId;
			internal string metaData;
			internal Vector2 size;
		}

		static readonly Dictionary<string, ShownTarget> shown = new Dictionary<string, ShownTarget>();

		// The target names of every dataset XML under the app's StreamingAssets/QCAR, read once after a reset.
		static HashSet<string> appTargets;

		// The camera image the host gave, or null.
		public static Texture2D CameraImage { get; private set; }

		// Whether the camera's flash torch is on.
		public static bool FlashTorchOn
		{
			get { return CameraDevice.Instance.TorchOn; }
		}

		static CameraStandIn()
		{
			EngineLoop.Resetting += Reset;
			Camera.renderSource = camera => CameraDevice.Instance.IsStarted ? CameraImage : null;
		}

		// Puts a target in front of the camera. A loaded dataset's target becomes tracked on the next frame; a name
		// that no dataset holds is offered to a running cloud finder, which reports it with uniqueTargetId (the name
		// if null), metaData and size (1 x 1 if null).
		public static void ShowTarget(string name, string uniqueTargetId = null, string metaData = null, Vector2? size = null)
		{
			shown[name] = new ShownTarget { uniqueTargetId = uniqueTargetId ?? name, metaData = metaData, size = size ?? new Vector2(1f, 1f) };
		}

		public static void HideTarget(string name)
		{
			shown.Remove(name);
		}

		public static void HideAllTargets()
		{
			shown.Clear();
		}

		// Gives the camera image from a PNG (or JPEG) file; null clears it. False if the file cannot be read.
		public static bool SetCameraImage(string pngPath)
		{
			if (pngPath == null)
			{
				CameraImage = null;
				return true;
			}
			if (!File.Exists(pngPath))
			{
				return false;
			}
			Texture2D image = new Texture2D(2, 2);
			if (!image.LoadImage(File.ReadAllBytes(pngPath)))
			{
				return false;
			}
			CameraImage = image;
			return true;
		}

		static void Reset()
		{
			shown.Clear();
			CameraImage = null;
			appTargets = null;
		}

		internal static bool IsShown(string name)
		{
			return name != null && shown.ContainsKey(name);
		}

		static bool Tracking
		{
			get
			{
				ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
				return CameraDevice.Instance.IsStarted && tracker != null && tracker.IsActive;
			}
		}

		// Shown names that no dataset holds, loaded or not (a loaded one, or any dataset XML under the app's
		// StreamingAssets/QCAR): what the cloud finder can recognise.
		internal static IEnumerable<TargetFinder.TargetSearchResult> CloudCandidates()
		{
			if (!Tracking)
			{
				return Enumerable.Empty<TargetFinder.TargetSearchResult>();
			}
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			HashSet<string> local = new HashSet<string>(tracker.GetDataSets().SelectMany(d => d.GetTrackables()).Select(t => t.Name));
			if (appTargets == null)
			{
				appTargets = new HashSet<string>();
				string qcar = Application.streamingAssetsPath + "/QCAR";
				foreach (string file in Directory.Exists(qcar) ? Directory.GetFiles(qcar, "*.xml", SearchOption.AllDirectories) : new string[0])
				{
					XmlDocument xml = new XmlDocument();
					xml.Load(file);
					appTargets.UnionWith(xml.SelectNodes("/QCARConfig/Tracking/ImageTarget").Cast<XmlElement>().Select(e => e.GetAttribute("name")));
				}
			}
			local.UnionWith(appTargets);
			return shown.Where(s => !local.Contains(s.Key)).Select(s => new TargetFinder.TargetSearchResult
			{
				TargetName = s.Key,
				UniqueTargetId = s.Value.uniqueTargetId,
				MetaData = s.Value.metaData,
				TargetSize = s.Value.size
			}).ToList();
		}

		// One tracking step: every trackable takes the state that the camera shows and its handlers hear of a change.
		internal static void UpdateTrackables(QCARAbstractBehaviour arCamera)
		{
			bool tracking = Tracking;
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			foreach (TrackableBehaviour behaviour in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours().ToList())
			{
				bool live = tracking && behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour.InActiveSet(tracker);
				TrackableBehaviour.Status status = TrackableBehaviour.Status.NOT_FOUND;
				if (live && IsShown(behaviour.TrackableName))
				{
					status = TrackableBehaviour.Status.TRACKED;
					if (!behaviour.poseKnown)
					{
						HoldInView(behaviour.transform, arCamera.GetComponentInChildren<Camera>() ?? Camera.main);
					}
				}
				else if (live && behaviour.poseKnown && behaviour.Trackable is StandInTarget && ((StandInTarget)behaviour.Trackable).extendedTracking)
				{
					status = TrackableBehaviour.Status.EXTENDED_TRACKED;
				}
				behaviour.SetStatus(status);
			}
		}

		// A page that comes into view is held still in front of the camera that renders it (the one under the AR
		// camera, else the main camera), facing it and, in a perspective view, filling the view's height.
		static void HoldInView(Transform page, Camera camera)
		{
			if (camera == null)
			{
				return;
			}
			float distance = camera.orthographic ? 1f : 0.5f / Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad / 2f);
			page.position = camera.transform.position + camera.transform.forward * distance;
			page.rotation = camera.transform.rotation * Quaternion.Euler(-90f, 0f, 0f);
		}
	}
}
