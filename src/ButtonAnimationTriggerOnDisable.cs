/*
 * Fires triggerName on the Animator whenever this component is disabled, if both are set.
 */
using UnityEngine;

public class ButtonAnimationTriggerOnDisable : MonoBehaviour {
	
	public Animator 	animator;
	public string		triggerName;
	public float		delay;
	
	void OnDisable()
	{
			if (animator != null && triggerName != null)
		{
				animator.SetTrigger(triggerName);	
		}
	}
}
