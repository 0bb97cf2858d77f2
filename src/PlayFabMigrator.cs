/*
 * Gathers game progress kept in local storage into one dictionary for upload, and clears that
 * storage once the caller reports the move finished. IsMigrationRequired checks four sources: the
 * listed local values, buffered app events, the sessions object and the statistics object.
 * GetMigrationParameters returns null unless one of them holds data. Otherwise each Get* step
 * reads its source, merging stored values with pending Game or Session events where relevant, and
 * writes under its own key, mostly only when it has something to send. Callers fetch the
 * parameters, send them, then call CompleteMigration, which empties the same four sources.
 */
using System;
using System.Collections.Generic;

using Cribbage;

using Newtonsoft.Json;

using UnityEngine;

public class PlayFabMigrator {
	/// <summary>
	/// Local storage keys that are read during migration and cleared by CompleteMigration; if any
	/// of them exists, migration is required.
	/// </summary>
	private static string[] localValues = new string[] {
		"coinBalance",
		"lmLevel",
		"lmAwardedXP",
		"purchases",
		"um_unlockedItems",
		"league:info",
		"goldenHandBalance",
		"cm:collected"
	};

	public static bool IsMigrationRequired {
		get {
			// Each check is ORed in, so any single non-empty source makes the result true, and all
			// four are evaluated even after one succeeds.
			var result = false;
			// check current saved values that should be migrated
			result |= StorageManager.HasLocalValues( localValues );
			// check buffered analytics
			result |= StorageManager.PendingAppEvents != null && StorageManager.PendingAppEvents.Count > 0;
			// check session events
			result |= StorageManager.SessionsObject != null && StorageManager.SessionsObject.Count > 0;
			// check statistics
			result |= StorageManager.StatisticsObject != null && StorageManager.StatisticsObject.Count > 0;
			return result;
		}
	}

	public static Dictionary<string, object> GetMigrationParameters() {
		return GetAndroidMigrationParameters();
	}

	// call this once the migration is done
	public static void CompleteMigration() {
		// Clears the same four sources that IsMigrationRequired inspects.
		StorageManager.ClearLocalValues( localValues );
		StorageManager.ClearStatisticsObject();
		StorageManager.ClearPendingAppEvents();
		StorageManager.ClearSessionsObject();
	}

	public static Dictionary<string, object> GetAndroidMigrationParameters() {
		// Null, not an empty dictionary, signals that there is nothing to migrate.
		if ( !IsMigrationRequired ) {
			return null;
		}

		// Every key below is added only when its source has data, except coins and goldenHands,
		// which always appear and default to 0.
		var parameters = new Dictionary<string, object>();
		GetStatistics( "statistics", parameters );
		GetHighScores( "highScores", parameters );
		GetSessions( "sessions", parameters );
		GetLeagueInfo( "league", parameters );
		GetLevelInfo( "level", parameters );
		GetCollectedChallenges( "challenges", parameters );
		GetUnlockedItems( "unlocks", parameters );
		GetPurchases( "purchases", parameters );
		GetCurrency( "coins", parameters );
		GetGoldenHands( "goldenHands", parameters );
		return parameters;
	}

	/// <summary>
	/// Copies the stored purchase list into a new list, returning null instead of an empty list so
	/// GetPurchases can skip the key.
	/// </summary>
	private static List<string> GetLegacyPurchases() {
		List<string> value = null;
		List<string> purchases = legacyPurchasedItems;
		if ( purchases != null && purchases.Count > 0 ) {
			value = new List<string>();
			for( int i=0; i< purchases.Count; i++ ) {
				value.Add( purchases[i] );
			}
		}
		return value;
	}

	public static DateTime[] ToSessions( params DateTime[] sessions ) {
		return sessions;
	}

	/// <summary>
	/// Builds a dictionary from alternating key and value arguments, e.g. Parameters("key", "x",
	/// "value", 3) gives {key: "x", value: 3}. An odd count logs an error and returns null, a
	/// repeated key makes Dictionary.Add throw, and a non-string key fails the cast.
	/// </summary>
	private static Dictionary<string, object> Parameters( params object[] args ) {
		var parameters = new Dictionary<string, object>();
		if ( args.Length % 2 != 0 ) {
			Debug.LogError( "AnalyticsManager Error: Parameters requires an even number of arguments!" );
			return null;
		}
		for ( int i = 0; i < args.Length - 1; i += 2 ) {
			parameters.Add( (string) args[i], args[i+1] );
		}
		return parameters;
	}

