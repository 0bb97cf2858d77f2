/*
 * Wraps a sign-in outcome: a result with no PlayFabError is a success, one carrying an error is a
 * failure, and ErrorMessage is null on success.
 */
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabSigninResult {
	public PlayFabError error;

	public PlayFabSigninResult () {
	}

	public bool IsError {
		get { return error != null; }
	}

	public bool IsSuccess {
		get { return error == null; }
	}

	public string ErrorMessage {
		get { return error == null ? null : error.ErrorMessage; }
	}

	public static PlayFabSigninResult ResultWithSuccess() {
		return new PlayFabSigninResult();
	}

	public static PlayFabSigninResult ResultWithError( PlayFabError error ) {
		var result = new PlayFabSigninResult();
		result.error = error;
		return result;
	}
}
