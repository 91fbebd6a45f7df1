/*
 * Holds the data types the Evmevan feature loads and saves: book and character records serialized
 * with Json.NET, and settings for content storage and colour extraction. EvmevanData is the
 * configuration entry point. Its Create prepares the content settings, creates or reuses the
 * EvmevanManager singleton, initializes it with both settings objects and the manifest, and
 * registers its state-change handler with the ApplicationManager. The settings classes override
 * Equals to compare field by field, with collections compared by content, and EvmevanData.Equals
 * builds on those overrides.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class BookData
{
    [SerializeField, JsonProperty]
    public string bookName;

    [SerializeField, JsonProperty]
    public string bookID;

    [SerializeField, JsonProperty]
    public string iconPath;

    /// <summary>
    /// Page items of the book; starts empty so a JSON document without this list still gives a
    /// usable object.
    /// </summary>
    [SerializeField, JsonProperty]
    public List<EvmevanPageItem> evmevanItemIDs = new List<EvmevanPageItem>();
}

/// <summary>
/// OptIn means Json.NET writes and reads only the fields marked JsonProperty, which lets the
/// private fields below round-trip.
/// </summary>
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class CharacterSaveData
{
    [SerializeField, JsonProperty]
    string characterName;

    [SerializeField, JsonProperty]
    string thumbnailSavePath;

    [SerializeField, JsonProperty]
    string bookID;

    [SerializeField, JsonProperty]
    string targetID;

    [SerializeField, JsonProperty]
    string bundlePath;

    [SerializeField, JsonProperty]
    string characterTexturePath;

    public CharacterSaveData()
    {
    }

    public CharacterSaveData(string _charName, string _thumbnailSaveLocation, string _bookID, string _targetID, string _bundlePath, string _texturePath)
    {
        characterName = _charName;
        thumbnailSavePath = _thumbnailSaveLocation;
        bookID = _bookID;
        targetID = _targetID;
        bundlePath = _bundlePath;
        characterTexturePath = _texturePath;
    }

    public string CharacterName
    {
        get
        {
            return characterName;
        }
    }

    public string ThumbnailSavePath
    {
        get
        {
            // For any target other than "Preload" the stored path is passed through
            // ConvertToRelativePath and written back, so the conversion repeats on every read and
            // the field keeps the converted form, also when serialized again. Preload records
            // return the path unchanged.
            if (targetID != "Preload")
            {
                thumbnailSavePath = EvmevanUtilities.ConvertToRelativePath(thumbnailSavePath);
            }
            return thumbnailSavePath;
        }
    }

    public string BookID
    {
        get
        {
            return bookID;
        }
    }

    public string TargetID
    {
        get
        {
            return targetID;
        }
    }

    public string BundlePath
    {
        get
        {
            if (targetID != "Preload")
            {
                // Same conversion as ThumbnailSavePath; the setter stores the value as given and
                // the next read converts it.
                bundlePath = EvmevanUtilities.ConvertToRelativePath(bundlePath);
            }
            return bundlePath;
        }
        set
        {
            bundlePath = value;
        }
    }

    public string TexturePath
    {
        get
        {
            if (targetID != "Preload")
            {
                characterTexturePath = EvmevanUtilities.ConvertToRelativePath(characterTexturePath);
            }
            return characterTexturePath;
        }
    }

    /// <summary>
    /// The saved paths are relative to the save directory (ContentManager.ProcessTargetData), so
    /// they are joined to it. The bundle is kept unless asked for.
    /// </summary>
    public void Destroy(bool deleteBundle)
    {
        // Paths are joined by plain concatenation with no separator added, and each getter
        // converts its path before use.
        string directory = EvmevanManager.Instance.ContentManager.UnityDirectory;
        EvmevanUtilities.DeleteFile(directory + ThumbnailSavePath);
        EvmevanUtilities.DeleteFile(directory + TexturePath);
        if (deleteBundle)
        {
            EvmevanUtilities.DeleteFile(directory + BundlePath);
        }
    }
}

public class ContentManagerSettings
{
    public int unitySaveDirecory;
    public string mainDirectory;
    public string manifestLocation;
    public string bundlesLocation;
    public string charTexturesLocation;
    public string thumbnailTexturesLocation;

    public Dictionary<string, string> cpiLookUpTable = new Dictionary<string, string>();
    public int clearCacheIndex;
    public HashSet<string> bundleSaveKeys = new HashSet<string>();
    public int maxActiveCrayons = 4;
    public Dictionary<string, string> particleLocations = new Dictionary<string, string>();

    public PreDownloadAssetGroupData PreDownloadData
    {
        get; private set;
    }

    public void Create()
    {
        // Forwards Create to the predownload data when present; with none it does nothing.
        if (PreDownloadData != null)
        {
            PreDownloadData.Create();
        }
    }

    #region Overrides of Object

    public override bool Equals(object obj)
    {
        ContentManagerSettings that = obj as ContentManagerSettings;
        if (that == null)
        {
            return false;
        }
        if (ReferenceEquals(this, that))
        {
            return true;
        }

        //Start booleans.
        bool predownloadsNullEquals = PreDownloadData == null ^ that.PreDownloadData == null;
        // The XOR is true when exactly one side has PreDownloadData, which makes the objects
        // unequal; both null or both set passes on.
        if (predownloadsNullEquals)
        {
            return false;
        }
        //End booleans.

        //Start non-collections.

        if (unitySaveDirecory != that.unitySaveDirecory ||
            string.CompareOrdinal(mainDirectory, that.mainDirectory) != 0 ||
            string.CompareOrdinal(manifestLocation, that.manifestLocation) != 0 ||
            string.CompareOrdinal(bundlesLocation, that.bundlesLocation) != 0 ||
            string.CompareOrdinal(charTexturesLocation, that.charTexturesLocation) != 0 ||
            string.CompareOrdinal(thumbnailTexturesLocation, that.thumbnailTexturesLocation) != 0 ||
            PreDownloadData != null && !PreDownloadData.Equals(that.PreDownloadData))
        {
            // Paths are compared ordinally, so case matters. PreDownloadData is compared only when
            // this side has it, which after the XOR check means both do. cpiLookUpTable,
            // clearCacheIndex and maxActiveCrayons take no part in equality.
            return false;
        }

        //Start collections.

        if (bundleSaveKeys != null && that.bundleSaveKeys != null)
        {
            // Sets are equal when they hold the same keys in any order: {"a","b"} matches
            // {"b","a"}, while {"a"} against {"a","b"} fails on the count.
            if (bundleSaveKeys.Count != that.bundleSaveKeys.Count)
            {
                return false;
            }

            foreach (string bundleSaveKey in bundleSaveKeys)
            {
                if (!that.bundleSaveKeys.Contains(bundleSaveKey))
                {
                    return false;
                }
            }
        }
        else
        {
            // If either set is null, equality holds only when both are null.
            if (!ReferenceEquals(bundleSaveKeys,that.bundleSaveKeys))
            {
                return false;
            }
        }

        // Dictionaries must have the same size, every key present on both sides and ordinally
        // equal values; a missing key fails before any value is read.
        if (particleLocations != null && that.particleLocations != null)
        {
            if (particleLocations.Count != that.particleLocations.Count)
            {
                return false;
            }

            Dictionary<string, string>.KeyCollection keys = particleLocations.Keys;
            foreach (string key in keys)
            {
                if (!that.particleLocations.ContainsKey(key))
                {
                    return false;
                }

                if (string.CompareOrdinal(particleLocations[key], that.particleLocations[key]) != 0)
                {
                    return false;
                }
            }
        }
        else
        {
            if (!ReferenceEquals(particleLocations, that.particleLocations))
            {
                return false;
            }
        }
        //End collections.

        return true;
    }
    #endregion
}

public class EvmevanData : ManagerDataBase
{

    float targetTimeOut;
    private ContentManagerSettings contentManagerSettings;
    private ExtractionSettings extractionSettings;
    private EvmevanManifest manifest;


	#region Overrides of ManagerDataBase

	public override ConfigurationBase Create(ApplicationManager container)
	{
        // Runs before Initialize, so the manager receives settings whose predownload data has
        // already had Create called.
        if(contentManagerSettings != null)
        {
            contentManagerSettings.Create();
        }
		// With no existing singleton a new EvmevanManager is added to the container's GameObject;
		// otherwise the existing instance is initialized again. Both paths register
		// HandleChangedApplicationState and return the manager.
		if(EvmevanManager.Instance == null)
		{
			EvmevanManager newEvmevanManager = container.gameObject.AddComponent<EvmevanManager>();

			newEvmevanManager.Initialize(extractionSettings, contentManagerSettings, manifest);

            container.RegisterChangedApplicationState(newEvmevanManager.HandleChangedApplicationState);
			return newEvmevanManager;
		}
			
		EvmevanManager.Instance.Initialize(extractionSettings, contentManagerSettings, manifest);

        container.RegisterChangedApplicationState(EvmevanManager.Instance.HandleChangedApplicationState);

		return EvmevanManager.Instance;
	}
	#endregion

    #region Overrides of Object

    public override bool Equals(object obj)
    {
        EvmevanData that = obj as EvmevanData;
        if (that == null)
        {
            return false;
        }
        if (ReferenceEquals(this, that))
        {
            return true;
        }

        //Start non-collections.
        if (targetTimeOut != that.targetTimeOut ||
            !Equals(contentManagerSettings, that.contentManagerSettings) ||
            !Equals(extractionSettings, that.extractionSettings))
        {
            // targetTimeOut is compared exactly as a float; the settings go through the static
            // Equals, which treats two nulls as equal and otherwise calls the overrides in this
            // document. The manifest takes no part.
            return false;
        }

        return true;
    }
    #endregion
}

#region ExtractorUtilities
/// <summary>
///  This class holds the properties needed to configure the colour extraction.
/// </summary>
[Serializable]
public class ExtractionSettings
{
    public int colorRecoMipLevel;
    public float colorRecoHueLevel;
    public float brightnessMin;
    public float saturationMin;
    public int pixelSteps;
    public Dictionary<string, List<Color32>> loadColors = new Dictionary<string, List<Color32>>();

    #region Overrides of Object

    public override bool Equals(object obj)
    {
        ExtractionSettings that = obj as ExtractionSettings;
        if (that == null)
        {
            return false;
        }
        if (ReferenceEquals(this, that))
        {
            return true;
        }

        //Start non-collections.
        if (colorRecoMipLevel != that.colorRecoMipLevel ||
            colorRecoHueLevel != that.colorRecoHueLevel ||
            brightnessMin != that.brightnessMin ||
            saturationMin != that.saturationMin ||
            pixelSteps != that.pixelSteps)
        {
            // Float fields are compared exactly, so values that differ only by rounding make the
            // settings unequal.
            return false;
        }

        //Start collections.
        if (loadColors != null && that.loadColors != null)
        {
            // Each key's colour list is compared in order with SequenceEqual, so the same colours
            // in a different order count as different.
            if (loadColors.Count != that.loadColors.Count)
            {
                return false;
            }

            Dictionary<string, List<Color32>>.KeyCollection keys = loadColors.Keys;
            foreach (string key in keys)
            {
                if (!that.loadColors.ContainsKey(key))
                {
                    return false;
                }

                if (!loadColors[key].SequenceEqual(that.loadColors[key]))
                {
                    return false;
                }
            }
        }
        else
        {
            // If either dictionary is null, equality holds only when both are.
            if (!ReferenceEquals(loadColors, that.loadColors))
            {
                return false;
            }
        }
        //End collections.

        return true;
    }
    #endregion
}
#endregion