	/// <summary>
	/// Walks 3 modes × 7 leagues × 10 types = 210 combinations. Each value is read through the
	/// legacy difficulty-based key but stored under the StatisticsManager key, so this step renames
	/// keys while it copies; zero counts are dropped.
	/// </summary>
	public static void GetStatistics( string paramName, Dictionary<string, object> parameters ) {
		var statistics = new List<object>();
		var gameModes = new GameMode[] { GameMode.Classic, GameMode.Muggins, GameMode.Shotgun };
		var leagues = new LeagueType[] { LeagueType.Coal, LeagueType.Bronze, LeagueType.Silver, LeagueType.Gold, LeagueType.Platinum, LeagueType.Diamond, LeagueType.Plutonium };
		var types = new StatisticType[] {
			StatisticType.GameCount,
			StatisticType.Forfeit,
			StatisticType.ForfeitDoubleSkunk,
			StatisticType.ForfeitSkunk,
			StatisticType.Loss,
			StatisticType.LossDoubleSkunk,
			StatisticType.LossSkunk,
			StatisticType.Victory,
			StatisticType.VictoryDoubleSkunk,
			StatisticType.VictorySkunk
		};

		foreach ( var gameMode in gameModes ) {
			foreach ( var league in leagues ) {
				foreach ( var type in types ) {
					string key = StatisticsManager.StatisticKey( gameMode, league, type );
					int statistic = GetStatistic( gameMode, league, type );
					if ( statistic > 0 )
						statistics.Add( Parameters( "key", key, "value", statistic ) );
				}
			}
		}
		if ( statistics.Count > 0 ) {
			parameters[paramName] = statistics.ToArray();
		}
	}

	/// <summary>
	/// Same walk as GetStatistics but for BestHand only, 21 combinations; scores are looked up via
	/// LegacyStatisticKey and values of 0 are omitted.
	/// </summary>
	public static void GetHighScores( string paramName, Dictionary<string, object> parameters ) {
		var highScores = new List<object>();
		var gameModes = new GameMode[] { GameMode.Classic, GameMode.Muggins, GameMode.Shotgun };
		var leagues = new LeagueType[] { LeagueType.Coal, LeagueType.Bronze, LeagueType.Silver, LeagueType.Gold, LeagueType.Platinum, LeagueType.Diamond, LeagueType.Plutonium };

		foreach ( var gameMode in gameModes ) {
			foreach ( var league in leagues ) {
				string key = StatisticsManager.StatisticKey( gameMode, league, StatisticType.BestHand );
				int highScore = GetBestHandScore( gameMode, league );
				if ( highScore > 0 ) {
					highScores.Add( Parameters( "key", key, "value", highScore ) );
				}
			}
		}
		if ( highScores.Count > 0 ) {
			parameters[paramName] = highScores.ToArray();
		}
	}

	/// <summary>
	/// Emits up to three entries: the stored session count stamped with the current UTC time, plus
	/// the earliest and latest buffered Session events.
	/// </summary>
	public static void GetSessions( string paramName, Dictionary<string, object> parameters ) {
		var sessions = new List<object>();
		var sessionsObject = StorageManager.SessionsObject;
		var pendingEvents = StorageManager.PendingAppEvents;
		// SessionsObject is null when the stored sessions entry is null, which IsMigrationRequired allows.
		if ( sessionsObject != null && sessionsObject.ContainsKey( "count" ) ) {
			int count = Convert.ToInt32( sessionsObject["count"] );
			if ( count > 0 ) {
				sessions.Add( new Dictionary<string, object>() {
									  { "date", DateTime.UtcNow.ToString( "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'" ) },
									  { "count", count }
								  }
				);
			}
		}
		SessionEvent one = null;
		SessionEvent two = null;
		// Folds every Session event into two buckets, one keeping the earliest date and two the
		// latest; counts of events dated in between go to one. Example with dates 5, 3, 8, 6 and
		// count 1 each: one=5; then 3 swaps in so one=3, two=5; 8 moves two to 8 with count 2; 6
		// adds to one, giving count 2.
		foreach ( var entry in pendingEvents ) {
			if ( entry.type == "Session" ) {
				var sessionEvent = entry as SessionEvent;
				if ( one == null ) {
					one = new SessionEvent();
					one.date = sessionEvent.date;
					one.count = sessionEvent.count;
				} else if ( two == null ) {
					two = new SessionEvent();
					two.date = sessionEvent.date;
					two.count = sessionEvent.count;
					// Makes one the earlier of the first two events, which the later date
					// comparisons rely on.
					if ( two.date < one.date ) {
						var temp = two;
						two = one;
						one = temp;
					}
				} else if ( sessionEvent.date < one.date ) {
					one.date = sessionEvent.date;
					one.count += sessionEvent.count;
				} else if ( sessionEvent.date > two.date ) {
					two.date = sessionEvent.date;
					two.count += sessionEvent.count;
				} else {
					one.count += sessionEvent.count;
				}
			}
		}
		// add one
		if ( one != null ) {
			// The Z is a literal in the format string; the date is written as stored, with no
			// conversion to UTC.
			sessions.Add( new Dictionary<string, object>() {
								  { "date", one.date.ToString( "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'" ) },
								  { "count", one.count }
							  }
			);
		}
		// add two
		if ( two != null ) {
			sessions.Add( new Dictionary<string, object>() {
								  { "date", two.date.ToString( "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'" ) },
								  { "count", two.count }
							  }
			);
		}

		if ( sessions.Count > 0 ) {
			parameters[paramName] = sessions.ToArray();
		}
	}

