/*
 * Row for one perk that shows its id and a single button toggling between Activate and Expire
 * through PerkManager. The perk must be assigned before Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugPerkControl : MonoBehaviour {
	public Text perkIdLabel;
	public Button perkButton;
	public Text perkButtonLabel;

	[HideInInspector]
	public Perk perk;

	void Start () {
		perkIdLabel.text = perk.id;
		UpdatePerkButton();
	}

	private void UpdatePerkButton() {
		// Both listeners are removed first so exactly one handler stays attached; otherwise a
		// click could activate and expire in turn.
		perkButton.onClick.RemoveListener(OnActivate);
		perkButton.onClick.RemoveListener(OnExpire);
		if (perk.IsActive) {
			perkButton.onClick.AddListener(OnExpire);
			perkButtonLabel.text = "Expire";
		} else {
			perkButton.onClick.AddListener(OnActivate);
			perkButtonLabel.text = "Activate";
		}
	}

	private void OnActivate() {
		PerkManager.ActivatePerk(perk);
		UpdatePerkButton();
	}

	private void OnExpire() {
		PerkManager.ForceExpire(perk);
		UpdatePerkButton();
	}
}
