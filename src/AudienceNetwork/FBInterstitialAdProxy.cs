/*
 * Declares interstitial ad callback types; the internal variants also carry an integer id first.
 */
namespace AudienceNetwork {
	public delegate void FBInterstitialAdBridgeCallback ();

	public delegate void FBInterstitialAdBridgeErrorCallback (string error);

	internal delegate void FBInterstitialAdBridgeErrorExternalCallback (int uniqueId, string error);

	internal delegate void FBInterstitialAdBridgeExternalCallback (int uniqueId);

}
