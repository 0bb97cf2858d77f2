/*
 * Writes the PlayFab id from PlayFabManager into its Text once, on Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugPlayFabUserIdLabel : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GetComponent<Text>().text = PlayFabManager.PlayFabId;
	}
}
