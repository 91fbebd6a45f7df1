using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One book's entry in the fail-safe config, filled by Newtonsoft.Json and also serialisable by
/// Unity.
/// </summary>
[Serializable]
public class BookHelperData
{
    /// <summary>
    /// The clean book name.
    /// </summary>
    [SerializeField, JsonProperty]
    public string bookName;
    
    /// <summary>
    /// The icon to be displayed on the helper select page.
    /// </summary>
    [JsonProperty, SerializeField]
    public string iconPath;
    
    /// <summary>
    /// All the PageHelperItems for this book.
    /// </summary>
    [JsonProperty, SerializeField]
    public List<PageHelperItem> pageHelperList = new List<PageHelperItem>();
}
