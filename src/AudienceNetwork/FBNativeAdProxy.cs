/*
 * Declares native ad callback types, internal variants with a leading integer id, plus a
 * validation callback that receives a success flag.
 */
namespace AudienceNetwork {
	public delegate void FBNativeAdBridgeCallback ();

	public delegate void FBNativeAdBridgeErrorCallback (string error);

	internal delegate void FBNativeAdBridgeErrorExternalCallback (int uniqueId, string error);

	internal delegate void FBNativeAdBridgeExternalCallback (int uniqueId);

	public delegate void FBNativeAdHandlerValidationCallback (bool success);

}
