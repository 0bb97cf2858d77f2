/*
 * Keeps a catalog of perks read from the "Perks" text resource, plus a list of active perks saved
 * as JSON under "perks:active" in local storage. One MonoBehaviour instance stores itself in Awake
 * as the shared manager that every static call reaching active perks goes through, so Awake must
 * run before those calls. Activating a perk with a nonzero duration adds an ActivePerk, posts a
 * created notification and saves, while a zero duration applies an immediate effect instead.
 * Update expires overdue entries each frame. AvailablePerks filters the catalog by active state,
 * league, unlocks, purchases and the last activated id.
 */
using Cribbage;
using System.Collections.Generic;
using System.Text;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using System.Runtime.Serialization.Formatters;

public class PerkManager : MonoBehaviour
{
    public const string PerkCreatedNotification = "perk:created";
    public const string PerkUpdatedNotification = "perk:updated";
    public const string PerkExpiredNotification = "perk:expired";
    public const string PerkExpiryChangedNotification = "perk:expiryChanged";

#region Public Methods

    /// <summary>
    /// Adds one use and the coins to the active entry with the perk's id, then saves; a null perk
    /// or a perk that isn't active is ignored and nothing is saved.
    /// </summary>
    static public void UsePerk(Perk perk, int coinsSpent)
    {
        if (perk == null)
        {
            return;
        }

        var activePerk = PerkManager.ActivePerkWithId(perk.id);
        if (activePerk == null)
        {
            return;
        }
        activePerk.uses++;
        activePerk.coinsSpent += coinsSpent;

        sharedManager.Save();
    }

	/// <summary>
	/// Builds a new array on each call; each entry's Perk property scans the whole catalog to read
	/// its type.
	/// </summary>
	static public ActivePerk[] GetActivePerks(PerkType perkType)
	{
		var list = new List<ActivePerk>();

		if(PerkManager.ActivePerks != null)
		{
			foreach (var ap in PerkManager.ActivePerks)
			{
				if (ap.Perk.type == perkType)
				{
					list.Add(ap);
				}
			}
		}

		return list.ToArray();
	}

	/// <summary>
	/// Type names are embedded because the loading getter calls the untyped DeserializeObject and
	/// relies on them to rebuild List&lt;ActivePerk&gt;.
	/// </summary>
	private void Save()
	{
		var json = JsonConvert.SerializeObject(activePerks, Formatting.None, new JsonSerializerSettings 
            { 
                TypeNameHandling = TypeNameHandling.All,
                TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple
            });
		StorageManager.SetLocalValue("perks:active", json);
	}

    /// <summary>
    /// Returns the first entry with this id, so if the same perk was activated twice the older
    /// entry wins; null when none match.
    /// </summary>
    static public ActivePerk ActivePerkWithId(string perkId)
    {
        foreach (var p in ActivePerks)
        {
            if (p.perkId == perkId)
            {
                return p;
            }
        }

        return null;
    }

