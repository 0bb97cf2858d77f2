/*
 * Declares ad view callback types; internal variants add an integer id before the arguments.
 */
namespace AudienceNetwork {
	public delegate void FBAdViewBridgeCallback ();

	public delegate void FBAdViewBridgeErrorCallback (string error);

	internal delegate void FBAdViewBridgeErrorExternalCallback (int uniqueId, string error);

	internal delegate void FBAdViewBridgeExternalCallback (int uniqueId);

}
