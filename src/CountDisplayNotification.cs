/*
 * Shows the result of counting one hand or crib. SetDisplayedCount must store the move before
 * Start runs, because Start builds the "N points for the hand/crib" text from it and picks one
 * animator trigger from the move's flags. When a NotificationController sits on the same object,
 * Start points that controller's finish callback at NotificationComplete, which forwards to
 * whoever set NotificationFinished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CountDisplayNotification : MonoBehaviour {
    public Text messageLabel;

    [HideInInspector]
    public Cribbage.CountMove move;
    private Animator animator;
    private NotificationController notificationController;

    [Header("Undercount")]
    public Text underCountPointsLabel;

    [Header("Overcount")]
    public Text overCountPenaltyLabel;
    public Text overCountPointsLabel;

    public Action NotificationFinished;

    public void SetDisplayedCount(Cribbage.CountMove move) {
        this.move = move;
    }

    void Start() {
        notificationController = GetComponent<NotificationController>();

        animator = GetComponent<Animator>();

        if (move != null) {
            string message = move.Points + " points for the ";

            if (!move.isCrib) {
                message += "hand";
            } else {
                message += "crib";
            } 
			
            messageLabel.text = message;

            // Autocount is checked first, so an automatic count takes the plain reveal path even
            // if a perfect, over or under flag is also set.
            if (move.Autocount) {
                ShowCount();
            } else if (move.IsPerfectCount) {
                ShowPerfectCount();
            } else if (move.IsOverCount) {
                ShowOverCount();
            } else if (move.IsUnderCount) {
                ShowUnderCount();
            } else {
                ShowCount();
            }
        }

		if (notificationController != null) {
			notificationController.NotificationFinished = NotificationComplete;
		} 
    }

    /// <summary>
    /// The reveal trigger fires only when no NotificationController is present; with one, a plain
    /// count sets no trigger here.
    /// </summary>
    void ShowCount() {
		if (notificationController == null) {
			animator.SetTrigger("Trig-PlayerScoreReveal");
		}
    }

    void ShowPerfectCount() {
        animator.SetTrigger("Trig-PerfectCount");
    }

    void ShowOverCount() {

        animator.SetTrigger("Trig-Overcount");

        overCountPointsLabel.text = "Over by " + move.OverCountedPoints + " points";
        overCountPenaltyLabel.text = move.Penalty.ToString() + " point penalty";
    }

    void ShowUnderCount() {

        animator.SetTrigger("Trig-Undercount");

        underCountPointsLabel.text = "Missed " + move.MissedPoints + " points";
    }

    public void NotificationComplete() {
        if (NotificationFinished != null) {
			NotificationFinished();
        }
    }
    
    public void CleanupNotification() {
        Destroy(gameObject);
    }
}
