/*
 * Shows the saved game's scores and replaces the placeholder league icon with a new instance of
 * the prefab that matches the game's difficulty, copying the placeholder's parent, position, scale
 * and rotation; with no saved game the card hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

using Cribbage;
using CardLibrary;

public class ResumeGameMenuCard : MonoBehaviour {

	public Text scoreLabel;

	[Header ("Leagues")]
	public RectTransform leagueIcon;
	public RectTransform [] leagueIconPrefabs;

	void Start() {
		var board = AppManager.SavedGame;

		if (board != null) {
			int handicap = board.Configuration.Difficulty;

			LeagueType leagueType = LeagueManager.DifficultyToLeagueType (handicap);

			// Prefabs are indexed from Coal, so the array must follow the LeagueType order
			// starting at Coal.
			int leagueIndex = (int) leagueType - (int) LeagueType.Coal;

			var selectedLeague = leagueIconPrefabs[leagueIndex];
			var newIcon = Instantiate(selectedLeague);
			newIcon.SetParent(leagueIcon.parent, false);
			newIcon.localPosition = leagueIcon.localPosition;
			newIcon.localScale = leagueIcon.localScale;
			newIcon.localRotation = leagueIcon.localRotation;
			
			Destroy(leagueIcon.gameObject);
			leagueIcon = newIcon;

			this.scoreLabel.text = "Opponent: " + board.CurrentScores[1] + "\n" +
				"Player: " + board.CurrentScores[0];
		} else {
			this.gameObject.SetActive (false);
		}
	}
}
