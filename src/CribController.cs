/*
 * A crib fan that is presented, collapsed and moved by Animator triggers and coroutines, calling
 * back when each step ends. The player index stored by PresentForPlayer chooses between the player
 * and opponent triggers used by the later Collapse call. Animation events call CollapseComplete
 * and DisappearComplete, which run the stored completion handlers and then drop them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CribController : CardFanController {
	
	public RectTransform cardParent;
	
	private Vector3 initialPosition;
	
	[Header("Animation Timing")]
    public float moveToPlayerDuration = 0.5f;
    public float moveToHandDuration = 0.5f;

	// player 0 = player, otherwise opponent
	int player;
	string[] presentTriggers = new string[] {
		"Trig-CribEnterPlayer",
		"Trig-CribEnterOpponent"
	};
	string[] collapseTriggers = new string[] {
		"Trig-CribExitPlayer",
		"Trig-CribExitOpponent"
	};
	
	private Action collapseCompletionHandler;
	private Action disappearCompletionHandler;
	
	private void Awake() {
		initialPosition = transform.localPosition;
	}
	
	/// <summary>
	/// playerId selects from two-entry trigger arrays, so only 0 and 1 are valid.
	/// </summary>
	public void PresentForPlayer(int playerId) {
		transform.localPosition = initialPosition;
		player = playerId;
		GetComponent<Animator>().SetTrigger(presentTriggers[player]);
	}
	
	public void Collapse(Action completionHandler) {
		// crib cards become children of the card parent so that they aren't affected as the crib changes size
		foreach (var cc in cards) {
			Vector3 worldPosition = cc.transform.position;
			cc.transform.SetParent(cardParent, false);
			cc.transform.position = worldPosition;
			cc.transform.localScale *= 2;
		}
		
		collapseCompletionHandler = completionHandler;
		GetComponent<Animator>().SetTrigger(collapseTriggers[player]);
	}
	
	public void Disappear(Action completionHandler) {
		disappearCompletionHandler = completionHandler;
		GetComponent<Animator>().SetTrigger("Trig-TokenExit");
	}
	
	public void AnimateMoveToPlayer(Transform position, Action completionHandler) {
		SoundManager.PlaySound("cribMoveToPlayerSide");
		StartCoroutine(MoveToPosition(position, moveToPlayerDuration, completionHandler));
	}
	
	public void AnimateMoveToHand(Transform position, Action completionHandler) {
		SoundManager.PlaySound("cribMoveToPlayerHand");
		StartCoroutine(MoveToPosition(position, moveToHandDuration, completionHandler));
	}
	
	/// <summary>
	/// iTween tweens the local position while the coroutine waits the same duration before calling
	/// back.
	/// </summary>
	IEnumerator MoveToPosition(Transform position, float duration, Action completionHandler) {
		iTween.MoveTo(gameObject, iTween.Hash("position", position.localPosition, "time", duration, "isLocal", true));
		yield return new WaitForSeconds(duration);
		if (completionHandler != null) {
			completionHandler();
		}
	}
	
	// used by animations
	
	public void CollapseComplete() {
		// Clear destroys the crib cards before the handler runs; the handler is then nulled so it
		// fires only once.
		Clear();
		if (collapseCompletionHandler != null) {
			collapseCompletionHandler();
			collapseCompletionHandler = null;
		}
	}
	
	public void DisappearComplete() {
		if (disappearCompletionHandler != null) {
			disappearCompletionHandler();
			disappearCompletionHandler = null;
		}
	}
	
	/// <summary>
	/// Jumps straight to the target's world position and forces the collapsed state without
	/// tweening.
	/// </summary>
	public void MoveToPlayer(Transform position) {
		transform.position = position.position;
		GetComponent<Animator>().SetTrigger("Trig-ForceCollapsed");
	}
	
}
