/*
 * Tracks the player's league progress. League definitions come from a JSON resource and are cached
 * in a static field, while the live current league, next league and medal count are read from
 * PlayFabManager.LeagueInfo. Awake sets the static sharedManager that AddMedals, Reset and LevelUp
 * rely on, so those calls must wait until this component has awoken. Each collected challenge adds
 * one medal through a coroutine that posts a progress notification per medal with a delay. LevelUp
 * goes ahead only when the medal count meets the next league's requirement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;


/*
	Notes:
	A player has a current league. Collecting a challenge earns them a medal.
	When they accumulate enough medals, they level up.
*/



public class LeagueManager : MonoBehaviour
{
	private void Awake()
	{
		// Surviving scene loads keeps sharedManager valid and stops the medal coroutine from being
		// cut off by a scene change.
		DontDestroyOnLoad(gameObject);
		sharedManager = this;
	}
	
	private void Start()
	{
		NotificationManager.AddObserver("ChallengeCollected", OnChallengeCollected);
		NotificationManager.AddObserver("pfm:leagueUpdated", OnLeagueUpdated);
	}

	private void OnChallengeCollected(Notification n)
	{
		AddMedals(1, null);
	}

	private void OnLeagueUpdated(Notification n)
	{
		// Re-posts the remote league change under this manager's own LeagueUpdated name, so
		// listeners need only one notification name.
		NotificationManager.PostNotification(LeagueUpdated);
	}

	private static LeagueDefinition leagueDefinitions //This is JSON representation of the leagues. Loads, parses, and caches result.
	{
		get
		{
			// Outside play mode the cache is dropped on every access, so editor code always
			// rereads the JSON.
			if (Application.isPlaying == false)
			{
				s_leagueDefinitions = null;
			}
			if (s_leagueDefinitions == null)
			{
				TextAsset textAsset = Resources.Load<TextAsset>(AppController.LeagueConfigFilePath);
				if (textAsset == null)
				{
					// On a failed load the cache stays null, so the next access tries the load
					// again.
					Debug.LogError("Could not load leagues");
				}
				else
				{
					// StringEnumConverter lets the JSON write the league type as an enum name
					// instead of a number.
					s_leagueDefinitions = JsonConvert.DeserializeObject<LeagueDefinition>(textAsset.text, new Newtonsoft.Json.Converters.StringEnumConverter());
				}
			}
			return s_leagueDefinitions;
		}
	}
	private static LeagueDefinition s_leagueDefinitions;

	public static List<League> AvailableLeagues
	{
		get { return leagueDefinitions.leagues; }
	}

	public static Sprite SpriteForLeague(LeagueType lt)
	{
		// Returns the first league in list order whose type matches, loading its icon from
		// Resources/Leagues/Icons.
		foreach (League league in leagueDefinitions.leagues)
		{
			if (league.type == lt)
			{
				return Resources.Load<Sprite>("Leagues/Icons/" + league.icon);
			}
		}

		Debug.LogError("Could not find sprite for league type: " + lt);
		return null;
	}

	public static Sprite SpriteForLeague(League l)
	{
		Sprite retVal = null;
		
		// A league with no icon name yields a null sprite rather than attempting a load.
		if (l.icon != null)
		{
			retVal = Resources.Load<Sprite>("Leagues/Icons/" + l.icon);
		}

		return retVal;
	}
	
	public static bool IsLeagueUnlocked(LeagueType leagueType)
	{
		// Relies on the numeric order of LeagueType: a league is unlocked when its value is at
		// most that of the player's current league.
		return leagueType <= Info.current.type;
	}


	public static LeagueType ParseLeagueType(string value)
	{
		return (LeagueType)System.Enum.Parse(typeof(LeagueType), value);
	}

	public static int Compare(LeagueType lt1, LeagueType lt2)
	{
		int int1 = (int)lt1;
		int int2 = (int)lt2;
		return int1.CompareTo(int2);
	}

	public static string GetLeagueId(LeagueType leagueType)
	{
		List<League> leagues = leagueDefinitions.leagues;
		for (int i=0; i<leagues.Count; i++)
		{
			if (leagues[i].type == leagueType)
			{
				return leagues[i].id;
			}
		}
		return null;
	}


