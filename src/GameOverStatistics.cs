/*
 * Carries end-of-game results: level and XP before the game, the XP earned with its bonuses,
 * currency, and the names of unlocked items. Every field is opted into Json.NET serialization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class GameOverStatistics
{
    public GameOverStatistics()
    {
    }

    [JsonProperty]
    public bool didLevelUp;
    [JsonProperty]
    public long previousLevel;
    [JsonProperty]
    public long previousXP;
    [JsonProperty]
    public long xp;
    [JsonProperty]
    public long skunkBonus;
    [JsonProperty]
    public long xpBonus;
    [JsonProperty]
    public long currency;
    [JsonProperty]
    public List<string> unlockedItems;

    /// <summary>
    /// Not serialized. Adds base XP and both bonuses, for example 100 + 20 + 50 = 170.
    /// </summary>
    public long totalXp
    {
        get { return xp + xpBonus + skunkBonus; }
    }
}
