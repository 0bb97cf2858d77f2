/*
 * Holds one unlockable entry as read from JSON. Its computed properties ask UnlockManager and the
 * purchase manager for live status.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

[JsonObject]
public class UnlockableItem
{
	[JsonProperty] public string id;
	[JsonProperty] public string title;
	[JsonProperty] public string type;
	/// <summary>
	/// Stays GameMode.None when the JSON omits it.
	/// </summary>
	[JsonProperty] public Cribbage.GameMode gameMode = Cribbage.GameMode.None;
	[JsonProperty] public int level;
	[JsonProperty] public string purchaseId;
	[JsonProperty] public string unlockedAfter;
	[JsonProperty] public string unlockPrefabPath;
	[JsonProperty] public int freePlays;
	[JsonProperty] public List<UnlockPrerequisite> prerequisites;

	public bool Available
	{
		get { return UnlockManager.IsAvailable(id); }
	}

	public bool Unlocked
	{
		get { return UnlockManager.IsUnlocked(id); }
	}

	public bool Purchased
	{
		get { return global::PurchaseManager.IsPurchased(purchaseId); }
	}

	public bool HasFreePlay
	{
		get {  return UnlockManager.hasFreePlay(id); }
	}

	public bool PreviousItemUnlocked
	{
		get
		{
			// An item with no unlockedAfter has no predecessor and returns true. Otherwise the
			// result is whether the named item is unlocked.
			if(null == unlockedAfter)
			{
				return true;
			}
			else
			{
				return UnlockManager.GetItem(unlockedAfter).Unlocked;
			}
		}
	}
}

[JsonObject]
public class UnlockPrerequisite
{
	[JsonProperty] public string type;
	[JsonProperty] public string value;
}
