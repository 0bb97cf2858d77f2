/*
 * Fires triggerName on the Animator when the Button on the same object is clicked, either at once
 * when delay is zero or after delay seconds through a coroutine.
 */
using UnityEngine;
using System.Collections;

public class ButtonAnimationTrigger : MonoBehaviour
{
	public Animator 	animator;
	public string		triggerName;
	public float		delay;
	
	void Start()
	{
		UnityEngine.UI.Button button = GetComponent<UnityEngine.UI.Button>();
		button.onClick.AddListener(HandleClick);	
	}
	
	void HandleClick()
	{
		if (animator != null && triggerName != null)
		{
			if (delay == 0)
				animator.SetTrigger(triggerName);	
			else
				StartCoroutine(StartClick());
		}
	}

	IEnumerator StartClick()
	{
		// A negative delay skips the wait and fires in the same frame.
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		animator.SetTrigger(triggerName);
	}
}