	public static void Reset()
	{
		// Resets to the first league in definition order, with the league after it as the next
		// target.
		string firstLeagueId = LeagueManager.leagueDefinitions.leagues[0].id;
		string secondLeagueId = FindNextLeagueId(firstLeagueId);
		

		PlayFabManager.LeagueReset(firstLeagueId, secondLeagueId);
		
		// The progress values are read from Info after LeagueReset has been called.
		NotificationManager.PostNotification(sharedManager, LeagueProgressUpdated, new LeagueProgressNotification(Info.current.type, Info.medalCount, MedalsRemaining));
		
	}
	
	public static void AddMedals(int count, System.Action completionHandler=null)
	{
		LeagueManager.sharedManager._AddMedals(count, completionHandler);
	}

    public float medalCollectDelay = 0.2f;



	private void _AddMedals(int count, System.Action completionHandler)
	{
		StartCoroutine(AddMedalsCoroutine(count, completionHandler));
	}

	private IEnumerator AddMedalsCoroutine(int count, System.Action completionHandler)
	{
		// Takes local snapshots before the server call. The loop then steps these copies, so
		// listeners see one medal at a time. Example: 5 medals with 3 remaining and a count of 2
		// posts (6,2) and then (7,1).
		int medalsRemaining = MedalsRemaining;
		int medalCount = Info.medalCount;
		PlayFabManager.LeagueAddMedals(count);
		for (int i = 0; i < count; i++)
		{
			medalCount++;
			// Unlike the MedalsRemaining property, this local count is not clamped at zero.
			medalsRemaining--;
			NotificationManager.PostNotification(this, LeagueProgressUpdated, new LeagueProgressNotification(Info.current.type, medalCount, medalsRemaining));
			// The wait also follows the last medal, so completion comes about count ×
			// medalCollectDelay seconds after the start.
			yield return new WaitForSeconds(medalCollectDelay);
		}

		// Posted after every batch, whether or not ReadyToLevelUp is now true.
		NotificationManager.PostNotification(this, LeagueUpReadyNotification);
		if (completionHandler != null)
		{
			completionHandler();
		}
	}
	
	public static int LeagueCount
	{
		get
		{
			return leagueDefinitions.leagues.Count;
		}
	}

	public static LeagueInfo Info
	{
		get
		{
			return PlayFabManager.LeagueInfo;
		}
	}


	
	public static LeagueType DifficultyToLeagueType(int difficulty)
	{
		// Positive difficulties shift down by one before being added to Coal. So 0 and 1 both map
		// to Coal, and 3 maps to Coal + 2.
		if (difficulty > 0)
		{
			difficulty -= 1;
		}
		return LeagueType.Coal + difficulty;
	}
	
	public static int LeagueTypeToDifficulty(LeagueType lt)
	{
		int numVal = (int)lt;
		// Values below 10 give value minus one, e.g. 5 gives 4; values from 10 up give value minus
		// 9, e.g. 12 gives 3, the difficulty that DifficultyToLeagueType turns into 12.
		if (numVal < (int)LeagueType.Coal)
		{
			return numVal-1;
		}
		else
		{
			return numVal - 9;
		}
	}



	public static bool ReadyToLevelUp
	{
		get
		{
			// When there is no next league, for example after the last league, the player is never
			// ready to level up, and MedalsRemaining and MedalsRequired both report 0.
			if (Info.next == null)
			{
				return false;
			}
			else
			{
				return Info.medalCount >= Info.next.medals;
			}
		}
	}

	public static int MedalsRemaining
	{
		get
		{
			if (Info.next == null)
			{
				 return 0;
			}
			else
			{
				// The result is clamped, so overshooting the requirement reads as 0: needing 10
				// medals with 12 collected gives 0.
				return Mathf.Max(0, Info.next.medals - Info.medalCount);
			}
		}
	}

	public static int MedalsRequired
	{
		get
		{
			if (Info.next == null)
			{
				return 0;
			}
			else
			{
				return Info.next.medals;
			}
		}
	}

	public static void LevelUp()
	{
		if (ReadyToLevelUp)
		{
			sharedManager._LevelUp();
		}
	}

	private void _LevelUp()
	{
		// The ReadyToLevelUp check in LevelUp ensures that Info.next is non-null here.
		PlayFabManager.LeagueLevelUp(Info.next.id);

		NotificationManager.PostNotification(this, LeagueUpdated);
		NotificationManager.PostNotification(this, LeagueProgressUpdated);
		
	}

	string FindNextLeagueId(League l)
	{
		return FindNextLeagueId(l.id);
	}

