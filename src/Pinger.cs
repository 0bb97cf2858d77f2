/*
 * Records in hasInitialized that Awake has run on this object at least once.
 */
using UnityEngine;

public class Pinger : MonoBehaviour {
	
	[HideInInspector]
	public bool hasInitialized;

	void Awake() {
		hasInitialized = true;
	}
}
