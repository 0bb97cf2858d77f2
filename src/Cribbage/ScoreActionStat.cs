/*
 * Holds three JSON-serialized counters, one each for play, hand and crib.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Cribbage
{
[JsonObject(MemberSerialization.OptIn)]
public class ScoreActionStat
{
    [JsonProperty]
    public int playCount;

    [JsonProperty]
    public int handCount;

    [JsonProperty]
    public int cribCount;
}
}
