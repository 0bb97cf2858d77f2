/*
 * On Android, disables the StandaloneInputModule on this object at start; on other platforms it
 * does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ForceTouchInputModule : MonoBehaviour {

	void Start () {
		if (Application.platform == RuntimePlatform.Android) {
			Debug.Log ("Disabling standalone input module");
			GetComponent<StandaloneInputModule> ().enabled = false;

		}
	}

}
