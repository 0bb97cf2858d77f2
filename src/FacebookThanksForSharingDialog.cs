/*
 * Keeps a single scene instance that registers itself and hides in Awake. Show reactivates it and
 * adds a one-shot DialogFinished handler that calls the caller's handler and then unsubscribes.
 * When the inner auto-dismiss dialog finishes, it reports DialogDismissed and hides again. Show
 * does nothing if there is no instance or it is already visible.
 */
using UnityEngine;
using System;

public class FacebookThanksForSharingDialog : DialogController {
	private static FacebookThanksForSharingDialog sharedDialog;
	public AutoDismissDialog dialog;

	public static void Show(Action handler) {
		if (sharedDialog != null && sharedDialog.gameObject.activeInHierarchy == false) {
			sharedDialog.gameObject.SetActive(true);

			// Declared as null first so the lambda can refer to itself when removing itself.
			Action dismissalHandler = null;
			dismissalHandler = () => {
				if (handler != null) {
					handler();
				}
				sharedDialog.DialogFinished -= dismissalHandler;
			};
			sharedDialog.DialogFinished += dismissalHandler;
		}
	}

	protected override void Awake() {
		sharedDialog = this;
		dialog.DialogFinished += () => { 
			DialogDismissed();
			gameObject.SetActive(false);
		};
		gameObject.SetActive(false);
	}

	private void OnEnable() {
		// The inner dialog is reactivated on every show, since hiding the outer object leaves it
		// in whatever state it finished in.
		dialog.gameObject.SetActive(true);
	}

	private void OnDestroy() {
		sharedDialog = null;
	}
}
