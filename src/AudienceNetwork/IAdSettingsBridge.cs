/*
 * Internal contract for registering a test device id and setting a URL prefix.
 */
namespace AudienceNetwork {
	internal interface IAdSettingsBridge {

		void addTestDevice (string deviceID);

		void setUrlPrefix (string urlPrefix);

	}
}
