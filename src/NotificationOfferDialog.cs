/*
 * Show displays nothing and only calls the handler at once, when one is given.
 */
using UnityEngine;
using System;

public class NotificationOfferDialog : PresentableCanvas {

	public static void Show(string completedChallengeId, Action handler = null) {
		if (handler != null) {
			handler();
		}
	}
}
