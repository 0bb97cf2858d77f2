/*
 * Uses iTween to move the object up by height over the first fifth of duration, then back to its
 * start with a bounce ease over the rest.
 */
using UnityEngine;

public class BounceAnimation : MonoBehaviour 
{
    public float duration;
    public float height;
    float progress;

    void OnEnable() {
        var start = transform.localPosition;
        var up = start;
        up.y += height;
        // A duration of 1 gives a 0.2 s rise and a 0.8 s fall.
        var riseTime = duration * .2f;
        var fallTime = duration - riseTime;

        iTween.MoveTo(gameObject, iTween.Hash("isLocal", true, "position", up, "time", riseTime, "easetype", "easeOutQuad"));
        // Delayed by riseTime, so the fall begins as the rise ends.
        iTween.MoveTo(gameObject, iTween.Hash("isLocal", true, "position", start, "delay", riseTime, "time", fallTime, "easetype", "easeOutBounce"));
    }
}
