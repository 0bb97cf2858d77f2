using UnityEngine;
using UnityEngine.UI;
using Cribbage;

/// <summary>
/// A difficulty choice in the configuration dialog; it can be chosen once its league is unlocked.
/// The first time it shows unlocked its lock plays a remove animation, and when that ends the
/// difficulty is marked as shown so the lock stays off from then on.
/// </summary>
[RequireComponent(typeof(Button))]
public class DifficultyButton : MonoBehaviour
{
	public int difficulty;

	ConfigurationDialog dialog;

	string ShownId
	{
		get { return "difficulty." + GameConfiguration.DifficultyToString(difficulty); }
	}

	void Start()
	{
		dialog = GetComponentInParent<ConfigurationDialog>();

		bool unlocked = LeagueManager.IsLeagueUnlocked(LeagueManager.DifficultyToLeagueType(difficulty));
		Button button = GetComponent<Button>();
		button.interactable = unlocked;
		button.onClick.AddListener(HandleClick);

		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			bool showLock = !unlocked || !UnlockManager.HasShownItem(ShownId);
			animator.SetBool("Locked", showLock);
			if (unlocked && showLock)
			{
				animator.SetTrigger("Trig-Remove");
			}
		}
	}

	void HandleClick()
	{
		if (dialog != null)
		{
			dialog.SetDifficulty(difficulty);
		}
	}

	public void RemoveAnimationCompleted()
	{
		UnlockManager.ItemShown(ShownId);
	}
}
