/*
 * Each frame, resizes the sibling FlowLayout to fit its content, but only when the fitting size
 * differs from the last one applied.
 */
using UnityEngine;

[RequireComponent(typeof(FlowLayout))]
public class AutoResizeFlowLayout : MonoBehaviour 
{
	FlowLayout 	layout;
	Vector2 	lastSize = Vector2.zero;

	// Use this for initialization
	void Start () 
	{
		layout = GetComponent<FlowLayout>();
	}

	void Update()
	{
		Vector2 size = layout.SizeThatFits();

		if (size != lastSize)
		{
			layout.SizeToFit();
			lastSize = size;
		}
	}
}
