/*
 * Switches debug console tabs by activating only the chosen panel among tabPanels' children and
 * tinting its tab button white and the others gray. Start selects the first tab's panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleTabPanelController : MonoBehaviour {
	public RectTransform tabs;
	public RectTransform tabPanels;

	void Start () {
		SelectTabPanel(FirstTabButton.tab);
	}

	/// <summary>
	/// Returns the button on the first child of tabs, or null when tabs has no children.
	/// </summary>
	private DebugConsoleTabButton FirstTabButton {
		get {
			foreach (Transform tab in tabs) {
				return tab.GetComponent<DebugConsoleTabButton>();
			}
			return null;
		}
	}

	public void SelectTabPanel(Transform tabPanel) {
		foreach (Transform panel in tabPanels) {
			panel.gameObject.SetActive(panel == tabPanel);
		}

		foreach (Transform tab in tabs) {
			var tabButton = tab.GetComponent<DebugConsoleTabButton>();
			// ColorBlock is a struct, so the copy is edited and assigned back below; editing it in
			// place would not reach the button.
			var colors = tabButton.button.colors;
			if (tabButton.tab == tabPanel) {
				colors.normalColor = Color.white;
			} else {
				colors.normalColor = Color.gray;
			}

			tabButton.button.colors = colors;
		}
	}
}
