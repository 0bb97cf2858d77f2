/*
 * Base class that gives subclasses logging helpers. Info logs only when debugMode is ticked in the
 * Inspector, while Warning and Error always log.
 */
using UnityEngine;

public class DebuggableMonoBehavior : MonoBehaviour {
	[SerializeField]
	private bool debugMode;
	
	protected void Info(string message, params object[] objects) {
		if(debugMode) {
			// string.Format runs only when arguments are passed, so a message with literal braces
			// prints unchanged.
			if(objects == null || objects.Length == 0) {
				Debug.Log(message);
			} else {
				Debug.Log(string.Format(message, objects));
			}
		}
	}
	
	protected void Warning(string message, params object[] objects) {
		if(objects == null || objects.Length == 0) {
			Debug.LogWarning(message);
		} else {
			Debug.LogWarning(string.Format(message, objects));
		}
	}
	
	protected void Error(string message, params object[] objects) {
		if(objects == null || objects.Length == 0) {
			Debug.LogError(message);
		} else {
			Debug.LogError(string.Format(message, objects));
		}
	}

}
