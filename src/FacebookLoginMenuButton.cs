using UnityEngine;
using UnityEngine.UI;

public class FacebookLoginMenuButton : MonoBehaviour
{
	void Start()
	{
		// If we're already signed in or signing in, don't instantiate.
		if (FacebookManager.IsSignedIn || FacebookManager.IsSigningIn) {
			DestroyObject(gameObject);
		}
		else {
			GetComponent<Button>().onClick.AddListener(Click);
		
			// The button disappears as soon as a later update reports a signed-in user.
			NotificationManager.AddObserver("FacebookUserStateUpdated", (n) => {
				if (FacebookManager.IsSignedIn) {
					DestroyObject(gameObject);
				}
			});
		}
	}

	void OnDestroy()
	{
		// Always remove observers.
		NotificationManager.RemoveObserver(this);
	}

	#region Button events

	void Click()
	{
		FacebookLoginDialog.Show("SideBar");
	}

	#endregion
}
