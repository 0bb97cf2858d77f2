/*
 * Dialog that shows the assigned hint's Reason; hint must be set before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

using Cribbage;
using CardLibrary;

public class HintNotification : DialogController {
	public Text messageLabel;

	[HideInInspector]
	public Hint hint;

	protected override void Start() {
		base.Start();
		
		this.messageLabel.text = hint.Reason;
	}
}
