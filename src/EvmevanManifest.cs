/*
 * Serializable record of the user's state: version code, magic crayons, saved characters, books
 * and purchasables. Newtonsoft only serializes the fields marked JsonProperty, because of
 * MemberSerialization.OptIn. The methods merge incoming data into these lists, unlock book items
 * and purchases, and the coroutine updaters spread stock data over frames. Only adding and
 * deleting a character save the manifest through ContentManager; other changes need a separate
 * save.
 */
using UnityEngine;
using System.Collections.Generic;

using System;
using System.Linq;
using Newtonsoft.Json;
using System.Collections;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class EvmevanManifest 
{
	/// <summary>
	/// The list properties return the live lists, so callers can change them directly.
	/// </summary>
	public int ManifestVersionCode {
		get { return manifestVersionCode; }
	}
	public List<MagicCrayonColor> MagicCrayons {
		get { return magicCrayons; }
	}
	public List<CharacterSaveData> SavedCharacters {
		get { return savedCharacters; }
	}
	public List<BookData> BookDataList {
		get { return bookDataList; }
	}
	public List<PurchasableData> PurchasableDataList {
		get { return purchasableDataList; }
	}

	[SerializeField]
	[JsonProperty]
	int manifestVersionCode = 0;
	
	[SerializeField]
	[JsonProperty]
	List<MagicCrayonColor> magicCrayons = new List<MagicCrayonColor>();
	
	//characters
	[SerializeField]
	[JsonProperty]
	List<CharacterSaveData> savedCharacters = new List<CharacterSaveData>();
	
	//book data
	[SerializeField]
	[JsonProperty]
	List<BookData> bookDataList = new List<BookData>();
	
	[SerializeField]
	[JsonProperty]
	List<PurchasableData> purchasableDataList = new List<PurchasableData>();

    /// <summary>
    /// Merges colours into an existing crayon without duplicates; an unknown key only logs an
    /// error. Example: {red, blue} plus {blue, green} gives {red, blue, green}.
    /// </summary>
    public void AddColor(string key, List<Color32> colors)
    {
        if (magicCrayons.Exists(c => c.ItemID == key))
        {
            MagicCrayonColor color = magicCrayons.Find(c => c.ItemID == key);

            for (int i = 0; i < colors.Count; i++)
            {
                if (!color.colorRecoColors.Contains(colors[i]))
                {
                    color.colorRecoColors.Add(colors[i]);
                }
            }
        }
        else
        {
            
            Debug.LogError("Key: " + key + "Not found....");
        }
    }

    /// <summary>
    /// Unlike AddColor, an unknown crayon is appended whole instead of rejected.
    /// </summary>
    public void UpdateMagicCrayon(MagicCrayonColor newCrayonColor)
    {
        if (magicCrayons.Exists(c => c.ItemID == newCrayonColor.ItemID))
        {
            MagicCrayonColor crayonColor = magicCrayons.Find(c => c.ItemID == newCrayonColor.ItemID);

            for (int i = 0; i < newCrayonColor.colorRecoColors.Count; i++)
            {
                if (crayonColor != null && !crayonColor.colorRecoColors.Contains(newCrayonColor.colorRecoColors[i]))
                {
                    crayonColor.colorRecoColors.Add(newCrayonColor.colorRecoColors[i]);
                }
            }
        }
        else
        {
            magicCrayons.Add(newCrayonColor);
        }
    }

    public void AddCharacterData(CharacterSaveData character)
    {
        // The save writes the manager's Manifest instance, not necessarily this object.
        savedCharacters.Add(character);

        EvmevanManager.Instance.ContentManager.SaveManifest(EvmevanManager.Instance.Manifest);
    }


    public void DeleteCharacterData(CharacterSaveData character)
    {
        if (savedCharacters.Contains(character))
        {
            savedCharacters.Remove(character);

            savedCharacters.TrimExcess();

            // The prefab is destroyed only if no remaining character shares the BundlePath.
            // Example: with two characters from one bundle, deleting the first passes false and
            // deleting the last passes true.
            bool destroyPrefab = true; 

            foreach(CharacterSaveData c in savedCharacters) { 
                if (c.BundlePath == character.BundlePath) { 
                    destroyPrefab = false; 
                    break; 
                } 
            }

            character.Destroy(destroyPrefab);

            EvmevanManager.Instance.ContentManager.SaveManifest(this);
        }
    }

	/// <summary>
	/// Unlocks every page item of the matching book and marks every purchasable carrying that book
	/// ID as purchased.
	/// </summary>
	public void UnlockBookItems(string bookID) {
		foreach(BookData book in BookDataList) {	
			if(book.bookID == bookID) {
				foreach(EvmevanPageItem cpItem in book.evmevanItemIDs) {
					cpItem.ChangeLockStatus(true);
				}
			}
		}

		foreach(PurchasableData pData in purchasableDataList) {
			if(pData.bookID == bookID)
				pData.isPurchased = true;
		}
	}

	public void UnlockEvmevanPageItems(string bookID, List<string> itemIDs) {
		foreach(BookData book in BookDataList) {	
			if(book.bookID == bookID) {
				foreach(EvmevanPageItem cpItem in book.evmevanItemIDs) {
					if(itemIDs.Contains(cpItem.ItemID)) {
						cpItem.ChangeLockStatus(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlocks the first matching item, then returns. The bundle check runs as a coroutine on the
	/// manager, because this class has no coroutine host of its own.
	/// </summary>
	public void UnlockEvmevanPageItems(string bookID, string itemID) {
		foreach(BookData book in BookDataList) {	
			if(book.bookID == bookID) {
				foreach(EvmevanPageItem cpItem in book.evmevanItemIDs) {
					if(itemID == cpItem.ItemID) {
						cpItem.ChangeLockStatus(true);
						EvmevanManager.Instance.StartCoroutine(UnlockBundle (itemID, bookID));
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Finds the first purchasable whose unlockable list contains the item. Entry 0 is the bundle's
	/// own item and the rest are its members. The bundle is unlocked and marked purchased only when
	/// every member is unlocked; the first locked member ends the check. Example: for [B, x, y],
	/// unlocking y while x is unlocked unlocks B.
	/// </summary>
	IEnumerator UnlockBundle(string cpItem, string book){
		string bundleID = string.Empty;

		PurchasableData bundle = purchasableDataList.FirstOrDefault(b => b.unlockableItemIDs.Contains (cpItem));

		yield return new WaitForEndOfFrame();

		if(bundle != null) {
			BookData bookData = bookDataList.FirstOrDefault(b => b.bookID == book);

			if(bookData != null) {
				yield return new WaitForEndOfFrame();
				for(int i = 0; i < bundle.unlockableItemIDs.Count; i ++) {
					if(i != 0) {
						EvmevanPageItem bundledItem = bookData.evmevanItemIDs.FirstOrDefault(item => item.ItemID == bundle.unlockableItemIDs[i]);
						
						if(!bundledItem.IsUnlocked){
							yield break;
						}
					} else {
						bundleID = bundle.unlockableItemIDs[i];
					}

					yield return new WaitForEndOfFrame();
				}

				bookData.evmevanItemIDs.FirstOrDefault(c => c.ItemID == bundleID).ChangeLockStatus(true);
				yield return new WaitForEndOfFrame();
				bundle.isPurchased = true;
			}
		}
	}

	public void AddBook (BookData book) {
		// Duplicates are detected by List.Contains, which uses the type's Equals.
		if(!bookDataList.Contains(book)) {
			bookDataList.Add(book);
        }
        else
        {
            Debug.LogWarning("Book Data List already contains: " + book.bookID);
        }
    }

    public void AddPurchasableData(PurchasableData pData)
    {
        if (!purchasableDataList.Contains (pData)) {
			purchasableDataList.Add (pData);
        }
        else
        {
            Debug.LogWarning("Purchasable Data already in manifest.");
        }
    }

    public void UpdateVersionCode(int newCode)
    {
        manifestVersionCode = newCode;
    }

	/// <summary>
	/// For each stock crayon, an existing user crayon takes the stock lock status and the stock
	/// colour list object itself, while a new one is appended. LINQ SingleOrDefault throws if the
	/// user list holds duplicate ItemIDs. The updater yields one frame per crayon.
	/// </summary>
	public IEnumerator UpdateMagicEffects(List<MagicCrayonColor> stockCrayonColors){
        
		for(int i = 0; i < stockCrayonColors.Count; i ++){
			MagicCrayonColor userColor = magicCrayons.SingleOrDefault(c => c.ItemID == stockCrayonColors[i].ItemID);

            if (userColor != null)
            {
				userColor.ChangeLockStatus(stockCrayonColors[i].IsUnlocked);
				userColor.colorRecoColors = stockCrayonColors[i].colorRecoColors;
                Debug.Log("Unlocked and added new colorRecoColors too: " + stockCrayonColors[i].ItemID);
            }
            else
            {
                magicCrayons.Add(stockCrayonColors[i]);
                Debug.Log("Added new magic Effect to user effects: " + stockCrayonColors[i].ItemID);
            }

			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();
	}
	
	/// <summary>
	/// Unknown books are appended. For known books, page items are paired by position and file and
	/// thumbnail paths are copied only where the IDs agree. Example: user [a, b] and stock [a, c]
	/// update a and log a mismatch for b/c.
	/// </summary>
	public IEnumerator UpdateBookDataList (List<BookData> stockBookDatas){
		for(int i = 0; i < stockBookDatas.Count; i ++){
			BookData userBookData = bookDataList.SingleOrDefault(c => c.bookID == stockBookDatas[i].bookID);
			BookData stockBookData = stockBookDatas[i];
			
			if(userBookData != null && stockBookData != null){
				
				for(int j = 0; j < userBookData.evmevanItemIDs.Count; j ++){
					EvmevanPageItem userPageItem = userBookData.evmevanItemIDs[j];
					EvmevanPageItem stockPageItem = stockBookData.evmevanItemIDs[j];

					if(userPageItem.ItemID == stockPageItem.ItemID){
						userPageItem.cpiFilePath = stockPageItem.cpiFilePath;
						userPageItem.cpiThumbnailpath = stockPageItem.cpiThumbnailpath;
					}else{
						Debug.LogError("ITEM ID MISMATCH: " + userPageItem.ItemID + " / " + stockPageItem.ItemID);
					}
					
					Debug.Log("Updated EvmevanPageItem:  " + userPageItem.ItemID);
				}
				
			}else{
				bookDataList.Add(stockBookDatas[i]);
				Debug.Log("Added new bookData to userManifest: " + stockBookDatas[i].bookID);
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Replaces every saved character with a matching name and TargetID "Preload" by its stock
	/// version. No new characters are added, and one frame is yielded per stock character.
	/// </summary>
	public IEnumerator UpdatePreloadCharacters(List<CharacterSaveData> galdarixCharacters){
        for(int i = 0; i < galdarixCharacters.Count; i ++){

			for(int j=0; j< savedCharacters.Count; j++){
				bool foundTargetCharacter = savedCharacters[j].CharacterName == galdarixCharacters[i].CharacterName
					&& savedCharacters[j].TargetID == "Preload";
	            if (foundTargetCharacter)
	            {
					savedCharacters[j] = galdarixCharacters[i];
					Debug.Log("Updated Preload Character :: " + galdarixCharacters[i].CharacterName);
	            }
			}
			
			yield return new WaitForEndOfFrame();
        }

		Debug.Log ("Finished Updating Preload Characters");
	}

    /// <summary>
    /// Appends only stock purchasables whose PurchasableID is missing, so existing entries keep
    /// their purchase state. A single frame is yielded at the end.
    /// </summary>
    public IEnumerator UpdatePurchablesDataList(List<PurchasableData> stockPurchasableDatas){
            
		for(int i = 0; i < stockPurchasableDatas.Count; i ++){
			
			PurchasableData userPurchasableData = purchasableDataList.SingleOrDefault(c => c.PurchasableID == stockPurchasableDatas[i].PurchasableID);
            
			if(userPurchasableData == null){
				purchasableDataList.Add(stockPurchasableDatas[i]);
            }
        }
        
		yield return new WaitForEndOfFrame();
	}

}
