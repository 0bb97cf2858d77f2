using UnityEngine;

/// <summary>
/// Activates inactive child Pingers that have never woken, so each gets its Awake once, and
/// deactivates them again.
/// </summary>
public class PingManager : MonoBehaviour {

	void Awake() {

		foreach (Transform t in transform) {
			Pinger ping = t.GetComponent<Pinger>();

			if (ping != null && !ping.gameObject.activeInHierarchy && !ping.hasInitialized) {
				ping.gameObject.SetActive(true);
				ping.gameObject.SetActive(false);
			}
		}
	}
}
