/*
 * Resolves every save location from ContentManagerSettings under one of Unity's Application
 * storage roots, creates those folders, and loads the configured particle prefabs from Resources
 * at construction. The manifest is stored as Base64 text of encrypted, indented JSON.
 * RetrieveManifest decrypts it, falls back to reading plain JSON, and when neither parses it
 * writes the manifest held by EvmevanManager.Instance over the file. ProcessTargetData copies a
 * target's bundle file, saves its textures and adds the character to that same in-memory manifest;
 * nothing reaches disk until SaveManifest is called.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;

[System.Serializable]
public class ContentManager
{
    #region changeableLocations
    [SerializeField] UnitySaveDirectory unityDirectory; //Persistant vs Streaming etc
    [SerializeField] string baseDirectory; //3DPOP
    [SerializeField] string mainDirectory; //EvmevanBook
    [SerializeField] public string manifestLocation; //content dependant
    [SerializeField] string bundlesLocation; //content dependant
    [SerializeField] string charTexturesLocation; //content dependant
    [SerializeField] string thumbnailTexturesLocation; //Content independant
    /// <summary>
    /// Names of AR experiences whose bundles get saved; this is the same set object the settings
    /// hold, so a change through either is seen by both.
    /// </summary>
    HashSet<string> bundleSaveKeys;
    #endregion


    /// <summary>
    /// Filled once in the constructor; an entry's value is null when Resources.Load finds nothing
    /// at that path or the asset is not a GameObject.
    /// </summary>
    Dictionary<string, GameObject> particleEffects = new Dictionary<string, GameObject>();
    public Dictionary<string, string> EvmevanPageItemLookUp { get; protected set; }
    public int MaxActiveCrayons { get; protected set; }

    public ContentManager(ContentManagerSettings settings)
    {
        unityDirectory = (UnitySaveDirectory)settings.unitySaveDirecory;

        baseDirectory = settings.mainDirectory;
        // Relies on unityDirectory being set first, since UnityDirectory reads it. Paths are
        // joined by plain concatenation with no separator added, so the setting strings must carry
        // their own slashes: a root of /data plus /Book/ plus manifest.json gives
        // /data/Book/manifest.json.
        mainDirectory = UnityDirectory + settings.mainDirectory;

        manifestLocation = mainDirectory + settings.manifestLocation;
        bundlesLocation = mainDirectory + settings.bundlesLocation;
        charTexturesLocation = mainDirectory + settings.charTexturesLocation;
        thumbnailTexturesLocation = mainDirectory + settings.thumbnailTexturesLocation;
        bundleSaveKeys = settings.bundleSaveKeys;

        MaxActiveCrayons = settings.maxActiveCrayons;
        EvmevanPageItemLookUp = settings.cpiLookUpTable;

        // Folders exist before any save can run; the manifest file itself is not created here.
        ConfigureSavePaths();
        LoadParticleEffectsContent(settings.particleLocations);
    }

    public string UnityDirectory
    { get { return GetUnityDirectory(unityDirectory); } }

    public string BaseDirectory
    { get { return baseDirectory; } }

    public string MainSaveDirectory
    { get { return mainDirectory; } }

    public string ManifestLocation
    { get { return manifestLocation; } }

    public string BundleLocations
    { get { return bundlesLocation; } }

    public string CharacterTexturesLocation
    { get { return charTexturesLocation; } }

    public string ThumbnailTexturesLocation
    { get { return thumbnailTexturesLocation; } }

    public HashSet<string> BundleSaveKeys
    { get { return bundleSaveKeys; } }

    public Dictionary<string, GameObject> ParticleEffects
    { get { return particleEffects; } }

    public void SaveManifest(EvmevanManifest manifest)
    {
        if (File.Exists(manifestLocation))
        {
            // With an existing file and a null manifest, nothing is written and the file keeps its
            // old content.
            if (manifest != null)
            {
                FileStream stream = File.Open(manifestLocation, FileMode.Open, FileAccess.ReadWrite);
                // FileMode.Open keeps the old bytes, so without truncation a shorter new text
                // would leave the old tail behind and break the Base64 on the next read.
                stream.SetLength(0); //clears its contents

                string json = JsonConvert.SerializeObject(manifest, Formatting.Indented);
                // The encrypted text is Base64 and so pure ASCII, which makes these UTF-8 bytes
                // match its characters one for one; GetBytes writes no byte-order mark.
                byte[] content = new UTF8Encoding(true).GetBytes(EncryptString(json));
                stream.Write(content, 0, content.Length);
                stream.Close();
                Debug.Log("Saved Manifest: " + json);
            }
            else Debug.LogError("File Missing or Manifest is null. Can't Save....");
        }
        else
        {
            // With no file, a null manifest still produces one, holding a freshly constructed
            // EvmevanManifest.
            FileStream fileStream = File.Create(manifestLocation);
            string dta = (manifest != null) ? JsonConvert.SerializeObject(manifest, Formatting.Indented) : JsonConvert.SerializeObject(new EvmevanManifest(), Formatting.Indented);
            Debug.Log("Saved Manifest: " + dta);
            byte[] content = new UTF8Encoding(true).GetBytes(EncryptString(dta));
            fileStream.Write(content, 0, content.Length);
            fileStream.Close();

            if (manifest != null) Debug.LogWarning("Created new Manifest File with manifest Data..");
            else Debug.LogWarning("Created new Empty Manifest File");
        }
    }

    public EvmevanManifest RetrieveManifest()
    {
        Debug.LogWarning("Checking Manifest");
        EvmevanManifest CM = null;
        if (File.Exists(manifestLocation))
        {
            StreamReader reader = new StreamReader(manifestLocation, true);
            string RAWDATA = reader.ReadToEnd();
            reader.Close();
            // DecryptString returns null instead of throwing. Plain JSON starts with characters
            // outside the Base64 alphabet, so an unencrypted file lands in the null branch.
            string cDATA = DecryptString(RAWDATA);
            if (cDATA == null) // decryption failed, so the file holds unencrypted data
            {
                try
                {
                    CM = JsonConvert.DeserializeObject<EvmevanManifest>(RAWDATA);
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e.Message);
                    CM = EvmevanManager.Instance.Manifest;
                    // The in-memory manifest, when non-null, is written over the unreadable file,
                    // so the next read finds an encrypted copy of it.
                    SaveManifest(CM);
                }
            }
            else
            {
                try
                {
                    CM = JsonConvert.DeserializeObject<EvmevanManifest>(cDATA);
                }
                catch (System.Exception e)
                {
                    // Decryption can return text that still fails to parse, so the raw file
                    // content is tried as plain JSON before the in-memory manifest replaces it.
                    Debug.LogError(e.Message);
                    //attempt to read unencrypted manifest file...
                    try
                    {
                        CM = JsonConvert.DeserializeObject<EvmevanManifest>(RAWDATA);
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError(ex.Message);
                        CM = EvmevanManager.Instance.Manifest;
                        SaveManifest(CM);
                    }
                }
            }
            // An empty file reads as no manifest and is replaced, as an unreadable one is.
            if (CM == null)
            {
                CM = EvmevanManager.Instance.Manifest;
                SaveManifest(CM);
            }
            Debug.Log("Found Manifest: " + CM.ToString());
            return CM;
        }
        Debug.LogError("File Doesn't not exist at: " + manifestLocation);
        // A missing file is not created here; the caller gets the in-memory manifest, and the file
        // appears on the first SaveManifest call.
        return EvmevanManager.Instance.Manifest;
    }

    public void ProcessTargetData(Target t, string charName, Texture2D thumbnail)
    {
        // GetType equality matches ColorUnlockExperience exactly, not its subclasses. A target
        // holding one is skipped with only a log, and nothing is saved.
        var colorExperiences = t.Experiences.Values.ToList().Exists(e => e.GetType() == typeof(ColorUnlockExperience));
        if (colorExperiences)
        {
            Debug.Log("Wrong experience type;");
        }
        else
        {
            // Every early return below leaves the manifest untouched.
            var exp = GetExperience(t.Experiences);
            if (exp == null)
            {
                Debug.LogError(t.Name + " Couldn't find bundle for saving. Experience is probably not named properly on 4D studio.");
                return;
            }
            string burl = exp.bundleURL;
            string localPath = IOManager.GetLocalPath(burl);
            if (string.IsNullOrEmpty(localPath))
            {
                Debug.LogError("IOLocalPath is NULL! \n Character Not Saved");
                return;
            }
            //-------------Copy Character Tracking Data to IO/Bundle 
            string bundleSaveLocation = EvmevanUtilities.CopyFile(localPath, bundlesLocation, t.TargetID);
            if (string.IsNullOrEmpty(bundleSaveLocation))
            {
                Debug.LogError("Copy file Failed, bundleSaveLocation empty \n Character Not Saved");
                return;
            }
            // This check runs after the copy, so a null texture returns with the bundle already
            // copied into bundlesLocation.
            if (t.ExtractedTexture == null)
            {
                Debug.LogError("t.ExtractedTexture is NULL! \n Character Not Saved");
                return;
            }
            //-------------Save Character Texture In IO/CharTextures  
            var CharExtractedTexture = t.ExtractedTexture;
            // Only the texture names use the sanitized form; the manifest entry stores the
            // unsanitized charName.
            var cleanCharName = PathSanitizer.SanitizeFilenameAlphaNumericOnly(charName);
            CharExtractedTexture.name = cleanCharName;
            thumbnail.name = cleanCharName;
            var charTexturePath = EvmevanUtilities.SaveTexture(CharExtractedTexture, charTexturesLocation, false);
            var thumbnailTexturePath = EvmevanUtilities.SaveTexture(thumbnail, thumbnailTexturesLocation, false);
            //-------------Convert paths to Save Manifest
            bundleSaveLocation = EvmevanUtilities.ConvertToRelativePath(bundleSaveLocation);
            charTexturePath = EvmevanUtilities.ConvertToRelativePath(charTexturePath);
            thumbnailTexturePath = EvmevanUtilities.ConvertToRelativePath(thumbnailTexturePath);
            // This changes only the manifest held by EvmevanManager.Instance; SaveManifest must
            // follow for the entry to reach the manifest file.
            EvmevanManager.Instance.Manifest.AddCharacterData(new CharacterSaveData(charName, thumbnailTexturePath, exp.ShareTitle, t.TargetID, bundleSaveLocation, charTexturePath));
        }
    }

    ARExperience GetExperience(Dictionary<string, AExperience> experiences)
    {
        // Returns the first ARExperience in enumeration order whose name is in bundleSaveKeys, so
        // when two match, the one enumerated first wins; returns null when none match or the
        // dictionary is empty.
        for (int i = 0; i < experiences.Count; i++)
        {
            var currExperience = experiences.ElementAt(i).Value;
            if (currExperience is ARExperience)
            {
                var ar = (ARExperience)currExperience;
                if (bundleSaveKeys.Contains(ar.name))
                {
                    Debug.LogWarning("Found Char Experience: " + ar.name);
                    return ar;
                }
            }
        }
        return null;
    }

    void LoadParticleEffectsContent(Dictionary<string, string> map)
    {
        for (int i = 0; i < map.Count; i++)
        {
            particleEffects.Add(map.ElementAt(i).Key, Resources.Load(map.ElementAt(i).Value) as GameObject);
            Debug.Log(string.Format("Added ({0} : {1} ) to particle effects in Content Manager",map.ElementAt(i).Key,map.ElementAt(i).Value));
        }
    }

    string GetUnityDirectory(UnitySaveDirectory directory)
    {
        switch (directory)
        {
            case (UnitySaveDirectory.DataPath): return Application.dataPath;
            case (UnitySaveDirectory.PersistantDataPath): return Application.persistentDataPath;
            case (UnitySaveDirectory.StreamingAssetsPath): return Application.streamingAssetsPath;
            case (UnitySaveDirectory.TemporaryCachePath): return Application.temporaryCachePath;
            // Any other enum value yields this fixed string instead of an Application path, and
            // every location built in the constructor inherits it as a prefix.
            default: return "NaNaNaNa";
        }
    }

    void ConfigureSavePaths()
    {
        EvmevanUtilities.CreateDirectory(mainDirectory);
        EvmevanUtilities.CreateDirectory(bundlesLocation);
        EvmevanUtilities.CreateDirectory(charTexturesLocation);
        EvmevanUtilities.CreateDirectory(thumbnailTexturesLocation);
    }

    public string EncryptString(string ClearText)
    {
        byte[] clearTextBytes = System.Text.Encoding.UTF8.GetBytes(ClearText);
        // Uses the platform's default symmetric algorithm with its default mode and padding. The
        // key and IV bytes must stay identical to those in DecryptString, or stored manifests stop
        // decrypting and fall to the plain-JSON path.
        SymmetricAlgorithm sa = SymmetricAlgorithm.Create();
        MemoryStream ms = new MemoryStream();
        byte[] rgbIV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");
        byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");
        CryptoStream cs = new CryptoStream(ms, sa.CreateEncryptor(key, rgbIV), CryptoStreamMode.Write);
        cs.Write(clearTextBytes, 0, clearTextBytes.Length);
        // Closing flushes the final padded block into ms, so ms must be read only after this;
        // ToArray still works on the closed MemoryStream.
        cs.Close();
        string encryptedText = System.Convert.ToBase64String(ms.ToArray());
        return encryptedText;
    }

    private string DecryptString(string EncryptedText)
    {
        try
        {
            byte[] encryptedTextBytes = System.Convert.FromBase64String(EncryptedText);
            MemoryStream ms = new MemoryStream();
            SymmetricAlgorithm sa = SymmetricAlgorithm.Create();
            byte[] rgbIV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");
            byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");
            CryptoStream cs = new CryptoStream(ms, sa.CreateDecryptor(key, rgbIV), CryptoStreamMode.Write);
            cs.Write(encryptedTextBytes, 0, encryptedTextBytes.Length);
            // Close checks the padding of the final block, so wrong key bytes or input that was
            // never encrypted usually fail here and return null.
            cs.Close();
            string clearText = System.Text.Encoding.UTF8.GetString(ms.ToArray());
            return clearText;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("DecryptString exception : " + e.ToString());
            return null;
        }

    }
}
