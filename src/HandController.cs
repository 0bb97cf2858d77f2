using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A player's hand: a card fan that can also show newly added cards, such as a revealed crib,
/// zoomed up before they settle into their places.
/// </summary>
public class HandController : CardFanController
{
	public float zoomScale = 1.5f;
	public float zoomDuration = 0.5f;

	/// <summary>
	/// Grows the hand's cards, lets them settle back into their places, then calls completion.
	/// </summary>
	public void AddCardsWithZoomAnimation(Action completion)
	{
		StartCoroutine(ZoomCards(completion));
	}

	private IEnumerator ZoomCards(Action completion)
	{
		foreach (CardController cc in cards)
		{
			cc.AnimateToScale(Vector3.one * cardScale * zoomScale, zoomDuration);
		}
		yield return new WaitForSeconds(zoomDuration);

		RearrangeCards(zoomDuration);
		yield return new WaitForSeconds(zoomDuration);

		if (completion != null)
		{
			completion();
		}
	}
}
