/*
 * Button that signs out of Facebook and destroys itself once no session remains.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugFacebookLogout : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GetComponent<Button>().onClick.AddListener(Logout);
	}

	private void Logout() {
		FacebookManager.Signout();
		if (!FacebookManager.IsSignedIn) {
			DestroyObject(gameObject);
		}
	}
}