	/// <summary>
	/// Assigned in Awake; static members dereference it to reach the active list.
	/// </summary>
	private static PerkManager sharedManager = null;

	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		sharedManager = this;
	}

	private void Start()
	{
		// SetExpiryDate only changes the entry in memory, so this observer is what persists the
		// new expiry.
		NotificationManager.AddObserver (PerkExpiryChangedNotification, delegate (Notification n) {
			this.Save ();
		});
	}

	/// <summary>
	/// Logs catalog ids, then available ids, for debugging.
	/// </summary>
	private void DumpPerks()
    {
        var sb = new StringBuilder();
        sb.AppendLine("Perks:");

        foreach(var p in PerkManager.perks)
        {
            sb.AppendLine(" " + p.id);
        }

        sb.AppendLine("\nAvailablePerks:");

        foreach(var p in PerkManager.AvailablePerks)
        {
            sb.AppendLine(" " + p.id);
        }

        Debug.Log(sb.ToString());
    }

	void Update()
	{
		var list = this.activePerks;
		// Expire removes from this same list, so after a removal the next entry shifts into index
		// i and is checked on the following frame.
		for (int i = 0; i < list.Count; i++) 
		{
			var p = list[i];
			if (p.Expired)
			{
				this.Expire(p);
			}
		}
	}

	/// <summary>
	/// Linear search by id; null when the perk isn't active.
	/// </summary>
	ActivePerk ActivePerkForPerk(Perk perk)
	{
		foreach (var ap in activePerks)
		{
			if (ap.perkId == perk.id)
			{
				return ap;
			}
		}

		return null;
	}

	/// <summary>
	/// Linear catalog search; null when the id is absent.
	/// </summary>
	Perk PerkWithId(string perkId)
	{
		foreach (var p in perks)
		{
			if (p.id == perkId)
			{
				return p;
			}
		}

		return null;
	}

	private void Expire(ActivePerk activePerk)
	{
		// The entry is removed and saved before the notification, so observers already see the
		// list without it; the posted perk is null if the catalog lacks the id.
		activePerks.Remove(activePerk);
		Save();

		var perk = PerkWithId(activePerk.perkId);

		NotificationManager.PostNotification(this, PerkExpiredNotification, perk);

		AnalyticsManager.LogPerkExpired(activePerk);
	}

	/// <summary>
	/// No-op when the perk has no active entry.
	/// </summary>
	private void Expire(Perk perk)
	{
		var activePerk = ActivePerkForPerk(perk);
		if (activePerk != null)
		{
			this.Expire(activePerk);
		}
	}

	static List<Perk> s_perks = null;

	/// <summary>
	/// Loaded once, with enum fields read as strings; if the asset is missing, an error is logged,
	/// null is returned and the load is retried on the next access.
	/// </summary>
	static List<Perk> perks
	{
		get
		{
			if (s_perks == null)
			{
				TextAsset textAsset = Resources.Load<TextAsset>("Perks");

				if (textAsset == null)
				{
					Debug.LogError("Could not load perks");
				}
				else
				{
					s_perks = JsonConvert.DeserializeObject<List<Perk>> (textAsset.text, new StringEnumConverter());
				}
			}

			return s_perks;
		}
	}

    static public List<Perk> AllPerks
    {
        get
        {
            return PerkManager.perks;
        }
    }

    static public List<Perk> AvailablePerks
    {
        get
        {
            // A fresh copy is filtered on each call, so callers can change the result without
            // touching the catalog.
            var availablePerks = new List<Perk>(PerkManager.perks);
            var activePerkIds = new List<string>();

            foreach (var activePerk in PerkManager.ActivePerks)
            {
                activePerkIds.Add(activePerk.perkId);
            }

            availablePerks.RemoveAll(perk => activePerkIds.Contains(perk.id));
            // Any id containing "perk.offer." is never offered here.
            availablePerks.RemoveAll(perk => perk.id.Contains("perk.offer."));

            // Remove all perks with a specific league filter
            availablePerks.RemoveAll(item =>
            {
                // A perk with a "leagueLevel" filter is kept only when that value, cast to string,
                // equals the next league's type as text: filter X survives only if
                // LeagueManager.Info.next.type.ToString() is X.
                if (item.filters == null)
                {
                    return false;
                }

                object val = null;
                if (!item.filters.TryGetValue("leagueLevel", out val))
                {
                    return false;
                }

				string leaguelevel = (string)val;

                if (leaguelevel == LeagueManager.Info.next.type.ToString())
                {
                    return false;
                }

                return true;
            });

            // Any perks that need to be unlocked should be removed
            availablePerks.RemoveAll(perk =>
            {
                // Perks without an unlock id are kept; otherwise they are dropped when free play
                // is off, and when it is on, kept only if not already unlocked and not already
                // holding free play.
                if (perk.UnlockId == null)
                {
                    return false;
                }

                if (!AppController.IsFreePlayAllowed)
                {
                    return true;
                }

                return UnlockManager.hasFreePlay(perk.UnlockId) || !UnlockManager.IsUnlocked(perk.UnlockId);
            });

            // Any perks that need to be purchased should be removed
            availablePerks.RemoveAll(perk =>
            {
                if (perk.PurchaseId == null)
                {
                    return false;
                }

                // A perk with a purchase id is removed once IsPurchased reports it bought, and
                // kept before that.
                return PurchaseManager.IsPurchased(perk.PurchaseId);
            });

            // Remove last perk
            var lastPerkId = StorageManager.LocalValue("perks:last") as string;

            // "perks:last" is written by ActivatePerk, so the most recently activated perk is not
            // offered again right away.
            if (lastPerkId != null)
            {
                availablePerks.RemoveAll(perk => perk.id == lastPerkId);
            }

            return availablePerks;
        }
    }

    List<ActivePerk> m_activePerks;

	/// <summary>
	/// Loaded lazily; with no stored value an empty list is created and saved at once, and stored
	/// JSON of any other type fails in the binder or in the cast.
	/// </summary>
	List<ActivePerk> activePerks
	{
		get
		{
			if (this.m_activePerks == null)
			{
				var json = StorageManager.LocalValue ("perks:active") as string;

				if (json != null) 
				{
					var storedPerks = JsonConvert.DeserializeObject (json, new JsonSerializerSettings
						{
							TypeNameHandling = TypeNameHandling.All,
							TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple,
							Binder = new ActivePerkBinder()
						});
					this.m_activePerks = (List<ActivePerk>)storedPerks;
				}
				else
				{
					this.m_activePerks = new List<ActivePerk> ();
					Save ();
				}
			}

			return this.m_activePerks;
		}
	}

	static public List<ActivePerk> ActivePerks
	{
		get
		{
            return PerkManager.sharedManager.activePerks;
		}
	}

	/// <summary>
	/// Activates the first catalog perk with this id; logs an error and returns null when none
	/// match.
	/// </summary>
	static public ActivePerk ActivatePerk(string id)
	{
		foreach (var p in perks)
		{
			if (p.id == id)
			{
				return PerkManager.ActivatePerk (p);
			}
		}

		Debug.LogError ("PerkId not found: " + id);
		return null;
	}

	static public ActivePerk ActivatePerk(Perk perk)
	{
        ActivePerk activePerk = null;

        // A duration of 0 means an immediate effect with no active entry, so null is returned; any
        // other duration, including -1 for infinite, creates an entry without checking whether one
        // already exists.
        if (perk.Duration == 0)
        {
            switch (perk.id)
            {
                case "perk.completeAllTimers":
                    ChallengeManager.EnumerateActiveChallenges(delegate (ActiveChallenge challenge)
                    {
                        // Only challenges in the Charging state are completed, each with an
                        // argument of 0.
                        if (challenge.state == ChallengeState.Charging)
                        {
                            challenge.CompleteRecharge(0);
                        }
                    });
                    break;

                // Both free-play perks grant free play for the perk's own unlock id.
                case "perk.freeplay.muggins": // fall through
                case "perk.freeplay.shotgun":
                    UnlockManager.AddFreePlay(perk.UnlockId);
                    break;

                default:
                    Debug.LogError("Unknown perk: " + perk.id);
                    break;
            }
        }
        else
        {
            activePerk = new ActivePerk(perk);
            PerkManager.sharedManager.activePerks.Add(activePerk);

            NotificationManager.PostNotification(PerkManager.sharedManager, PerkCreatedNotification, perk);
            PerkManager.sharedManager.Save();
        }

        // Written for every activation, including unknown instant perks, and read back by
        // AvailablePerks.
        StorageManager.SetLocalValue("perks:last", perk.id);
        return activePerk;
	}

	static public void ForceExpire(Perk perk)
	{
		PerkManager.sharedManager.Expire (perk);
	}

