using UnityEngine;
using System;
using Facebook.Unity;
using Newtonsoft.Json;

/// <summary>
/// Only fields marked JsonProperty are read or written.
/// </summary>
[JsonObject (MemberSerialization.OptIn)]
public class FacebookError
{
  [JsonProperty]
  public string message;

  [JsonProperty]
  public string type;

  [JsonProperty]
  public int code;

  [JsonProperty]
  public int error_subcode;

  [JsonProperty]
  public string error_subtitle;

  [JsonProperty]
  public string error_user_msg;

  [JsonProperty]
  public string fbtrace_id;

  /// <summary>
  /// Built only when the login result has an error; the message comes from its "error" entry.
  /// </summary>
  public static FacebookError FromResult (ILoginResult result)
  {
    FacebookError error = null;
    if (result.Error != null)
    {
      error = new FacebookError ();
      error.message = (string)result.ResultDictionary ["error"];
    }
    return error;
  }

  /// <summary>
  /// Holds only the numeric error code.
  /// </summary>
  public static FacebookError FromResult (IPayResult result)
  {
    FacebookError error = null;
    if (result.Error != null)
    {
      error = new FacebookError ();
      error.code = Convert.ToInt32 (result.ErrorCode);
    }
    return error;
  }

  /// <summary>
  /// A structured "error" entry wins; it is re-serialized to JSON and read back into this type.
  /// Otherwise the plain error text is used.
  /// </summary>
  public static FacebookError FromResult (IGraphResult result)
  {
    FacebookError error = null;
    if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey ("error"))
    {
      var json = JsonConvert.SerializeObject (result.ResultDictionary ["error"]);
      error = JsonConvert.DeserializeObject<FacebookError> (json);
    }
    else if (result.Error != null)
    {
      error = new FacebookError ();
      error.message = result.Error;
    }
    return error;
  }
}
