/*
 * Answers questions about unlockable items defined in a JSON resource: whether they exist, whether
 * the player's level reaches them, whether they are in the PlayFab unlocked list, whether they
 * have an unused free play, and whether they have been shown. Unlocking goes through
 * PlayFabManager and posts a notification on success. Used free plays and shown items are kept in
 * local storage by reading, changing and writing back whole lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using PlayFab;
using Newtonsoft.Json;

public class UnlockManager : MonoBehaviour
{
	public const string ItemUnlockedNotification = "itemUnlocked";
	public const string NewFreePlayNotification = "newFreePlayNotification";
	public const string FreePlayConsumed = "freePlayConsumed";

	private static List<string> s_legacyUnlockedItems;
	private static UnlockManager sharedManager;

	private static List<UnlockableItem> s_unlockables = null;

	/// <summary>
	/// Parses the "Unlockables" text resource once into the list that every lookup below scans.
	/// </summary>
	private static List<UnlockableItem> unlockables
	{
		get
		{
			if(null == s_unlockables)
			{
				string resourcePath = "Unlockables";

				TextAsset asset = Resources.Load<TextAsset>(resourcePath);
				if(null == asset)
				{
					Debug.LogError("Could not load unlockables: " + resourcePath);
				}

				s_unlockables = JsonConvert.DeserializeObject<List<UnlockableItem>>(asset.text);
			}

			return s_unlockables;
		}
	}

	/// <summary>
	/// Read lazily from local storage under "um_unlockedItems"; an absent value becomes an empty
	/// list. LockItem still removes ids from it.
	/// </summary>
	private List<string> legacyUnlockedItems
	{
		get
		{
			if(null == s_legacyUnlockedItems)
			{
				s_legacyUnlockedItems = StorageManager.LocalValue<List<string>>("um_unlockedItems");
				if(null == s_legacyUnlockedItems)
				{
					s_legacyUnlockedItems = new List<string>();
				}
			}
			
			return s_legacyUnlockedItems;
		}
	}

	public static List<string> UnlockedItems
	{
		get { return PlayFabManager.UnlockedItems; }
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		// LockItem reaches the legacy list through this instance, so an instance must have woken
		// before LockItem is called.
		sharedManager = this;
	}

	void Start()
	{
	}

	/// <summary>
	/// Each get returns the stored list or a new empty one, and callers assign the changed list
	/// back to persist it.
	/// </summary>
	private static List<string> previousFreePlays
	{
		get
		{
			List<string> result = StorageManager.LocalValue("previousFreePlays") as List<string>;
			if(null == result)
			{
				result = new List<string>();
			}
			return result;
		}

		set
		{
			StorageManager.SetLocalValue("previousFreePlays", value);
		}
	}

	private static List<string> displayedItems
	{
		get
		{
			List<string> result = StorageManager.LocalValue("um_PreviouslyDisplayed") as List<string>;
			if(null == result)
			{
				result = new List<string>();
			}

			return result;
		}

		set
		{
			StorageManager.SetLocalValue("um_PreviouslyDisplayed", value);
		}
	}

	public static UnlockableItem GetItem(Cribbage.GameMode gameMode)
	{
		// Returns the first item with this game mode, or null when none matches.
		for(int i = 0; i < unlockables.Count; ++i)
		{
			if(unlockables[i].gameMode == gameMode)
			{
				return unlockables[i];
			}
		}

		return null;
	}

	public static UnlockableItem GetItem(string id)
	{
		UnlockableItem result = null;
		foreach(UnlockableItem item in unlockables)
		{
			if(item.id == id)
			{
				result = item;
				break;
			}
		}

		return result;
	}

	public static bool IsAvailable(string id)
	{
		UnlockableItem item = GetItem(id);
		if(null == item)
		{
			return false;
		}

		// An item above the player's level is not available yet; for example, level 5 with player
		// level 3 gives false.
		if(item.level > LevelManager.level)
		{
			return false;
		}

		return true;
	}

	public static bool IsUnlockable(Cribbage.GameMode gameMode)
	{
		return (null != GetItem(gameMode));
	}

	public static bool IsUnlocked(Cribbage.GameMode gameMode)
	{
		UnlockableItem item = GetItem(gameMode);
		if(null != item)
		{
			return IsUnlocked(item.id);
		}

		return false;
	}

	public static bool IsUnlocked(string id)
	{
		UnlockableItem item = GetItem(id);
		if(null == item)
		{
			return false;
		}

		// An item counts as unlocked only when it exists, its level has been reached and its id is
		// in the PlayFab unlocked list.
		if(!IsAvailable(id))
		{
			return false;
		}

		return PlayFabManager.UnlockedItems.Contains(id);
	}

	public static void UnlockItem(string id)
	{
		// The notification, carrying the item id, is posted only when PlayFab reports success.
		PlayFabManager.UnlockItem(id, (bool success) => {
			if(success)
				NotificationManager.PostNotification(null, ItemUnlockedNotification, id);
		});
	}

	public static void LockItem(string id)
	{
		sharedManager.legacyUnlockedItems.Remove(id);
		PlayFabDataStore.unlockedItems.Remove(id);
		// After the removal, the changed list is flagged to the data store with MarkDirty.
		PlayFabDataStore.MarkDirty(PlayFabDataStore.unlockedItems);
	}
	
	public static bool hasFreePlay(string id)
	{
		if(AppController.IsFreePlayAllowed)
		{
			UnlockableItem item = GetItem(id);
			if(null == item)
			{
				return false;
			}
			
			// A free play exists only when free play is allowed, the item has freePlays above zero
			// and is unlocked, and its id is not yet in previousFreePlays.
			if(item.freePlays > 0 && IsUnlocked(id))
			{
				return !previousFreePlays.Contains(id);
			}
		}
		
		return false;
	}

	public static bool HasFreePlays
	{
		get
		{
			foreach(UnlockableItem item in unlockables)
			{
				if(item.freePlays > 0)
				{
					return true;
				}
			}

			return false;
		}
	}

	public static void AddFreePlay(string id)
	{
		UnlockableItem item = GetItem(id);
		if(null == item)
		{
			return;
		}
		
		// Changes only the cached in-memory item, so the free play lasts for the life of the
		// cached list.
		item.freePlays = 1;
		List<string> list = previousFreePlays;
		list.Remove(id);
		
		//NOTE: do not save prevousFreePlays.
		
		NotificationManager.PostNotification(NewFreePlayNotification, id);		
	}

	public static void startFreePlay(string id)
	{
		List<string> list = previousFreePlays;
		list.Add(id);
		// Assigning the list back stores it, and that is what makes hasFreePlay return false for
		// this id afterwards.
		previousFreePlays = list;
		
		NotificationManager.PostNotification(FreePlayConsumed, id);
	}

	public static bool isValidItem(string id)
	{
		UnlockableItem item = GetItem(id);
		return (null != item);
	}

	public static int LevelItemUnlocked(string id)
	{
		UnlockableItem item = GetItem(id);
		return item.level;
	}

	public static List<string> ItemsUnlockedAtLevel(int level)
	{
		List<string> result = new List<string>();

		foreach(UnlockableItem item in unlockables)
		{
			if(item.level == level)
			{
				result.Add(item.id);
			}
		}

		return result;
	}



	public static string UnlockMessage(string id)
	{
		UnlockableItem item = GetItem(id);
		string result = "Unknown";
		if(null != item)
		{
			// An item at level 7 gives "Find out at\nlevel 7"; an unknown id gives "Unknown".
			result = string.Format("Find out at\nlevel {0}", item.level);
		}

		return result;
	}

	public static List<string> AllUnlockableItems()
	{
		List<string> result = new List<string>();
		foreach(UnlockableItem item in unlockables)
		{
			result.Add (item.id);
		}

		return result;
	}

	public static bool HasShownItem(string id)
	{
		List<string> previouslyDisplayed = displayedItems;
		return previouslyDisplayed.Contains(id);
	}

	public static void ItemShown(string id)
	{
		List<string> previouslyDisplayed = displayedItems;
		// The id is added only once, and the list is saved only when it changes.
		if(!previouslyDisplayed.Contains(id))
		{
			previouslyDisplayed.Add(id);
			displayedItems = previouslyDisplayed;
		}
	}
}
