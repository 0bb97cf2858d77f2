/*
 * Destroys its own GameObject as soon as it wakes.
 */
using UnityEngine;

public class BackgroundCamera : MonoBehaviour
{
	void Awake()
	{
		GameObject.DestroyObject(gameObject);
	}
}
