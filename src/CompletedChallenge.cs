using UnityEngine;

/// <summary>
/// The collect panel of a completed challenge. Collect starts its collect animation, which calls
/// CollectChallenge (from a child's animator) and CollectAnimationCompleted (from its own). The
/// challenge is collected once; when the animation is over the panel hides and the player is asked
/// for feedback.
/// </summary>
public class CompletedChallenge : MonoBehaviour
{
	/// <summary>
	/// When none is given, the first completed active challenge is collected.
	/// </summary>
	[HideInInspector]
	public ActiveChallenge activeChallenge;

	ActiveChallenge Challenge
	{
		get
		{
			if (activeChallenge == null)
			{
				foreach (ActiveChallenge challenge in ChallengeManager.ActiveChallenges)
				{
					if (challenge.state == ChallengeState.Completed)
					{
						activeChallenge = challenge;
						break;
					}
				}
			}
			return activeChallenge;
		}
	}

	/// <summary>
	/// True from the collect until the collect animation is over.
	/// </summary>
	public bool IsCollecting
	{
		get { return activeChallenge != null && activeChallenge.state == ChallengeState.Collected; }
	}

	public void Collect()
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.SetTrigger("Trig-Collect");
		}
		else
		{
			CollectAnimationCompleted();
		}
	}

	/// <summary>
	/// Marking the challenge Collected keeps it from being collected twice, also while it stays in
	/// the active list until a pending level-up.
	/// </summary>
	public void CollectChallenge()
	{
		ActiveChallenge challenge = Challenge;
		if (challenge == null || challenge.state != ChallengeState.Completed)
		{
			return;
		}

		challenge.state = ChallengeState.Collected;
		AnalyticsManager.Log_Challenges_Completed(challenge);
		ChallengeManager.Collect(challenge);
	}

	/// <summary>
	/// Hides the panel once the challenge is collected and asks for feedback on it.
	/// </summary>
	public void CollectAnimationCompleted()
	{
		ActiveChallenge challenge = Challenge;
		CollectChallenge();
		activeChallenge = null;
		gameObject.SetActive(false);
		if (challenge != null)
		{
			ChallengeFeedbackDialog.Show(challenge.challengeId);
		}
	}
}
