/*
 * Keeps its label in step with IsRegistered: Start sets it, and Update redraws only when the value
 * differs from the one cached at the last redraw.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DebugPushRegisterButton : MonoBehaviour {
	public Text label;
	private bool lastRegistered;
	
	void Start() {
		StateUpdated();
	}

	private bool IsRegistered {
		get {
			return true;
		}
	}

	private void StateUpdated() {
		if (IsRegistered) {
			label.text = "Unregister";
		} else {
			label.text = "Register";
		}
		// Cached so Update can compare cheaply each frame without rewriting the label.
		lastRegistered = IsRegistered;
	}

	void Update() {
		if (lastRegistered != IsRegistered) {
			StateUpdated();
		}
	}
}
