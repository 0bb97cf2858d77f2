using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of the free store. Setting its state updates its look: only an available button can
/// be pressed, and its animator gets one bool per state, true for the current one.
/// </summary>
[RequireComponent(typeof(Button))]
public class FreeButton : MonoBehaviour
{
	public enum State
	{
		Available,
		Unavailable,
		Activated,
		Disabled
	}

	State currentState = State.Available;

	public State state
	{
		get { return currentState; }
		set
		{
			currentState = value;
			UpdateLook();
		}
	}

	void UpdateLook()
	{
		GetComponent<Button>().interactable = currentState == State.Available;

		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetBool("Available", currentState == State.Available);
			animator.SetBool("Unavailable", currentState == State.Unavailable);
			animator.SetBool("Activated", currentState == State.Activated);
			animator.SetBool("Disabled", currentState == State.Disabled);
		}
	}
}
