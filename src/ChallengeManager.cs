/*
 * Keeps the player's active challenges alive across scenes, persists them to local storage, and
 * picks replacements when one is collected or its definition disappears. Definitions come from a
 * bundled JSON resource keyed by league, plus a stored registry of generated challenges so their
 * made-up ids still resolve. Whenever the active list is empty, a new challenge is chosen: the
 * first standard one not yet completed on PlayFab, otherwise a randomized copy of a template.
 * Static members reach the instance assigned in Awake, so Awake must run before they are used.
 * Save writes legacy, active and registry data together, and every update notification triggers
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cribbage;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class ChallengeManager : MonoBehaviour {

	public const string ChallengeUpdatedNotification = "ChallengeUpdated";
	public const string ChallengeCompletedNotification = "ChallengeCompleted";
	public const string ChallengeCreatedNotification = "ChallengeCreated";
	public const string ChallengeCollectedNotification = "ChallengeCollected";
	public const string ChallengeChargeCompletedNotification = "ChallengeChargeCompleted";
	public const string ChallengesExhaustedNotification = "ChallengesExhausted";
	public const string ChallengesMigratedNotification = "ChallengesMigrated";
	public const string ChallengePurchasedNotification = "ChallengePurchased";

	/// <summary>
	/// Older per-game-mode challenges, read from the cm:challenges key in Start and written back by
	/// Save; it stays null when nothing was stored.
	/// </summary>
	[HideInInspector]
	public Dictionary<GameMode, ActiveChallenge> legacyActiveChallenges;

	public List<ActiveChallenge> m_activeChallenges;
	/// <summary>
	/// Loaded lazily on first access. TypeNameHandling.Auto restores each entry's ActiveChallenge
	/// subclass, matching how Save writes it. The field is assigned before
	/// CheckForRemovedChallenges runs, so that method's reads of this property do not start loading
	/// again.
	/// </summary>
	public List<ActiveChallenge> activeChallenges {
		get {
			if (m_activeChallenges == null) {
				string json = StorageManager.LocalValue("cm:activeChallenges") as string;
				if (json == null) {
					m_activeChallenges = new List<ActiveChallenge>();
				} else {
					m_activeChallenges = JsonConvert.DeserializeObject<List<ActiveChallenge>>(json, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
					CheckForRemovedChallenges();
					// ChallengeLoaded runs after removed entries have been replaced, so
					// replacements added during the check get it too.
					for (int i = 0; i < this.activeChallenges.Count; i++)
						activeChallenges[i].ChallengeLoaded();
				}
			}
			return this.m_activeChallenges;
		}
	}

	void Awake() {
		// Keep a reference to our shared manager...
		ChallengeManager.sharedManager = this;

		// Make sure we don't destroy this game object between scenes
		UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
	}

	void Start() {

		// First we need to upload any challenges stuck in local storage
		string json = StorageManager.LocalValue("cm:collected") as string;
		// Ids left in cm:collected are sent to PlayFab, and the key is then cleared so they are
		// not sent again on the next start.
		if (json != null) {
			List<string> challenges = JsonConvert.DeserializeObject<List<string>>(json, new StringEnumConverter());
			for (int i = 0; i < challenges.Count; i++)
			{
				string challengeId = challenges[i];
				PlayFabManager.CompleteChallenge(challengeId);
			}

			StorageManager.SetLocalValue("cm:collected", null);
		}

		// second the legacy active challenges will need to be loaded
		// here plus any loaded challenges will need to be strict serialized
		// to the new data

		json = StorageManager.LocalValue("cm:challenges") as string;
		if (json != null) {
			legacyActiveChallenges = JsonConvert.DeserializeObject<Dictionary<GameMode, ActiveChallenge>>(json, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            foreach (var gameMode in legacyActiveChallenges.Keys) {
                legacyActiveChallenges[gameMode].ChallengeLoaded();
            }
		}


		LoadNewChallenges();
		EnumerateActiveChallenges((challenge) => {
			Debug.Log(challenge.challengeId);
		});

		// Any challenge posting an update notification causes a full Save of all three stored
		// values.
		NotificationManager.AddObserver(ChallengeManager.ChallengeUpdatedNotification, (n) =>
			{
				Save();
			});

		// After a league change, a finished first challenge is swapped for a fresh one. This
		// covers a challenge that _Collect kept because a level-up was pending, provided its state
		// is Completed or Collected.
		NotificationManager.AddObserver("leagueUpdated", (n) => {
			var activeChallenge = activeChallenges[0];
			if (activeChallenge.state == ChallengeState.Completed ||
				activeChallenge.state == ChallengeState.Collected) {

				activeChallenges.Remove(activeChallenge);
				LoadNewChallenges();

				Save();

			}
		});
	}

	/// <summary>
	/// An in-progress challenge whose id is no longer in the definitions or the registry is replaced
	/// by one marked Available.
	/// </summary>
	void CheckForRemovedChallenges() {

		// identify any active challenges using an id that cannot be loaded
		var removedChallenges = new List<ActiveChallenge>();

		// look for removed challenges
		for (var i=0; i < activeChallenges.Count; i++) {
			// Only unfinished challenges (Charging, Available, Started) are checked; Completed or
			// Collected ones keep their unresolvable id.
			var ac = activeChallenges[i];
			if (ac.state != ChallengeState.Charging
				&& ac.state != ChallengeState.Available
				&& ac.state != ChallengeState.Started)
				continue;
			
			if (ChallengeManager.GetChallenge(ac.challengeId) == null) {
				removedChallenges.Add(ac);
			}
		}

		// Replacements are made after the scan because ActivateChallenge appends to the same list
		// being scanned.
		for (var i=0;i < removedChallenges.Count; i++) {

			// charged or not we will need to reactivate an alternative

			var challenge = FirstAvailableChallenge();
			var activeChallenge = ActivateChallenge(challenge);
			activeChallenge.state = ChallengeState.Available;
			activeChallenges.Remove(removedChallenges[i]);
		}
	}

	void Update() {

		// Update all of our counters...
		if (this.activeChallenges != null) {
			// Nulls are dropped before the empty check, so a list holding only nulls also triggers
			// a refill.
			this.activeChallenges.RemoveAll(ac => ac == null);

			if (activeChallenges.Count == 0) {
				// The last challenge was collected... we may need to
				// add a new one...

				LoadNewChallenges();

			}
						
			for (int i = 0; i < this.activeChallenges.Count; i++)
				if (this.activeChallenges[i] != null) {
					this.activeChallenges[i].Update();
				}
		}

	}


	private Dictionary<LeagueType, ChallengeGroup> m_challenges;
	/// <summary>
	/// Built once from the Challenges TextAsset in Resources; league keys and enum values are
	/// parsed by name through StringEnumConverter.
	/// </summary>
	private Dictionary<LeagueType, ChallengeGroup> challenges {
		get {
			if (m_challenges == null) {
				// Load our config data
				string path = "Challenges";
				UnityEngine.Object challengeData = Resources.Load(path);
				var data = challengeData as TextAsset;
				if (challengeData == null)
					Debug.LogError("Could not load challenges");

                m_challenges = JsonConvert.DeserializeObject<Dictionary<LeagueType, ChallengeGroup>>(data.text, new StringEnumConverter());
                // Every random entry is flagged as a template here, which CreateRandomChallenge
                // requires; the flag is not part of the JSON.
                foreach (var type in m_challenges.Keys) {
                    foreach (var challenge in m_challenges[type].random) {
                        challenge.isTemplate = true;
                    }
                }
            }
			return m_challenges;
		}
	}

	private Dictionary<string, Challenge> m_registeredChallenges;
	/// <summary>
	/// Generated challenges keyed by their generated id, read once from cm:registeredChallenges; a
	/// missing key yields an empty registry.
	/// </summary>
	private Dictionary<string, Challenge> registeredChallenges {
		get {
			if (m_registeredChallenges == null) {
				var json = StorageManager.LocalValue("cm:registeredChallenges") as string;
				if (json == null) {
					m_registeredChallenges = new Dictionary<string, Challenge>();
				} else {
					m_registeredChallenges = JsonConvert.DeserializeObject<Dictionary<string, Challenge>>(json, new StringEnumConverter());
				}
			}

			return this.m_registeredChallenges;
		}
	}

	/// <summary>
	/// Draws from the current league only. Standard entries are tried in listed order until one is
	/// found that PlayFab has not marked completed; otherwise a uniformly chosen random template is
	/// turned into a concrete challenge.
	/// </summary>
	Challenge FirstAvailableChallenge() {

		var type = LeagueManager.Info.current.type;

		if (challenges[type].standard != null) {
			
			foreach(var challenge in challenges[type].standard) {

				if (!PlayFabManager.HasCompletedChallenge(challenge.id))
					return challenge;
			}
		}

		var randomIndex = UnityEngine.Random.Range(0, challenges[type].random.Count);
		var challengeTemplate = challenges[type].random[randomIndex];

		return CreateRandomChallenge(challengeTemplate);
	}

	/// <summary>
	/// Adds at most one challenge, and only when the list is empty; Save runs only if something was
	/// added.
	/// </summary>
	void LoadNewChallenges() {
		bool hasUpdates = false;

		// Okay, how many challenges do we currently have?
		if (activeChallenges.Count == 0) {
			var challenge = FirstAvailableChallenge();
			ActivateChallenge(challenge);

			hasUpdates = true;
		}

		if (hasUpdates)
			Save();
	}

	/// <summary>
	/// Registering first lets GetChallenge resolve a generated id by the time observers of the
	/// created notification run.
	/// </summary>
	ActiveChallenge ActivateChallenge(Challenge c) {

		this.RegisterChallenge(c);

		var activeChallenge = ActiveChallenge.CreateChallenge(c);
		activeChallenges.Add(activeChallenge);

		NotificationManager.PostNotification(this, ChallengeCreatedNotification, activeChallenge);

		return activeChallenge;
	}

	/// <summary>
	/// Like ActivateChallenge, but the result is marked Completed and stored in the legacy map
	/// under the challenge's game mode, replacing any entry there. legacyActiveChallenges must
	/// already exist.
	/// </summary>
	ActiveChallenge ActivateLegacyChallenge(Challenge c) {

		this.RegisterChallenge(c);

		var activeChallenge = ActiveChallenge.CreateChallenge(c);
		activeChallenge.state = ChallengeState.Completed;
		legacyActiveChallenges[c.gameMode] = activeChallenge;

		NotificationManager.PostNotification(this, ChallengeCreatedNotification, activeChallenge);

		return activeChallenge;
	}

	/// <summary>
	/// Only generated challenges are registered, and the first challenge stored under an id is
	/// kept.
	/// </summary>
	void RegisterChallenge(Challenge c) {
		if (c.isGenerated && !registeredChallenges.ContainsKey(c.id))
			registeredChallenges[c.id] = c;
	}

	public static string[] completedChallenges {
		get {
			return PlayFabManager.CompletedChallenges;
		}
	}

	/// <summary>
	/// Lookup order is the registry, then, for each league, its standard list followed by its
	/// random templates; the first ordinal id match wins, and null means no match. Generated ids,
	/// which extend a template id with parameters, only resolve through the registry.
	/// </summary>
	public static Challenge GetChallenge(string id)
	{
		// Find challenge data for this id
		var challenges = ChallengeManager.sharedManager.challenges;

		if (ChallengeManager.sharedManager.registeredChallenges.ContainsKey(id))
			return ChallengeManager.sharedManager.registeredChallenges[id];

		foreach(var key in challenges.Keys) {

			if (challenges[key].standard != null) {
				for (int i=0; i<challenges[key].standard.Count; i++)
				{
					var challenge = challenges[key].standard[i];
					if (String.Equals(challenge.id, id))
						return challenge;
				}
			}

			if (challenges[key].random != null) {
				for (int i=0; i<challenges[key].random.Count; i++)
				{
					var challenge = challenges[key].random[i];
					if (String.Equals(challenge.id, id))
						return challenge;
				}
			}
		}

		return null;
	}

	public static void Collect(ActiveChallenge activeChallenge)
	{
		ChallengeManager.sharedManager._Collect(activeChallenge);
	}

	public static void Reset()
	{
		ChallengeManager.sharedManager._Reset();
	}

	/// <summary>
	/// Indexes the live list at each step, so a handler that adds or removes entries changes what
	/// later steps see.
	/// </summary>
	public static void EnumerateActiveChallenges(Action<ActiveChallenge> handler)
	{
		for (var i=0; i < ChallengeManager.sharedManager.activeChallenges.Count; i++) 
		{
			handler(ChallengeManager.sharedManager.activeChallenges[i]);
		}
	}

	/// <summary>
	/// Scans the array copy from ActiveChallenges rather than the live list.
	/// </summary>
	public static bool HasChargingChallenges {
		get {
			var hasCharge = false;
			foreach(var activeChallenge in ChallengeManager.ActiveChallenges) {
				if (activeChallenge.state == ChallengeState.Charging)
					hasCharge = true;
			}
			return hasCharge;
		}
	}
	public static bool HasCollectableChallenges {
		get {
			var count = 0;
			EnumerateActiveChallenges((challenge) => {
				if (challenge.state == ChallengeState.Completed)
					count++;
			});

			return count > 0;
		}
	}

	/// <summary>
	/// Returns a copy, so callers may change the manager's list while iterating the result.
	/// </summary>
	public static ActiveChallenge[] ActiveChallenges {
		get {
			return sharedManager.activeChallenges.ToArray();
		}
	}

	/// <summary>
	/// Gathers random templates from every league, not just the current one.
	/// </summary>
	public static Challenge[] GetChallengeTemplates() {
		var templates = new List<Challenge>();
		foreach (var group in sharedManager.challenges.Values) {
			foreach (var challenge in group.random) {
				templates.Add(challenge);
			}
		}
		return templates.ToArray();
	}

	public static Challenge CreateRandomChallenge(Challenge template) {

		if (!template.isTemplate) {
			Debug.LogError("Challenge is not template");
			return null;
		}

		// Works on a copy so the template's parameters and title stay intact for later draws.
		var challenge = template.Copy();

		// Keys are copied out first because the loop writes back into the same dictionary.
		var paramKeys = new string[challenge.parameters.Keys.Count];
		challenge.parameters.Keys.CopyTo(paramKeys, 0);

		String conjunctionKey = null, conjunctionValue = null;

		foreach (var paramKey in paramKeys) {

			var paramVal = challenge.parameters[paramKey];
			string val = null;

			// A range such as 5-20 gives min 5 and max 21, since Random.Range excludes its int
			// maximum. A roll of 13 rounds up to the next multiple of 5, giving 15, and a roll of
			// 123 rounds up to 130. Because rounding is upward, a roll near the top can exceed the
			// range: 5-12 rolling 11 gives 15.
			if (paramVal.Contains("-")) {
				// Generate a random number within the range
				var parts = paramVal.Split('-');
				var min = Convert.ToInt32(parts[0]);
				var max = Convert.ToInt32(parts[1]) + 1; // inclusive maximum
				var rnd = UnityEngine.Random.Range(min, max);

				// Round larger numbers off
				if (rnd >= 100) rnd = (int)Mathf.Ceil(rnd / 10.0f) * 10;
				else if (rnd >= 10) rnd = (int)Mathf.Ceil(rnd / 5.0f) * 5;

				val = rnd.ToString();

			} else if (paramVal.Contains("|")) {
				// A list such as a|b|c picks one entry with equal chance. Values with neither
				// separator are left as they are and do not appear in the title or id.
				var parts = paramVal.Split('|');
				var rnd = UnityEngine.Random.Range(0, parts.Length);
				val = parts[rnd];
			}

			if (val != null) {
				challenge.parameters[paramKey] = val;
				// Each {key} placeholder in the title is replaced with the chosen value.
				challenge.title = challenge.title.Replace("{" + paramKey + "}", val);

				// remember these values for this challenge if we up the ante
				conjunctionKey = conjunctionKey == null ? paramKey : conjunctionKey + "=" + conjunctionValue + ":" + paramKey;
				conjunctionValue = val;

			}

		}

		// register this challenge under a new key
		challenge.originalId = challenge.id;

		// Without any randomized value, the generated challenge keeps the template id unchanged.
		if (conjunctionKey != null) {
			// Every randomized parameter goes into the new id, for example
			// "score:n=5:scoreAction=15".
			challenge.id =  string.Format("{0}:{1}={2}", challenge.id, conjunctionKey, conjunctionValue);
		}

		challenge.isGenerated = true;
		challenge.isTemplate = false;

		return challenge;
	}

	/// <summary>
	/// After the empty list is saved, LoadNewChallenges adds one fresh challenge and saves again.
	/// </summary>
	void _Reset() {
		this.activeChallenges.Clear();
		Save();
		LoadNewChallenges();
	}

	/// <summary>
	/// Completion is reported to PlayFab before anything else. While a level-up is pending, the
	/// challenge stays in the list, and the leagueUpdated observer in Start can replace it later.
	/// </summary>
	void _Collect(ActiveChallenge activeChallenge)
	{
		PlayFabManager.CompleteChallenge(activeChallenge.challengeId);

		NotificationManager.PostNotification(this, ChallengeCollectedNotification, activeChallenge);

		if (!LeagueManager.ReadyToLevelUp) {
			this.activeChallenges.Remove(activeChallenge);
			LoadNewChallenges();
		}

		Save();

		AnalyticsManager.Log_Tutorial_CollectedMedal();
	}

	/// <summary>
	/// Resolves the final id in PlayFab's completed list; returns null when that list is empty or
	/// the id no longer resolves.
	/// </summary>
	public static Challenge LastCollectedChallenge {
		get {

			Challenge challenge = null;
			var completedChallenges = PlayFabManager.CompletedChallenges;
			if (completedChallenges.Length > 0) {
				var challengeId = completedChallenges[completedChallenges.Length - 1];
				challenge = GetChallenge(challengeId);
			}

			return challenge;
		}
	}

	public static void ActivateGeneratedChallenge(Challenge c) {
		sharedManager.ActivateChallenge(c);
		sharedManager.Save();
	}

	/// <summary>
	/// Only active challenges are checked, matched by definition id and only in the Completed
	/// state.
	/// </summary>
	public static bool HasCompletedChallenge(string challengeId) {
		var hasChallenge = false;
		EnumerateActiveChallenges((challenge) => {
			if (challenge.challenge.id == challengeId && challenge.state == ChallengeState.Completed)
				hasChallenge = true;
		});

		return hasChallenge;
	}

	/// <summary>
	/// Each key is written, and a null value clears it. Serializer settings mirror the loaders:
	/// TypeNameHandling.Auto for challenges and enum names for the registry. StorageManager.Save
	/// runs after all three values are set.
	/// </summary>
	void Save() {
		String json = null;
		if (legacyActiveChallenges != null) {
			json = JsonConvert.SerializeObject(legacyActiveChallenges, Formatting.None, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
		}
		StorageManager.SetLocalValue("cm:challenges", json);

		json = null;
		if (activeChallenges != null) {
			json = JsonConvert.SerializeObject(activeChallenges, Formatting.None, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
		}
		StorageManager.SetLocalValue("cm:activeChallenges", json);

		json = null;
		if (registeredChallenges != null) {
			json = JsonConvert.SerializeObject(registeredChallenges, Formatting.None, new JsonConverter[] { new StringEnumConverter() });
		} else {
			json = null;
		}
		StorageManager.SetLocalValue("cm:registeredChallenges", json);

		StorageManager.Save();
	}

	/// <summary>
	/// Assigned in Awake; static members that reach instance data go through it.
	/// </summary>
	private static ChallengeManager sharedManager = null;
}
