/*
 * Computes experience levels from the XP thresholds in the Levels JSON resource, while the current
 * level and XP are stored through PlayFabManager. The JSON is loaded on first use and then cached.
 * AddExperience feeds points through successive level thresholds, resetting XP to zero at each
 * level-up. It then stores the result, calls the optional handler, posts ExperienceUpdated, and
 * posts LevelUpdated when a level was gained. Remove, increment and decrement write PlayFabManager
 * directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;

public class LevelManager
{
	public const string LevelUpdatedNotificaton = "LevelUpdated";
	public const string ExperienceUpdatedNotifiation = "ExperienceUpdated";
	
	private static List<LevelDefinition> m_levels = null;
	private static List<LevelDefinition> levels
	{
		get
		{
			if (m_levels == null)
			{
				UnityEngine.Object o = Resources.Load("Levels");
				TextAsset textAsset = o as TextAsset;
				if (o == null)
				{
					Debug.LogError("Could not load levels");
				}
				m_levels = JsonConvert.DeserializeObject<List<LevelDefinition>>(textAsset.text);
			}
			return m_levels;
		}
	}
	
	[JsonObject]
	private class LevelDefinition
	{
		/// <summary>
		/// Maps the JSON keys level and xp; xpThreshold is the XP needed to finish that level.
		/// </summary>
		[JsonProperty(PropertyName = "level")]
		public int level;
		[JsonProperty(PropertyName = "xp")]
		public int xpThreshold;
		
		public LevelDefinition(int level, int xpThreshold)
		{
			this.level = level;
			this.xpThreshold = xpThreshold;
		}
	}

	public static int level
	{
		get
		{
			return PlayFabManager.ExperienceLevel;
		}
	}
	
	public static int awardedXP
	{
		get
		{
			return PlayFabManager.ExperiencePoints;
		}
	}

	public static int xpThreshold
	{
		get
		{
			return ThresholdForLevel(level);
		}
	}

	public static int ThresholdForLevel(int l)
	{
		return LevelManager.GetDefinitionForLevel(l).xpThreshold;
	}
	
	private static LevelDefinition GetDefinitionForLevel(int l)
	{
		// Levels are 1-based, so level 1 reads entry 0. Levels past the end of the table all reuse
		// the last entry's threshold.
		int index = l - 1;
		if (index < LevelManager.levels.Count)
		{
			return LevelManager.levels[index];
		}
		else
		{
			return LevelManager.levels.LastItem();
		}
	}

	public static bool IsMaxLevel
	{
		get
		{
			return false;
		}
	}
	
	public static void AddExperience(long points, Action<bool, long> handler = null)
	{
		bool didIncrement = false;
		int pointsLeft = (int)points;
		int lv = level;
		int awarded = awardedXP;
		
		while (pointsLeft > 0)
		{
			LevelDefinition def = LevelManager.GetDefinitionForLevel(lv);
			// Example: a threshold of 100, 80 XP held and 50 points added gives a change of 20.
			// The level goes up, XP resets to 0 and 30 points are left. The next pass applies
			// those 30 against the following level's threshold.
			int change = Mathf.Min(pointsLeft, (def.xpThreshold - awarded));
			awarded += change;
			
			if (def.xpThreshold <= awarded)
			{
				if (LevelManager.IsMaxLevel)
				{
					awarded = def.xpThreshold;
					pointsLeft = 0; //Exit the loop;
				}
				else
				{
					awarded = 0;
					lv++;
					didIncrement = true;
					AnalyticsManager.LogLevelUp(lv);
				}
			}
			pointsLeft -= change;
		}
		PlayFabManager.UpdateExperience(lv, awarded);
		
		if (handler != null)
		{
			// The handler gets awardedXP read back from PlayFabManager after the update, not the
			// local awarded value.
			handler(didIncrement, awardedXP);
		}
		NotificationManager.PostNotification(ExperienceUpdatedNotifiation);
		
		if (didIncrement)
		{
			NotificationManager.PostNotification(LevelUpdatedNotificaton);
		}
	}
	public static void RemoveExperience(int points)
	{
		// Clamped at zero, and the level is never reduced.
		int remainingXP = Mathf.Max(0, awardedXP - points);
		PlayFabManager.UpdateExperience(level, remainingXP);
		NotificationManager.PostNotification(ExperienceUpdatedNotifiation);
	}
	
	public static void IncrementLevel()
	{
		int lv = level + 1;
		PlayFabManager.UpdateExperience(lv, 0);
		NotificationManager.PostNotification(LevelUpdatedNotificaton);
	}
	public static void DecrementLevel()
	{
		// The level never drops below 1, and XP resets to 0 in both directions.
		int lv = Mathf.Max(level - 1, 1);
		PlayFabManager.UpdateExperience(lv, 0);
		NotificationManager.PostNotification(LevelUpdatedNotificaton);
	}
	
}
