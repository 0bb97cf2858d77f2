using UnityEngine;

/// <summary>
/// Carries no behaviour; its lifecycle methods are empty.
/// </summary>
public class DebugConsoleTab : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