	public static string FindNextLeagueId(string leagueId)
	{
		// If the id is not found, the loop ends with i equal to Count, which the increment pushes
		// to Count + 1. The bound check then fails and the method returns null, as it also does
		// for the last league. Example: an id at index 0 returns the id at index 1.
		int i = -1;
		for (i = 0; i < leagueDefinitions.leagues.Count; i++)
		{
			if (leagueId == leagueDefinitions.leagues[i].id)
			{
				break;
			}
		}

		i += 1;	//pick the one after the current

		if (i > 0 && i < leagueDefinitions.leagues.Count)
		{
			return leagueDefinitions.leagues[i].id;
		}
		return null;
	}

    public static League LeagueWithId(string id)
    {
        // Linear scan by id; LeagueInfo.current and LeagueInfo.next call this on every access.
        for (int i = 0; i < leagueDefinitions.leagues.Count; i++)
        {
            if (leagueDefinitions.leagues[i].id == id)
            {
                return leagueDefinitions.leagues[i];
            }
        }
        return null;
    }
	
	
	/// <summary>
	/// Notification names posted through NotificationManager; LeagueProgressUpdated carries a
	/// LeagueProgressNotification when the sender supplies one.
	/// </summary>
	public const string LeagueProgressUpdated = "leagueProgressUpdated";
	public const string LeagueUpdated = "leagueUpdated";
	
	public const string LeagueUpReadyNotification = "LeagueUpReady";
	public const string LeagueMigratedNotification = "LeagueMigrated";
	
	/// <summary>
	/// Assigned in Awake. AddMedals and LevelUp dereference it, and Reset posts with it as the
	/// sender.
	/// </summary>
	static LeagueManager sharedManager = null;
}



[JsonObject(MemberSerialization.OptIn)]
public class LeagueInfo
{
	/// <summary>
	/// Json.NET uses this public parameterless constructor and then overwrites the opted-in fields
	/// from the data, so these fixed ids apply only when those fields are absent.
	/// </summary>
	public LeagueInfo()
		: this("league.10", "league.20")
	{
	}

	public LeagueInfo(LeagueType lt, int medalCount=0)
	{
		this.medalCount = medalCount;


		// A type with no matching definition gives a null current id, and FindNextLeagueId then
		// returns null for the next id.
		this.currentId = LeagueManager.GetLeagueId(lt);
		this.nextId = LeagueManager.FindNextLeagueId(this.currentId);
	}
	
	public LeagueInfo(string currentId)
	{
		medalCount = 0;
		this.currentId = currentId;
		this.nextId = LeagueManager.FindNextLeagueId(currentId);
	}

	public LeagueInfo(string currentId, string nextId, int medalCount = 0)
	{
		this.medalCount = medalCount;
		this.currentId = currentId;
		this.nextId = nextId;
	}


	/// <summary>
	/// Looked up on each access rather than stored, so only the ids and the medal count are
	/// persisted.
	/// </summary>
	public League current
	{
		get
		{ 
			return LeagueManager.LeagueWithId(currentId);
		}
	}

	public League next 
	{
		get
		{
			return LeagueManager.LeagueWithId(nextId);
		}
	}

	[JsonProperty] public int medalCount;
	
	[JsonProperty] private string currentId;
	[JsonProperty] private string nextId;
}

[JsonObject(MemberSerialization.OptIn)]
public class LeagueDefinition
{
	[JsonProperty] public List<League> legacy;
	[JsonProperty] public List<League> leagues;
}


[JsonObject(MemberSerialization.OptIn)]
public class League
{
	
	public Sprite iconSprite
	{
		get
		{
			return LeagueManager.SpriteForLeague(this);
		}
	}
	
	[JsonProperty] public string id;
	[JsonProperty] public string name;
	[JsonProperty] public int medals;
	[JsonProperty] public LeagueType type;
	[JsonProperty] public int level;
	[JsonProperty] public int difficulty;
	[JsonProperty] public string reward;
	[JsonProperty] public string icon;
	[JsonProperty] public string migrateToLeague;
}

/// <summary>
/// Payload for LeagueProgressUpdated: the league type, the medal count and the medals still needed.
/// </summary>
public class LeagueProgressNotification
{
	public LeagueType leagueType;
	public int medalCount;
	public int medalsRemaining;

	public LeagueProgressNotification(LeagueType leagueType, int medalCount, int medalsRemaining)
	{
		this.leagueType = leagueType;
		this.medalCount = medalCount;
		this.medalsRemaining = medalsRemaining;
	}
}
