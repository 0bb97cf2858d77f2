/*
 * Shows one of two indicator objects depending on whether this is the current player, with Start
 * applying the initial state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CurrentPlayerIndicator : MonoBehaviour {
	
	public RectTransform indicator;
	public RectTransform hilighedIndicator;
	
	private bool isCurrentPlayer;
	
	private void Start() {
		CurrentPlayerChanged();
	}
	
	public bool IsCurrentPlayer {
		get {
			return isCurrentPlayer;
		}
		set {
			// Only a real change toggles the indicator objects.
			if (value != isCurrentPlayer) {
				isCurrentPlayer = value;
				CurrentPlayerChanged();
			}
		}
	}
	
	private void CurrentPlayerChanged() {
		indicator.gameObject.SetActive(!isCurrentPlayer);
		hilighedIndicator.gameObject.SetActive(isCurrentPlayer);
	}
	
}
