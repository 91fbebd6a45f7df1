/*
 * Serializable record for one purchasable, read by both Unity and Json.NET. SetupButton matches
 * PurchasableID to a store item's Id and uses isPurchased to choose between the price and the
 * purchased display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

[Serializable]
public class PurchasableData {
	[JsonProperty]
	[SerializeField]
	public string                     PurchasableID;
	[SerializeField]
	[JsonProperty]
	public string                     iconPath;
	[JsonProperty]
	[SerializeField]
	public string                     bookID;
	[JsonProperty]
	[SerializeField]
	public bool                       isPurchased = false;
	[JsonProperty]
	[SerializeField]
	public List<string>               unlockableItemIDs = new List<string>();
}
