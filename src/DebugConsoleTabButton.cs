/*
 * Tab button that, when clicked, asks its controller to show its linked panel; the Button cached
 * in Awake is what the controller recolors.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DebugConsoleTabButton : MonoBehaviour {
	public Transform tab;
	public DebugConsoleTabPanelController tabController;
	[HideInInspector]
	public Button button;

	private void Awake() {
		button = GetComponent<Button>();
		button.onClick.AddListener(HandleClick);
	}

	private void HandleClick() {
		tabController.SelectTabPanel(tab);
	}
}
