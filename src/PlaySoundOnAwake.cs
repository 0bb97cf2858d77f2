/*
 * Plays soundName on each enable, not only the first.
 */
using UnityEngine;

public class PlaySoundOnAwake : MonoBehaviour {

	public string soundName;

	void OnEnable() {
		SoundManager.PlaySound(soundName);
	}
}
