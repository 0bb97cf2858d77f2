/*
 * Per-league split between fixed challenges and templates for random ones.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Cribbage;

[JsonObject(MemberSerialization.OptIn)]
public class ChallengeGroup {
	[JsonProperty]
	public List<Challenge> standard;
	[JsonProperty]
	public List<Challenge> random;
}
