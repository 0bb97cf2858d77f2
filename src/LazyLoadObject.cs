/*
 * Waits fireDelay seconds of game time after Start, then loads sceneName additively and destroys
 * its own object once that load has completed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LazyLoadObject : MonoBehaviour {
	public string sceneName = string.Empty;

	public float fireDelay = 1.0f;

	IEnumerator Start() {
		var timeToFire = Time.time + fireDelay;

		// Polls once per frame; a zero or negative fireDelay skips the wait entirely.
		while (Time.time < timeToFire) {
			yield return null;
		}

		if (sceneName != null) {
			// Yielding the load operation resumes here only after the scene has loaded, so this
			// object is destroyed only after the scene is in.
			yield return SceneManager.LoadSceneAsync (sceneName, LoadSceneMode.Additive);
			DestroyObject (gameObject);
		}
	}
}
