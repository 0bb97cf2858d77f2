/*
 * Draws a top-left slider, kept across scene loads, that sets global game speed between 0.1 and 2.
 */
using UnityEngine;

public class SpeedAdjuster : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        DontDestroyOnLoad(gameObject);
    }
	
	void OnGUI ()
    {
        Rect r = new Rect(0, 0, 200, 50);
        Time.timeScale = GUI.HorizontalSlider(r, Time.timeScale, 0.1f, 2f);
    }
}
