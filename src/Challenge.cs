/*
 * A challenge definition that Newtonsoft.Json reads and writes through its opted-in fields. Its
 * string parameters also carry markers for generated copies.
 */
using UnityEngine;
using System.Collections.Generic;
using Cribbage;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class Challenge
{
		[JsonProperty]
		public string id;

		[JsonProperty]
		public string title;

		[JsonProperty]
		public string type;

		[JsonProperty]
		public int chargeTime;
    
        [JsonProperty]
        public bool countDownDisabled;

        [JsonProperty]
        public bool isFreeCharge;

		[JsonProperty]
		public GameMode gameMode = GameMode.None;

		[JsonProperty]
		public Dictionary<string,string> parameters;

		public bool isTemplate;
	
		public Challenge() {}

		/// <summary>
		/// Needs non-null parameters. The dictionary is duplicated so the copy can be edited on its
		/// own. isTemplate is not serialized and starts false on the copy.
		/// </summary>
		public Challenge Copy() {
			return new Challenge() {
				id = id,
				title = title,
				type = type,
				chargeTime = chargeTime,
				countDownDisabled = countDownDisabled,
				isFreeCharge = isFreeCharge,
				gameMode = gameMode,
				parameters = new Dictionary<string,string>(this.parameters)
			};
		}

		public bool isGenerated
		{
			get { return parameters.ContainsKey("generated"); }
			// Any assigned value stores "true"; the getter only tests whether the key exists.
			set {  parameters["generated"] = "true"; }
		}

		public string originalId
		{
			get { 
				string originalId;
				// Falls back to id when no originalId has been stored.
				if (!parameters.TryGetValue("originalId", out originalId))
					originalId = id;
				return originalId;
			}
			set {  parameters["originalId"] = value; }
		}
}
