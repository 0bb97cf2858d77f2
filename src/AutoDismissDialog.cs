/*
 * A dialog that, with resetOnEnable set, replays Trig-Show whenever enabled.
 */
using UnityEngine;


public class AutoDismissDialog : DialogController 
{
	public bool			resetOnEnable;

	void OnEnable()
	{
		if (resetOnEnable)
		{
			GetComponent<Animator>().SetTrigger("Trig-Show");
		}
	}
}
