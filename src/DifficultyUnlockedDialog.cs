/*
 * Announces a newly unlocked league. Show loads the prefab and stores the league and handler
 * before Start runs. Start swaps the placeholder for a copy of that league's icon, and Dismiss
 * reports true to the handler before closing.
 */
using UnityEngine;
using System;

public class DifficultyUnlockedDialog : PresentableCanvas {
	public RectTransform difficultyIconPlaceholder;
	public RectTransform[] leagueIcons;

	private LeagueType leagueType;
	private Action<bool> completionHandler;

	public static bool Show(LeagueType leagueType, Action<bool> handler = null) {
		var dialog = LoadPrefab<DifficultyUnlockedDialog>("Prefabs/Unlock-NewDifficulty");
		dialog.leagueType = leagueType;
		dialog.completionHandler = handler;
		// Returns true on every call.
		return true;
	}

	protected void Start() {
		// Icons are ordered from LeagueType.Coal: Coal uses index 0, the next league 1.
		var index = (int)leagueType - (int)LeagueType.Coal;
		var icon = Instantiate(leagueIcons[index]);
		icon.SetParent(difficultyIconPlaceholder.parent, false);
		// The copy takes the placeholder's parent, position and scale, so it lands where the
		// layout expects.
		icon.localPosition = difficultyIconPlaceholder.localPosition;
		icon.localScale = difficultyIconPlaceholder.localScale;
		DestroyObject (difficultyIconPlaceholder.gameObject);
	}

	public override void Dismiss() {
		if (completionHandler != null) {
			// An exception from the handler is logged rather than thrown, so base.Dismiss still
			// closes the dialog.
			try {
				completionHandler(true);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
		base.Dismiss();
	}
}
