// Stand-in for Vuforia 4 (QCAR): DataSet. Load reads the dataset XML (<QCARConfig><Tracking><ImageTarget
// name="..." size="w h" />...) and makes one trackable per ImageTarget in it, each on a GameObject of its name
// with an ImageTargetBehaviour; they track while the set is active. The .dat beside it is not read.
// Written from the callers in src/; see README.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Vuforia
{
	public class DataSet
	{
		public enum StorageType
		{
			STORAGE_APP,
			STORAGE_APPRESOURCE,
			STORAGE_ABSOLUTE
		}

		readonly List<StandInTarget> trackables = new List<StandInTarget>();

		public string Path { get; private set; }

		internal DataSet()
		{
			Path = "";
		}

		// A dataset that ships with the app: QCAR/<name> under StreamingAssets (".xml" added if missing).
		public bool Load(string name)
		{
			if (!name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
			{
				name += ".xml";
			}
			return Load("QCAR/" + name, StorageType.STORAGE_APPRESOURCE);
		}

		public bool Load(string path, StorageType storageType)
		{
			if (storageType == StorageType.STORAGE_APPRESOURCE)
			{
				path = Application.streamingAssetsPath + "/" + path;
			}
			else if (storageType == StorageType.STORAGE_APP)
			{
				path = Application.persistentDataPath + "/" + path;
			}
			List<KeyValuePair<string, Vector2>> targets = new List<KeyValuePair<string, Vector2>>();
			try
			{
				XmlDocument xml = new XmlDocument();
				xml.Load(path);
				foreach (XmlElement element in xml.SelectNodes("/QCARConfig/Tracking/ImageTarget"))
				{
					string[] size = element.GetAttribute("size").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					targets.Add(new KeyValuePair<string, Vector2>(element.GetAttribute("name"),
						new Vector2(float.Parse(size[0], CultureInfo.InvariantCulture), float.Parse(size[1], CultureInfo.InvariantCulture))));
				}
			}
			catch (Exception e)
			{
				Debug.LogError("DataSet: Failed to load data set " + path + ": " + e.Message);
				return false;
			}
			Path = path;
			foreach (KeyValuePair<string, Vector2> target in targets)
			{
				StandInTarget trackable = new StandInTarget(target.Key, target.Value, this);
				trackables.Add(trackable);
				TrackerManager.Instance.GetStateManager().CreateImageTargetBehaviour(trackable);
			}
			return true;
		}

		public IEnumerable<Trackable> GetTrackables()
		{
			return trackables.Cast<Trackable>().ToList();
		}

		public bool Contains(Trackable trackable)
		{
			return trackables.Contains(trackable as StandInTarget);
		}
	}
}