	/// <summary>
	/// Sends the medal count, league name and numeric index; with no current league it falls back
	/// to Coal with index 10. Any exception is logged together with the league info serialized back
	/// to JSON, and the key is then left out because assignment happens last.
	/// </summary>
	static void GetLeagueInfo( string paramName, Dictionary<string, object> parameters ) {
		LeagueInfo leagueInfo = GetLegacyLeagueInfo();
		try {
			if ( leagueInfo != null ) {
				var league = Parameters( "medals", leagueInfo.medalCount );
				if ( leagueInfo.current != null ) {
					league["type"] = leagueInfo.current.type.ToString();
					league["leagueIndex"] = (int) leagueInfo.current.type;
				} else {
					league["type"] = LeagueType.Coal.ToString();
					league["leagueIndex"] = 10;
				}
				parameters[paramName] = league;
			}
		} catch ( Exception e ) {
			Debug.LogException( e );
			Debug.LogError( JsonConvert.SerializeObject( leagueInfo ) );
		}
	}

	static void GetLevelInfo( string paramName, Dictionary<string, object> parameters ) {
		if ( HasLegacyLevel || HasLegacyAwardedXP ) {
			// Either stored value is enough to send both; a missing level defaults to 1 and
			// missing XP to 0.
			parameters[paramName] = Parameters( "level", legacyLevel, "xp", legacyAwardedXP );
		}
	}

	static void GetCollectedChallenges( string paramName, Dictionary<string, object> parameters ) {
		var challenges = CollectedChallenges();
		if ( challenges != null && challenges.Count > 0 ) {
			parameters[paramName] = challenges.ToArray();
		}
	}

	static void GetUnlockedItems( string paramName, Dictionary<string, object> parameters ) {
		var itemIds = UnlockedItems();
		if ( itemIds != null && itemIds.Count > 0 ) {
			parameters[paramName] = itemIds.ToArray();
		}
	}

	static void GetPurchases( string paramName, Dictionary<string, object> parameters ) {
		var purchases = GetLegacyPurchases();
		if ( purchases != null && purchases.Count > 0 ) {
			parameters[paramName] = purchases.ToArray();
		}
	}

	static void GetCurrency( string paramName, Dictionary<string, object> parameters ) {
		parameters[paramName] = LegacyCoinBalance;
	}

	static void GetGoldenHands( string paramName, Dictionary<string, object> parameters ) {
		parameters[paramName] = LegacyGoldenHandBalance;
	}

	static LeagueInfo GetLegacyLeagueInfo() {
		// The stored value is expected as JSON text; a value of any other type yields null through
		// the as cast.
		string json = StorageManager.LocalValue("league:info") as string;
		Debug.Log( json );
		if ( json != null ) {
			return JsonConvert.DeserializeObject<LeagueInfo>( json );
		}
		return null;
	}

	static List<string> CollectedChallenges() {
		List<string> challenges = null;
		string json = StorageManager.LocalValue( "cm:collected" ) as string;
		if ( json != null ) {
			challenges = JsonConvert.DeserializeObject<List<string>>( json );
		}
		return challenges;
	}

	static List<string> UnlockedItems() {
		// The golden hand unlock is kept as a separate flag and folded in as the item id
		// locked.goldenhand, creating the list when none is stored.
		var unlockedItems = StorageManager.LocalValue<List<string>>( "um_unlockedItems" );
		if ( StorageManager.LocalFlag( "gh_unlocked" ) ) {
			if ( unlockedItems == null ) {
				unlockedItems = new List<string>();
			}
			unlockedItems.Add( "locked.goldenhand" );
		}
		return unlockedItems;
	}

	private static long LegacyCoinBalance {
		get {
			// A missing balance becomes 0; Convert.ToInt64 accepts boxed numbers of any width and
			// numeric strings.
			var balance = StorageManager.LocalValue( "coinBalance" );
			if ( balance == null ) {
				balance = 0;
			}
			return Convert.ToInt64( balance );
		}
	}

