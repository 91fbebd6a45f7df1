using System;
using Newtonsoft.Json;
using UnityEngine;

// contains basic implementation for a data structure that can be unlocked at some point in app
// lifecycle. Tries to implement some lock/unlock methods and LockStatusUpdated event in a consistent form.
// Note: Use this otherwise json parse of your object's children (that extend from this) will be wrong
// and everything break!
[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public abstract class UnlockableItem
{
	public UnlockableItem()
	{
	}

	public UnlockableItem(string id)
	{
		ItemID = id;
	}


	/// <summary>
	/// Under OptIn only members marked JsonProperty are serialized, so events and properties stay
	/// out of the JSON.
	/// </summary>
	[JsonProperty]
	[SerializeField]
	private string itemID;

	[SerializeField]
	[JsonProperty]
	private bool isUnlocked;


	private event Action<bool> LockStatusUpdated = delegate { };

	public event Action<bool> OnLockStatusUpdated
	{
		add
		{
			// Removing the handler first means a handler added twice is still called only once per
			// change.
			LockStatusUpdated -= value;
			LockStatusUpdated += value;
		}
		remove
		{
			LockStatusUpdated -= value;
		}
	}


	// ratained setters for serialization
	public string ItemID { get { return itemID; } protected set { itemID = value; } }

	public bool IsUnlocked
	{
		get { return isUnlocked; }
		// The event fires on every set, even when the value has not changed.
		protected set
		{
			isUnlocked = value;
			if(LockStatusUpdated != null)
				LockStatusUpdated(value);
		}
	}

	public void ChangeLockStatus(bool newLockStatus)
	{
		IsUnlocked = newLockStatus;
	}

}
