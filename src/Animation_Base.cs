/*
 * Feeds a subclass a progress value each frame, counting up from 0 each time the component is
 * enabled.
 */
using UnityEngine;

public abstract class Animation_Base : MonoBehaviour
{
	public float duration;
	float timeRemaining;
	
    protected virtual void Start()
    {
        OnEnable();
    }
	
	void OnEnable()
	{
		timeRemaining = duration;
		AnimationUpdate(0.0f);
	}
	
	/// <summary>
	/// With duration 2, one second after enabling gives progress 1 - 1/2 = 0.5.
	/// </summary>
	void Update()
	{
		// Update time
		timeRemaining -= Time.deltaTime;
		// Get current progress
	    var progress = 1 - timeRemaining / duration;
        // Update subclass
	    AnimationUpdate(progress);
	}
	
	protected abstract void AnimationUpdate(float progress);
}
