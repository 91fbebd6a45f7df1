using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the fail-safe config JSON.
/// </summary>
[Serializable]
public class FailSafeData
{
    /// <summary>
    /// How long before we offer a helper prompt.
    /// </summary>
    [JsonProperty, SerializeField]
    public float HelpTimer;
    
    /// <summary>
    /// All the books / coloring pages with helper data.
    /// </summary>
    [JsonProperty, SerializeField]
    public List<BookHelperData> bookHelperList = new List<BookHelperData>();
}
