/*
 * Adds a drop-highlight toggle to the card fan, forwarded to the DropLocation component on the
 * same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using GeometryExtensions;

public class CardPlayController : CardFanController {
	
	private DropLocation dropLocation;

	private void Awake() {
		dropLocation = GetComponent<DropLocation>();
	}
	
	public void ShowDropHilight(bool show) {
		dropLocation.ShowHilight(show);
	}
	
}
