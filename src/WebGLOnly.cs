/*
 * Destroys its own game object as soon as it wakes.
 */
using UnityEngine;

public class WebGLOnly : MonoBehaviour {

	void Awake() {
		DestroyObject(this.gameObject);
	}
}
