using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Image size and URL as read from JSON.
/// </summary>
[JsonObject]
public class FacebookImage
{
  [JsonProperty]
  public int width;

  [JsonProperty]
  public int height;

  [JsonProperty]
  public string url;
}
