/*
 * Newtonsoft JSON models for Facebook payment products and purchase responses, plus a result type
 * for sign-in. Classes marked OptIn serialize only members with [JsonProperty], so catalogItem
 * never enters the JSON. FromResult turns a pay result's raw JSON into a response, reading status
 * by enum name through StringEnumConverter, and returns null when the result reports an error.
 * FacebookSigninResult is built through its static factory methods and reads its error to answer
 * the Is* queries.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

// Represents a Purchase
[JsonObject(MemberSerialization.OptIn)]
public class FacebookPurchase : FacebookObject
{
    [JsonProperty]
    public string title;

    [JsonProperty]
    public string titlePlural;

    [JsonProperty]
    public string description;

    [JsonProperty]
    public string type;

    [JsonProperty]
    public string url;

    [JsonProperty]
    public List<FacebookImage> images;

    [JsonProperty]
    public FacebookPurchaseData data;

    /// <summary>
    /// Not marked [JsonProperty], so OptIn serialization skips it; it holds the matching PlayFab
    /// catalog entry set in code.
    /// </summary>
    public PlayFab.ClientModels.CatalogItem catalogItem;
}

// Represents custom data passed to Purchase
[JsonObject]
public class FacebookPurchaseData
{
    /// <summary>
    /// The JSON uses snake_case keys, mapped here onto the field names.
    /// </summary>
    [JsonProperty(PropertyName = "plural_title")]
    public string pluralTitle;

    [JsonProperty(PropertyName = "is_product_shareable")]
    public bool isSharable;

    [JsonProperty(PropertyName = "price")]
    public List<FacebookPrice> prices;
}

// Represents a Price
[JsonObject]
public class FacebookPrice
{
    [JsonProperty]
    public float amount;

    [JsonProperty]
    public string currency;
}

// Represents Facebook purchase response
[JsonObject(MemberSerialization.OptIn)]
public class FacebookPurchaseResponse
{
    /// <summary>
    /// Values are matched by name against the status string in the pay result's JSON.
    /// </summary>
    public enum PurchaseStatus
    {
        initiated,
        completed
    }

    [JsonProperty]
    public string payment_id;

    [JsonProperty]
    public float amount;

    [JsonProperty]
    public string currency;

    [JsonProperty]
    public PurchaseStatus status;

    [JsonProperty]
    public string signed_request;

    public static FacebookPurchaseResponse FromResult(Facebook.Unity.IPayResult result)
    {
        FacebookPurchaseResponse response = null;
        if (result.Error == null)
        {
            response = JsonConvert.DeserializeObject<FacebookPurchaseResponse>(result.RawResult, new StringEnumConverter());
        }

        return response;
    }
}

// Result of a sign in
public class FacebookSigninResult
{
    public FacebookError error;
    public bool IsCancelled = false;

    /// <summary>
    /// True only when an error exists and its code equals 190.
    /// </summary>
    public bool IsInvalidToken { get { return null != error && error.code == 190; } }
    public bool IsError { get { return error != null; } }
    public string ErrorMessage { get { return error == null ? null : error.message; } }

    /// <summary>
    /// A cancellation with no error is not a success, and any error rules out success.
    /// </summary>
    public bool IsSuccess { get { return error == null && !IsCancelled; } }

    public static FacebookSigninResult ResultWithSuccess()
    {
        return new FacebookSigninResult();
    }

    public static FacebookSigninResult ResultWithError(FacebookError error)
    {
        return new FacebookSigninResult() { error = error };
    }

    public static FacebookSigninResult ResultWithCancelled()
    {
        return new FacebookSigninResult { IsCancelled = true };
    }

    /// <summary>
    /// Wraps a plain message in a new FacebookError that has only its message set.
    /// </summary>
    public static FacebookSigninResult ResultWithError(string error)
    {
        var result = new FacebookSigninResult();
        result.error = new FacebookError();
        result.error.message = error;
        return result;
    }
}
