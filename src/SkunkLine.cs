/*
 * Shows one state object for a skunk line: either the off object or one player's on object.
 */
using UnityEngine;

public class SkunkLine : MonoBehaviour
{
	public enum LineState
	{
		Off,
		Player1,
		Player2,
	}

	public Transform offState;
	public Transform[] onStates;

	/// <summary>
	/// Starts in the off state.
	/// </summary>
	void Awake()
	{
		State = LineState.Off;
	}

	/// <summary>
	/// Activates t and deactivates every other state object.
	/// </summary>
	private void ActivateObject(Transform t)
	{
		offState.gameObject.SetActive(t == offState);
		foreach(Transform onState in onStates)
			{ onState.gameObject.SetActive(onState == t); }
	}

	public LineState State
	{
		set
		{
			switch(value)
			{
			case LineState.Off:
				ActivateObject(offState);
				break;

			case LineState.Player1:
				ActivateObject(onStates[0]);
				break;

			case LineState.Player2:
				ActivateObject(onStates[1]);
				break;
			}
		}
	}
}