	private static int LegacyGoldenHandBalance {
		get {
			var balance = StorageManager.LocalValue( "goldenHandBalance" );
			if ( balance == null ) {
				balance = 0;
			}
			return Convert.ToInt32( balance );
		}
	}

	private static bool HasLegacyLevel {
		get {
			return StorageManager.HasLocalValues( "lmLevel" );
		}
	}

	private static bool HasLegacyAwardedXP {
		get {
			return StorageManager.HasLocalValues( "lmAwardedXP" );
		}
	}

	private static int legacyLevel {
		get {
			var value = StorageManager.LocalValue( "lmLevel" );
			if ( value == null ) {
				value = 1;
			}
			return Convert.ToInt32( value );
		}
	}

	private static long legacyAwardedXP {
		get {
			var value = StorageManager.LocalValue( "lmAwardedXP" );
			if ( value == null ) {
				value = 0;
			}
			return Convert.ToInt32( value );
		}
	}

	private static List<string> legacyPurchasedItems {
		get {
			// The as cast treats a stored value of any other type like a missing one.
			var value = StorageManager.LocalValue( "purchases" ) as List<string>;
			if ( value == null ) {
				return new List<string>();
			}
			return value;
		}
	}

	/// <summary>
	/// Adds the value of every buffered Game event with this key to the stored total, e.g. stored 4
	/// plus pending 1 and 2 gives 7. Exceptions are logged and the total reached so far is
	/// returned.
	/// </summary>
	private static int GetStatistic( string key ) {
		int statistic = 0;
		try {
			var statisticsObject = StorageManager.StatisticsObject;
			var pendingEvents = StorageManager.PendingAppEvents;
			if ( statisticsObject.ContainsKey( key ) ) {
				statistic = Convert.ToInt32( statisticsObject[key] );
			}
			foreach ( var entry in pendingEvents ) {
				if ( entry.type == "Game" ) {
					var gameEvent = entry as GameEvent;
					if ( gameEvent.key == key ) {
						statistic += gameEvent.value;
					}
				}
			}
		} catch ( Exception e ) {
			Debug.LogException( e );
		}
		return statistic;
	}

	private static int GetBestHandScore( GameMode gameMode, LeagueType leagueType ) {
		int difficulty = LeagueManager.LeagueTypeToDifficulty( leagueType );
		string key = LegacyStatisticKey( gameMode, difficulty, StatisticType.BestHand );
		return GetHighScore( key );
	}

	private static string LegacyStatisticKey( GameMode gameMode, int difficulty, StatisticType statisticType ) {
		// Produces keys such as Classic-3-BestHand from the enum name, the difficulty number and
		// the type name.
		return string.Format( "{0}-{1}-{2}", gameMode.ToString(), difficulty, statisticType );
	}

	/// <summary>
	/// Unlike GetStatistic, keeps the maximum of the stored score and the pending event values
	/// instead of summing them.
	/// </summary>
	private static int GetHighScore( string key ) {
		int highScore = 0;
		try {
			var statisticsObject = StorageManager.StatisticsObject;
			var pendingEvents = StorageManager.PendingAppEvents;
			if ( statisticsObject.ContainsKey( key ) ) {
				highScore = Convert.ToInt32( statisticsObject[key] );
			}
			foreach ( var entry in pendingEvents ) {
				if ( entry.type == "Game" ) {
					var gameEvent = entry as GameEvent;
					if ( gameEvent.key == key && gameEvent.value > highScore ) {
						highScore = gameEvent.value;
					}
				}
			}
		} catch( Exception e ) {
			Debug.LogException( e );
		}
		return highScore;
	}

	private static int GetStatistic( GameMode gameMode, LeagueType leagueType, StatisticType type ) {
		int difficulty = LeagueManager.LeagueTypeToDifficulty( leagueType );
		return GetStatistic( gameMode, difficulty, type );
	}

	private static int GetStatistic( GameMode gameMode, int difficulty, StatisticType type ) {
		string key = GameEvent.CreateKey( gameMode, difficulty, type );
		return GetStatistic( key );
	}

	private static StatisticType GetStatisticType( bool iWon, bool isSkunk, bool isDoubleSkunk ) {
		if ( iWon ) {
			if ( isSkunk ) {
				return StatisticType.VictorySkunk;
			} else if ( isDoubleSkunk ) {
				return StatisticType.VictoryDoubleSkunk;
			} else {
				return StatisticType.Victory;
			}
		} else if ( isSkunk ) {
			return StatisticType.LossSkunk;
		} else if ( isDoubleSkunk ) {
			return StatisticType.LossDoubleSkunk;
		} else {
			return StatisticType.Loss;
		}
	}
}
