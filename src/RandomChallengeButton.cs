/*
 * Debug button for one challenge template. Start labels it "id ==> title", tints its Image by the
 * template's game mode, and wires the click to load the template into the generated-challenge
 * panel. Modes outside the three listed keep the image's existing color.
 */
using UnityEngine;
using UnityEngine.UI;
using Cribbage;

[RequireComponent(typeof(Button))]
public class RandomChallengeButton : MonoBehaviour {
	public Challenge challengeTemplate;
	public DebugConsoleGeneratedChallengePanel generatedPanel;
	/// <summary>
	/// All three tints default to white until set in the Inspector.
	/// </summary>
	public Color classicColor = Color.white;
	public Color mugginsColor = Color.white;
	public Color shotgunColor = Color.white;
	
	void Start () {
		// The Image comes from this same object; RequireComponent guarantees only the Button.
		var image = GetComponent<Image>();
		var button = GetComponent<Button>();
		button.onClick.AddListener(HandleClick);
		var label = GetComponentInChildren<Text>();
		label.text = string.Format("{0} ==> {1}", challengeTemplate.id, challengeTemplate.title);
		switch (challengeTemplate.gameMode) {
		case GameMode.Classic:
			image.color = classicColor;
			break;
		case GameMode.Shotgun:
			image.color = shotgunColor;
			break;
		case GameMode.Muggins:
			image.color = mugginsColor;
			break;
		}
	}

	void HandleClick() {
		generatedPanel.SetChallenge(challengeTemplate);
	}
}
