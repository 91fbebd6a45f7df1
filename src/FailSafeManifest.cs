using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Loads FailsafeConfig.json once into a static field that stays null until loading succeeds.
/// </summary>
public class FailSafeManifest : MonoBehaviour
{
    private string jsonPath;

    /// <summary>
    /// The deserialized fail safe data json file.
    /// </summary>
    public static FailSafeData failSafeData;
    
    /// <summary>
    /// Fail Safe Manifest Name. Should exist within the StreamingAssets folder.
    /// </summary>
    string failSafeJsonName = "FailsafeConfig.json";
    
    void Start()
    {
        StartCoroutine(GetManifest());
    }

    /// <summary>
    /// Get the manifest file from the StreamingAssets folder.
    /// </summary>
    IEnumerator GetManifest()
    {
        // Waits until the application reaches the Menu state before loading.
        while (ApplicationManager.Instance.State != ApplicationManager.ApplicationState.Menu)
            yield return null;

        IOManager.DownloadText(Path.Combine(Application.streamingAssetsPath, failSafeJsonName), OnConfigLoaded);
    }

    /// <summary>
    /// If we've found and downloaded the json, deserialize it and apply it.
    /// </summary>
    /// <param name="data">Json data.</param>
    /// <param name="url">Fail Safe Manifest URL.</param>
    /// <param name="error">Empty string on success, contains error on failure.</param>
    void OnConfigLoaded(string data, string url, string error)
    {
        // Needs data and no error; on any failure failSafeData keeps its previous value, which may
        // still be null.
        if (!string.IsNullOrEmpty(data) && string.IsNullOrEmpty(error))
        {
            try
            {
                failSafeData = JsonConvert.DeserializeObject<FailSafeData>(data);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return;
            }
        }
        else
        {
            Debug.LogError("Manifest Not Found" + error + " URL: " + url);
        }
    }
}
