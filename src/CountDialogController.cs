/*
 * Shows a counting dialog with a hand or the crib, plus the top card, and collects a typed score
 * of up to two digits. Board must be assigned before Start for the cards and title to load;
 * otherwise Start only clears the count. Digits arrive through NumberClicked, and CommitCount
 * fires one of two animator triggers depending on whether the score is at most 29.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Cribbage;
using CardLibrary;

public class CountDialogController : DialogController {

	[Header("Text subs")]
	public string cribCountText;
	public string cardCountText;

	public Text countLabel;
	public CardController[] handCardViews;
	public CardController topCardView;
	public Text titleText;

	private GameBoard board;
	
	private int currentCount;
	private bool hasScore;
	
	public GameBoard Board {
		get {
			return board;
		}
		set {
			board = value;
		}
	}
	
	public int Count {
		get {
			return currentCount;
		}
	}

	protected override void Start() {
		base.Start();
		if (Board != null) {
			BoardUpdated();
		}
		ClearCount();
		StartCoroutine(EnableUserInput());
	}
	
	IEnumerator EnableUserInput() {
		yield return new WaitForSeconds(0.25f);
	}

	/// <summary>
	/// The two crib stages, counting and mugging the crib, use cribCountText; every other stage
	/// uses cardCountText.
	/// </summary>
	protected virtual string TitleText() {
		string result = null;
		if (Board.Stage == GameStage.CountCrib || Board.Stage == GameStage.MugCrib) {
			result = cribCountText;
		} else {
			result = cardCountText;
		}
		return result;
	}

	protected virtual void BoardUpdated() {
		LoadCards();
		titleText.text = TitleText();
	}
	
	protected virtual void LoadCards() {
		CardCollection handCards;
		// As a mug dialog (Muggins) it shows the count being mugged.
		if (Board.Stage == GameStage.CountCrib || Board.Stage == GameStage.MugCrib) {
			handCards = Board.CribCards;
		} else {
			// In the MugHand stage the hand shown belongs to the player of the count move being
			// mugged, not to the current player.
			handCards = Board.PlayerHands[Board.Stage == GameStage.MugHand ? Board.CountMove.Player : Board.CurrentPlayer];
		}
		SetHand(handCards);
		SetTopCard(Board.TopCard);
	}

	/// <summary>
	/// Replaces the placeholder view with a controller for the real card, copying its parent, world
	/// position and scale, then destroys the placeholder.
	/// </summary>
	protected void SetTopCard(PlayingCard card) {
		CardController cc = CardFactory.controllerForCard(card);
		cc.transform.SetParent(topCardView.transform.parent, false);
		cc.transform.position = topCardView.transform.position;
		cc.transform.localScale = topCardView.transform.localScale;
		DestroyObject(topCardView.gameObject);
		topCardView = cc;
	}
	
	/// <summary>
	/// handCardViews serves only as placement slots and needs at least as many entries as there are
	/// cards.
	/// </summary>
	protected void SetHand(CardCollection cards) {
		var cardsDup = cards.Copy();		// deal with discarded cards too
		for (int i = 0; i < cardsDup.Count; i++) {
			var card = cardsDup[i];
			card.CurrentState = CardState.FaceUp;
			var cc = CardFactory.controllerForCard(card);
			cc.transform.SetParent(handCardViews[i].transform.parent, false);
			cc.transform.position = handCardViews[i].transform.position;
			cc.transform.localScale = handCardViews[i].transform.localScale;
		}
	}
	
	public void ClearCount() {
		currentCount = 0;
		hasScore = false;
		CountUpdated();
	}
	
	public void CommitCount() {
		// Nothing happens until at least one digit has been entered.
		if (!hasScore) {
			return;
		}

		// can't count over 29
		if (currentCount > 29) {
			animator.SetTrigger("Trig-InvalidEnter");
		} else {
			animator.SetTrigger("Trig-Dismiss");
		}
	}
	
	/// <summary>
	/// Keeps the last two digits: 2 then 5 gives 25, and a further 3 gives 253 % 100 = 53. While
	/// the count is 0, the new digit replaces it.
	/// </summary>
	public void NumberClicked(int number) {
		if (currentCount > 0) {
			currentCount = currentCount * 10;
			currentCount += number;
			currentCount = currentCount % 100;
		} else {
			currentCount = number;
		}
		hasScore = true;
		CountUpdated();
	}

	void CountUpdated() {
		string countString = currentCount.ToString();
		// A cleared count shows a blank label rather than 0.
		if (hasScore) {
			countLabel.text = countString;
		} else {
			countLabel.text = string.Empty;
		}
	}
	
}
