/*
 * Pairs a level with its coin reward, serialized under the short JSON keys l and c.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonObject]
public class LevelPayoutInfo
{
	[JsonProperty(PropertyName = "l")]
	public int level;

	[JsonProperty(PropertyName = "c")]
	public int currency;
}
