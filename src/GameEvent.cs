/*
 * Game-statistic event, stored in the base class's properties dictionary as a game mode,
 * difficulty, statistic type and value. ToDictionary folds the first three into one
 * "mode-difficulty-type" key string, and the dictionary constructor parses that string back, so
 * the two form a round trip.
 */
using System;
using System.Collections.Generic;
using Cribbage;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class GameEvent: AppEvent {
	public const string TYPE = "Game";
	
	[JsonConstructor]
	protected GameEvent() {}
	
	public GameEvent(Dictionary<string, object> dict) {
		type = TYPE;
		string key = dict["key"] as string;
		
		// The delegate runs synchronously and sets this event's fields from the parsed key.
		ParseKey(key, delegate(GameMode gameMode, int difficulty, StatisticType statisticType) {
			this.gameMode = gameMode;
			this.difficulty = difficulty;
			this.statisticType = statisticType;
		});
		
		// Convert.ToInt32 accepts whatever numeric type deserialization produced, such as long.
		value = Convert.ToInt32(dict["value"]);
	}
	
	public GameEvent(GameMode gameMode, int difficulty, StatisticType statType) {
		type = TYPE;
		
		statisticType = statType;
		this.gameMode = gameMode;
		this.difficulty = difficulty;
		// Value defaults to 1, so each event counts one occurrence unless the four-argument
		// constructor overrides it.
		value = 1;
	}
	
	
	public GameEvent(GameMode gameMode, int difficulty, StatisticType statType, int value) : this(gameMode, difficulty, statType) {
		this.value = value;
	}
	
	// ~~ Properties
	public GameMode gameMode {
		get {
			return (GameMode)Convert.ToInt32(properties["gameMode"]);
		}
		set {
			properties["gameMode"] = value;
		}
	}
	
	public StatisticType statisticType {
		get {
			return (StatisticType)Convert.ToInt32(properties["statisticType"]);
		}
		set {
			properties["statisticType"] = value;
		}
	}
		
	public int difficulty {
		get {
			return Convert.ToInt32(properties["difficulty"]);
		}
		set {
			properties["difficulty"] = value;
		}
	}
	
	public int value {
		get {
			return Convert.ToInt32(properties["value"]);
		}
		set {
			properties["value"] = value;
		}
	}
		
	// ~~ Base Events
	public override Dictionary<string, object> ToDictionary() {
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["type"] = type;
		dict["key"] = key;
		dict["value"] = value;
		
		return dict;
	}
	
	// ~~ Key
	public string key {
		get {
			return CreateKey(gameMode, difficulty, statisticType);
		}
	}

	public static string CreateKey(GameMode gameMode, int difficulty, StatisticType type) {
		// For example, GameMode.None, difficulty 0 and StatisticType.None give "None-0-None".
		return string.Format("{0}-{1}-{2}", gameMode.ToString(), difficulty, type.ToString());
	}
	
	public static void ParseKey(string key, Action<GameMode, int, StatisticType> handler) {
		string[] parts = key.Split('-');
		
		// A key that does not split into exactly three parts yields None, 0, None instead. A
		// negative difficulty such as -1 adds an extra '-' and falls into this case.
		if(parts.Length == 3) {
			GameMode gameMode = Enums.Parse<GameMode>(parts[0]);
			int difficulty = Convert.ToInt32(parts[1]);
			StatisticType statisticType = Enums.Parse<StatisticType>(parts[2]);
			
			handler(gameMode, difficulty, statisticType);
		} else {
			handler(GameMode.None, 0, StatisticType.None);
		}
	}
}
