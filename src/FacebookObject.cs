/*
 * Minimal JSON-bound type holding just a Facebook object id.
 */
using UnityEngine;
using Newtonsoft.Json;

[JsonObject]
public class FacebookObject
{
    [JsonProperty]
    public string id;
}