#endregion

	/// <summary>
	/// Accepts only ActivePerk and List&lt;ActivePerk&gt; from stored type names; any other name
	/// throws and the load fails.
	/// </summary>
	private sealed class ActivePerkBinder : DefaultSerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			var type = base.BindToType(assemblyName, typeName);

			if (type == typeof(ActivePerk) || type == typeof(List<ActivePerk>))
			{
				return type;
			}

			throw new JsonSerializationException("Unexpected type in stored perks: " + typeName);
		}
	}
}

#region Helper Classes

/// <summary>
/// Saved record of an activated perk; only the JsonProperty fields are serialized.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ActivePerk
{
	[JsonProperty]
	public string perkId;

	[JsonProperty]
	public DateTime expiryDate;

	[JsonProperty]
	public int uses;

	[JsonProperty]
	public int coinsSpent;

	[JsonConstructor]
	public ActivePerk() {}

	public ActivePerk(Perk perk)
	{
		perkId = perk.id;

		// -1 never expires; otherwise the duration counts minutes from now in UTC, so 90 gives an
		// expiry 1 hour 30 minutes ahead.
		if (perk.Duration == -1) // infinite
		{
			expiryDate = DateTime.MaxValue;
		}
		else
		{
			expiryDate = DateTime.UtcNow + new TimeSpan(0, perk.Duration, 0);
		}
	}

	public bool Expired
	{
		get
		{
			// True once the expiry time is at or before now.
			return (expiryDate - DateTime.UtcNow).TotalMilliseconds <= 0;
		}
	}

	public double HoursRemaining
	{
		get
		{
			// Clamped to 0 once expired; 90 minutes left returns 1.5.
			if (this.Expired)
			{
				return 0;
			}

			return (expiryDate - DateTime.UtcNow).TotalHours;
		}
	}

	public void SetExpiryDate(TimeSpan ts)
	{
		// Resets expiry relative to now; the posted notification makes PerkManager save.
		this.expiryDate = DateTime.UtcNow + ts;

		NotificationManager.PostNotification(this, PerkManager.PerkExpiryChangedNotification);
	}

	public Perk Perk
	{
		get
		{
			// Scans the catalog on each access; logs an error and returns null when the id is
			// missing.
			foreach (var perk in PerkManager.AllPerks)
			{
				if (perk.id == this.perkId)
				{
					return perk;
				}
			}

			Debug.LogError ("Perk not found: " + this.perkId);
			return null;
		}
	}
}

