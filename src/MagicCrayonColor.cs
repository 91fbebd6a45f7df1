/*
 * JSON-serialized unlockable item holding a book ID and recognition colors; the id constructor
 * seeds one color, and the parameterless one leaves the list empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

[System.Serializable]
public class MagicCrayonColor : UnlockableItem
{
    [JsonProperty]
    public string bookID;

    [JsonProperty]
    public List<Color32> colorRecoColors = new List<Color32>();

    public MagicCrayonColor() { }

    public MagicCrayonColor(string id, Color32 color) : base(id)
    {
        colorRecoColors.Add(color);
    }
}
