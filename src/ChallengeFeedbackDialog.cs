/*
 * Decides after a challenge whether to show a feedback prompt, then records the player's answer.
 * Show persists its state through PlayFabManager keys and alternates: after a shown prompt, the
 * next call skips it and clears the flag. Otherwise the prompt appears with a 30% chance while
 * fewer than 3 dismissals are stored, or always when forceDisplay is set. Each answer method sets
 * the action and calls Dismiss, which runs the handler, logs the answer, and clears forceDisplay.
 */
using UnityEngine;
using System;

public class ChallengeFeedbackDialog : PresentableCanvas {
	public static bool forceDisplay = false;

	private Action completionHandler;
	private string challengeId;
	private ChallengeFeedbackDialogAction action = ChallengeFeedbackDialogAction.None;

	public static void Show(string challengeId, Action handler = null) {
		var shouldDisplay = false;
		// The roll is drawn on every call, even when a branch above decides without it.
		var roll = UnityEngine.Random.Range(0f, 1f);

		// forceDisplay wins even over the alternation, and then DidDisplayLastTime is left as it
		// was.
		if (forceDisplay) {
			shouldDisplay = true;
		} else if (DidDisplayLastTime) {
			DidDisplayLastTime = false;
		} else if (DismissCount < 3 && challengeId != null && roll <= 0.3f) {
			shouldDisplay = true;
		}

		// When the prompt is shown, the handler is deferred to Dismiss; otherwise it runs at once.
		if (shouldDisplay) {
			var dialogResource = Resources.Load<GameObject>("Prefabs/ChallengeFeedbackDialog");
			var dialogObject = Instantiate(dialogResource);
			var dialog = dialogObject.GetComponent<ChallengeFeedbackDialog>();
			dialog.challengeId = challengeId;
			dialog.completionHandler = handler;
			DidDisplayLastTime = true;
		} else if (handler != null) {
			handler();
		}
	}

	private static bool DidDisplayLastTime {
		get { return PlayFabManager.GetBoolValue("cfd:didDisplayLast"); }
		set { PlayFabManager.SetBoolValue("cfd:didDisplayLast", value); }
	}

	private static int DismissCount {
		get { return PlayFabManager.GetIntValue("cfd:dismissCount"); }
		set { PlayFabManager.SetIntValue("cfd:dismissCount", value); }
	}


	public void UserIsHappy() {
		action = ChallengeFeedbackDialogAction.Happy;
		Dismiss();
	}

	public void UserIsNeutral() {
		action = ChallengeFeedbackDialogAction.Indifferent;
		Dismiss();
	}

	public void UserIsSad() {
		action = ChallengeFeedbackDialogAction.Sad;
		Dismiss();
	}

	public void UserDismissed() {
		// Only an explicit dismissal counts, so after three of them only forceDisplay can show the
		// prompt again.
		DismissCount++;
		action = ChallengeFeedbackDialogAction.Dismiss;
		Dismiss();
	}

	public override void Dismiss() {
		// The handler runs before the answer is logged, and forceDisplay is only cleared when a
		// shown prompt closes.
		base.Dismiss();
		if (completionHandler != null) {
			completionHandler();
		}

		AnalyticsManager.Log_Challenge_Feedback(challengeId, action);
		forceDisplay = false;
	}
}