/// <summary>
/// Catalog entry from the "Perks" JSON; the typed properties read optional values from the
/// properties dictionary.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Perk
{
	[JsonProperty]
	public string id;

	[JsonProperty]
	public PerkType type;

	[JsonProperty]
	public string title;

	[JsonProperty]
	public string description;

	[JsonProperty]
	public Dictionary<string, object> filters;

	[JsonProperty]
	public Dictionary<string, object> properties;

	public Perk() {}

	/// <summary>
	/// Null when there is no properties dictionary or no such key.
	/// </summary>
	private object GetProperty(string name)
	{
		object val = null;

		if(this.properties != null)
		{
			this.properties.TryGetValue (name, out val);
		}

		return val;
	}

	public string UnlockId
	{
		get
		{
			return this.GetProperty ("unlockId") as string;
		}
	}

	public string PurchaseId
	{
		get
		{
			return this.GetProperty ("purchaseId") as string;
		}
	}

	public string PrefabPath
	{
		get
		{
			return this.GetProperty ("prefabPath") as string;
		}
	}

	public int Duration
	{
        get
        {
			var val = this.GetProperty ("duration");
			// A missing duration reads as 0, which ActivatePerk treats as an immediate effect;
			// Convert.ToInt32 accepts JSON numbers however they were deserialized.
			if(val == null)
			{
				return 0;
			}

			return Convert.ToInt32 (val);
		}
	}

	public float Discount
	{
		get
		{
			var val = this.GetProperty ("discount");
			if(val == null)
			{
				// Missing discount reads as 0.
				return 0;
			}

			return (float)Convert.ToDouble (val);
		}
	}

	public float Multiplier
	{
		get
		{
			var val = this.GetProperty ("multiplier");
			if (val == null)
			{
				// Missing multiplier reads as 0, not 1.
				return 0;
			}

			return (float)Convert.ToDouble(val);
		}
	}

    public bool IsActive
    {
        get
        {
            // True when any active entry carries this perk's id.
            foreach (var activePerk in PerkManager.ActivePerks)
            {
                if (activePerk.perkId == this.id)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public Cribbage.GameMode GameMode
    {
        get
        {
			var val = this.GetProperty ("gameMode") as string;
			if (val == null)
			{
                // Missing gameMode gives None; otherwise the string goes to Enums.Parse.
                return Cribbage.GameMode.None;
			}

			return Enums.Parse<Cribbage.GameMode>(val);
		}
    }

	public int Amount
	{
		get
		{
			var val = this.GetProperty ("amount");
			if (val == null)
			{
				// Missing amount reads as 0.
				return 0;
			}

			return Convert.ToInt32(val);
		}
	}
};

#endregion
