using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's current challenge from ChallengeManager: its title and progress, a start
/// button while it is available, the time left while it recharges, and the collect panel once it
/// is completed. ShouldShow is true when a challenge waits for the player to start or collect it.
/// </summary>
public class ChallengesDialog : PresentableCanvas
{
	public enum Source
	{
		MainMenu
	}

	public Text titleLabel;
	public Text progressLabel;
	public Button startButton;
	public CountdownTimer rechargeTimer;
	public CompletedChallenge completedChallenge;

	static ChallengesDialog current;

	Source source;
	Action completionHandler;

	public static bool ShouldShow
	{
		get
		{
			if (!AppController.ChallengesEnabled)
			{
				return false;
			}

			foreach (ActiveChallenge challenge in ChallengeManager.ActiveChallenges)
			{
				if (challenge.state == ChallengeState.Available || challenge.state == ChallengeState.Completed)
				{
					return true;
				}
			}
			return false;
		}
	}

	public static void Show(Source source, Action handler)
	{
		Present(LoadPrefab<ChallengesDialog>(), source, handler);
	}

	/// <summary>
	/// The first-time version of the dialog is its own prefab, which carries the tutorial tips.
	/// </summary>
	public static void ShowFTUE(Source source, Action handler)
	{
		Present(LoadPrefab<ChallengesDialog>("Prefabs/FTUE-ChallengesDialog"), source, handler);
	}

	/// <summary>
	/// Closes the dialog if one is open (its own handler runs), then runs the handler.
	/// </summary>
	public static void ForceDismiss(Action handler)
	{
		if (current != null)
		{
			current.Dismiss();
		}

		if (handler != null)
		{
			handler();
		}
	}

	/// <summary>
	/// Without the prefab there is nothing to show, and the handler runs at once.
	/// </summary>
	static void Present(ChallengesDialog dialog, Source source, Action handler)
	{
		if (dialog == null)
		{
			if (handler != null)
			{
				handler();
			}
			return;
		}

		current = dialog;
		dialog.source = source;
		dialog.completionHandler = handler;
		AnalyticsManager.Log_Challenges_Dialog(source.ToString(), "Show");
	}

	void Start()
	{
		Refresh();

		NotificationManager.AddObserver(ChallengeManager.ChallengeUpdatedNotification, (n) => Refresh());
		NotificationManager.AddObserver(ChallengeManager.ChallengeCreatedNotification, (n) => Refresh());
		NotificationManager.AddObserver(ChallengeManager.ChallengeCollectedNotification, (n) => Refresh());
	}

	void OnDestroy()
	{
		NotificationManager.RemoveObserver(this);
		if (current == this)
		{
			current = null;
		}
	}

	static ActiveChallenge CurrentChallenge
	{
		get
		{
			ActiveChallenge[] challenges = ChallengeManager.ActiveChallenges;
			return challenges.Length > 0 ? challenges[0] : null;
		}
	}

	void Refresh()
	{
		ActiveChallenge challenge = CurrentChallenge;
		if (challenge == null || challenge.challenge == null)
		{
			return;
		}

		titleLabel.text = challenge.challenge.title;
		progressLabel.text = challenge.progressString;
		startButton.gameObject.SetActive(challenge.state == ChallengeState.Available);
		rechargeTimer.gameObject.SetActive(challenge.state == ChallengeState.Charging);

		// A panel whose challenge is being collected stays up until its animation is over.
		bool completed = challenge.state == ChallengeState.Completed;
		if (completed)
		{
			completedChallenge.activeChallenge = challenge;
			completedChallenge.gameObject.SetActive(true);
		}
		else if (!completedChallenge.IsCollecting)
		{
			completedChallenge.gameObject.SetActive(false);
		}
	}

	void Update()
	{
		ActiveChallenge challenge = CurrentChallenge;
		if (challenge != null && challenge.state == ChallengeState.Charging)
		{
			rechargeTimer.finishTime = DateTime.UtcNow + challenge.chargeTimeRemaining;
		}
	}

	public void StartChallenge()
	{
		ActiveChallenge challenge = CurrentChallenge;
		if (challenge != null)
		{
			challenge.Start();
		}
	}

	public override void Dismiss()
	{
		if (current == this)
		{
			current = null;
		}

		AnalyticsManager.Log_Challenges_Dialog(source.ToString(), "Dismiss");
		if (completionHandler != null)
		{
			completionHandler();
		}
		base.Dismiss();
	}
}
