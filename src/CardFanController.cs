/*
 * Lays out a list of card controllers as a horizontal row of equal-width slots inside the parent
 * rectangle, then moves, scales and rotates the cards into those slots, either at once or by
 * animation. UpdateLayout computes the slot rectangles into cardLayout. RearrangeCards,
 * RearrangeCardsForDrag, InsertInPlace and AddInPlace then read those slots by index, so the
 * layout must be sized for the right count before positions are read. During a drag the slots can
 * leave out dragged cards or include one extra gap, and GetPositionIndexForRect maps a card
 * rectangle to the slot it overlaps most. Update rearranges the cards whenever the object's local
 * position changes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

using GeometryExtensions;

public class CardFanController : MonoBehaviour {
	
	public CardAlignment alignment;
	public bool adjustInBounds;
	public float spacing = 40;
	public int maxCardCount = -1;
	public float cardScale = 1;
	public List<CardController> cards = new List<CardController>();
	
	// read-only calcuted layout for all cards
	private List<Rect> cardLayout = new List<Rect>();
	
	// check to detect "self" motion
	private Vector3 lastPosition = Vector3.zero;
	
	/// <summary>
	/// An index outside 0..Count-1, including the default -1, appends the card instead of inserting
	/// it.
	/// </summary>
	public void Add(CardController cc, int index = -1) {
		if (index >= 0 && index < cards.Count) {
			cards.Insert(index, cc);
		} else {
			cards.Add(cc);
		}
		cc.SetScale(cardScale);  // new cards are reset to default size
	}
	
	private RectTransform rectTransform {
		get {
			return (RectTransform)transform;
		}
	}
	
	/// <summary>
	/// Rebuilds the slots for count cards, or for every card by default. The result is cached by
	/// count only: if the layout already holds count slots, it returns at once, even when bounds or
	/// spacing have changed.
	/// </summary>
	private void UpdateLayout(int count = -1) {
		if (count == -1) {
			count = cards.Count;
		}
		if (count == cardLayout.Count) {
			return;
		}
		
		// calculate card-width and first-prop values from .cards and available space
		
		Rect bounds = rectTransform.RectInLocalRectangle((RectTransform)transform.parent);
		float localSpacing = spacing;
		if (adjustInBounds) {
			// Shrinks the spacing so all slots fit in the bounds: a width of 100 with 5 cards
			// gives min(40, 20) = 20.
			localSpacing = Mathf.Min(spacing, bounds.width / count);
		}
		
		// Left and any other alignment start at the left edge. With bounds 0..400, spacing 40 and
		// 5 cards, Center starts at 200 - 100 = 100, giving slots 100-140, 140-180 and so on;
		// Right starts at 400 - 200 = 200.
		float firstProp = bounds.xMin;
		if (alignment == CardAlignment.Center) {
			float center = (bounds.xMax + bounds.xMin) / 2;
			firstProp = center - (localSpacing * count / 2);
		} else if (alignment == CardAlignment.Right) {
			firstProp = (bounds.xMax - count * localSpacing);
		}
		
		// adjust layout size
		while (cardLayout.Count > count) {
			cardLayout.RemoveAt(cardLayout.Count - 1);
		}
		while (cardLayout.Count < count) {
			cardLayout.Add(new Rect());
		}
		
		// calculate from first prop
		for (int i = 0; i < cardLayout.Count; i++) {
			// Rect is a struct, so the edited copy must be written back into the list.
			Rect current = cardLayout[i];
			current.xMin = firstProp;
			current.xMax = firstProp + localSpacing;
			current.yMin = bounds.yMin;
			current.yMax = bounds.yMax;
			cardLayout[i] = current;
			
			firstProp += localSpacing;
		}
	}
	
	public void Remove(CardController cc) {
		cc.ClearAnimations();
		cards.Remove(cc);
	}
	
	/// <summary>
	/// Throws on an empty list, as RemoveFirstCard does; Remove clears the card's animations before
	/// detaching it.
	/// </summary>
	public CardController RemoveLastCard() {
		CardController result = cards[cards.Count - 1];
		Remove(result);
		return result;
	}

	public CardController RemoveFirstCard() {
		CardController result = cards[0];
		Remove(result);
		return result;
	}
	
	/// <summary>
	/// Destroys every card before emptying the list, whereas Remove only detaches a card.
	/// </summary>
	public void Clear() {
		for (int i = 0; i < cards.Count; i++) {
			CardController cc = cards[i];
			cc.Destroy();
		}
		cards.Clear();
	}
	
	public bool Contains(CardController cc) {
		return cards.Contains(cc);
	}
	
	/// <summary>
	/// Returns the first controller whose card equals the given card, or null if none does.
	/// </summary>
	public CardController ControllerForCard(CardLibrary.PlayingCard card) {
		for (int i = 0; i < cards.Count; i++) {
			CardController cc = cards[i];
			if (cc.Card.Equals(card)) {
				return cc;
			}
		}
		return null;
	}
	
	private Vector3 positionForCardAtIndex(int index) {
        return cardLayout[index].center;
	}
	
	/// <summary>
	/// Drops z, so comparisons against slot centres look at x and y only.
	/// </summary>
	private Vector2 CenterForCard(int index) {
		return cards[index].transform.localPosition;
	}
	
	// three prong approach, depending on how quickly we'd like the cards to arrange
	
	public void RearrangeCards() {
		RearrangeCards(0f, false);
	}
	
	public void RearrangeCards(bool skipDraggingCards) {
		RearrangeCards(0f, skipDraggingCards);
	}
	
	public void RearrangeCards(float duration) {
		RearrangeCards(duration, false);
	}
	
	/// <summary>
	/// When skipDraggingCards is set, dragged cards are left out of both the slot count and the
	/// placement, so the remaining cards close up. If every placed card already sits at its slot
	/// centre, nothing is touched, including scale and rotation.
	/// </summary>
	public void RearrangeCards(float duration, bool skipDraggingCards) {
		int count = cards.Count;
		if (skipDraggingCards) {
			for (int i = 0; i < cards.Count; i++) {
				if (cards[i].isDragging) {
					count--;
				}
			}
		}
		UpdateLayout(count);
		
		// test if we actually need to rearrange becaues not all cards are in the proper place
		bool needsRearrange = false;
		int layoutIndex = 0;
		for (int i = 0; i < cards.Count; i++) {
			if (skipDraggingCards && cards[i].isDragging) {
				continue;
			}
			// Unity's vector equality is approximate, so tiny position drift does not force a
			// rearrange.
			if (cardLayout[layoutIndex].center != CenterForCard(i)) {
				needsRearrange = true;
				break;
			}
			layoutIndex++;
		}
		
		if (needsRearrange) {
			int cardIndex = 0;
			for (int i = 0; i < cards.Count; i++) {
				if (skipDraggingCards && cards[i].isDragging) {
					continue;
				}
				cards[i].ClearAnimations();
				// A duration of zero or less snaps position, scale and rotation; otherwise each is
				// animated, since running animations were cleared just above.
				if (duration <= 0) {
					cards[i].transform.localPosition = positionForCardAtIndex(cardIndex);
					cards[i].SetScale(cardScale);
					cards[i].transform.localRotation = transform.localRotation;
				} else {
					cards[i].AnimateToRotation(transform.localRotation, duration);
					cards[i].AnimateToPosition(positionForCardAtIndex(cardIndex), duration);
					cards[i].AnimateToScale(Vector3.one * cardScale, duration, (cc) => {
						// this call back might take a while to happen
						// owners like e.g. the hand might have moved the card into something else and removed it from our cards
						if (cards.Contains(cc)) {
							cc.SetScale(cardScale);
						}
					});
				}
				cardIndex++;
			}
		}
	}
	
	/// <summary>
	/// Places the resting cards around a free slot at emptyIndex. With 4 cards, one of them
	/// dragging, and emptyIndex 2: 4 + 1 - 1 = 4 slots, and the three resting cards take slots 0, 1
	/// and 3. With emptyIndex -1 no gap is made, and they take slots 0 to 2.
	/// </summary>
	public void RearrangeCardsForDrag(int emptyIndex) {
		int cardCount = cards.Count + 1;
		for (int i = 0; i < cards.Count; i++) {
			if (cards[i].isDragging) {
				cardCount--;
			}
		}
		if (emptyIndex == -1) {
			cardCount--;
		}
		UpdateLayout(cardCount);
		
		// reset cards
		int layoutIndex = 0;
		for (int i = 0; i < cards.Count; i++) {
			if (cards[i].isDragging) {
				continue;
			}
			// The reserved slot is skipped once, when the counter reaches it.
			if (layoutIndex == emptyIndex) {
				layoutIndex++;
			}
			cards[i].transform.localPosition = positionForCardAtIndex(layoutIndex);
			cards[i].SetScale(cardScale);
			layoutIndex++;
		}
	}
	
	public void InsertInPlace(CardController cc, int index, float duration = 0.5f) {
		Add(cc, index);
		UpdateLayout();
		// animate
		for (int j = 0; j < cards.Count; j++) {
			cc.BringToFront();
			cards[j].AnimateToRotation(transform.localRotation, duration);
			cards[j].AnimateToPosition(positionForCardAtIndex(j), duration);
			cards[j].AnimateToScale(Vector3.one * cardScale, duration);
		}
	}
	
	public void AddInPlace(CardController cc, float duration = 0.5f) {
		Add(cc);
		UpdateLayout();
		// animate
		for (int j = 0; j < cards.Count; j++) {
			cc.BringToFront();
			cards[j].AnimateToRotation(transform.localRotation, duration);
			cards[j].AnimateToPosition(positionForCardAtIndex(j), duration);
			cards[j].AnimateToScale(Vector3.one * cardScale, duration);
		}
	}
	
	/// <summary>
	/// The layout is sized for one more card first, so the drop rectangle is matched against slots
	/// that include room for the new card; if it overlaps no slot, the card is appended.
	/// </summary>
	public void AddCard(CardController cc, Rect cardRect, float duration = 0.2f) {
		UpdateLayout(cards.Count + 1);
		int positionIndex = GetPositionIndexForRect(cardRect);
		if (positionIndex == -1) {
			cards.Add(cc);
		} else {
			cards.Insert(positionIndex, cc);
		}
		RearrangeCards(duration);
	}
	
	/// <summary>
	/// Picks the slot whose overlap with cardRect has the largest area; returns -1 only when there
	/// are no slots or every overlap has zero area.
	/// </summary>
	private int GetPositionIndexForRect(Rect cardRect) {
		int result = -1;
		float bestArea = 0;
		for (int i = 0; i < cardLayout.Count; i++) {
			Rect layoutRect = cardLayout[i];
			Rect intersection = cardRect.Intersection(layoutRect);
			float intersectionArea = intersection.Area();
			// Strictly greater keeps the earlier slot when two areas are equal.
			if (intersectionArea > bestArea) {
				bestArea = intersectionArea;
				result = i;
			}
		}
		return result;
	}
	
	/// <summary>
	/// When canDrop is true, a gap opens at the slot under the card; otherwise the fan closes up
	/// without the dragged cards. For a card not in this fan, the layout is first sized for one
	/// more card so that the gap slot can be found.
	/// </summary>
	public void OnCardDrag(CardController cc, Rect cardRect, bool canDrop) {
		// presume we have the card
		if (cards.Contains(cc)) {
			int positionIndex = GetPositionIndexForRect(cardRect);
			if (canDrop) {
				// just rearrane cards
				RearrangeCardsForDrag(positionIndex);
			} else {
				RearrangeCards(true);
			}
		} else {
			// don't have the card, not its controller
			if (canDrop) {
				UpdateLayout(cards.Count + 1);
				int positionIndex = GetPositionIndexForRect(cardRect);
				RearrangeCardsForDrag(positionIndex);
			} else {
				RearrangeCards(true);
			}
		}
	}
	
	/// <summary>
	/// Moves a card of this fan to the slot it was dropped over, then animates all cards for 0.25s.
	/// A drop over no slot keeps the card's old place, and cards from other fans are ignored.
	/// </summary>
	public void OnCardDragEnded(CardController cc, Rect cardRect) {
		if (cards.Contains(cc)) {
			int positionIndex = GetPositionIndexForRect(cardRect);
			int cardIndex = cards.IndexOf(cc);
			if (positionIndex != -1 && positionIndex != cardIndex) {
				cards.RemoveAt(cardIndex);
				cards.Insert(positionIndex, cc);
			}
			RearrangeCards(0.25f);
		}
	}
	
	/// <summary>
	/// lastPosition starts at zero, so a fan placed anywhere else also rearranges on its first
	/// frame.
	/// </summary>
	private void Update() {
		if (lastPosition != transform.localPosition) {
			RearrangeCards();
			lastPosition = transform.localPosition;
		}
	}
	
	/// <summary>
	/// Snapshots the current local positions in list order; cardScales does the same for scales.
	/// </summary>
	public Vector3[] cardPositions {
        get {
            Vector3[] result = new Vector3[cards.Count];
            for (int i = 0; i < cards.Count; i++) {
                result[i] = cards[i].transform.localPosition;
            }
            return result;
        }
    }
	
	public Vector3[] cardScales {
		get {
			Vector3[] result = new Vector3[cards.Count];
			for (int i = 0; i < cards.Count; i++) {
				result[i] = cards[i].transform.localScale;
			}
			return result;
		}
	}
	
}
