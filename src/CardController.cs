/*
 * Shows one PlayingCard as a UI card that can face up or down, grows while hovered or dragged, and
 * reports taps through CardSelected. Setting Card or calling RevealCard or Flip changes the card's
 * state, then CardStateUpdated builds the face object through CardFactory when the card is face up
 * and hands it back when face down. The face is created lazily by the cardFace getter, parented
 * under container, and released again on face-down and in OnDestroy. The displayed scale is always
 * derived from defaultScale, with dragging taking priority over hovering. Move, rotate and scale
 * animations use iTween, and optional completion handlers run from coroutines that wait the same
 * duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using CardLibrary;


public class CardController : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {														

	public Image cardBack;
	public Transform xButton;
	public Image hintHilight;
	public RectTransform container;
	/// <summary>
	/// Each channel is divided by 255 to map 0–255 values into Unity's 0–1 color range; the result
	/// becomes the face highlight while Selected is true.
	/// </summary>
	public Color selectedColor = new Color(155.0f/255.0f, 193.0f/255.0f, 199f/255.0f);
	/// <summary>
	/// Multiplies defaultScale while hovering, so after SetScale(0.5) a hovered card is drawn at
	/// 0.6.
	/// </summary>
	public float hoverScale = 1.2f;
	/// <summary>
	/// Multiplies defaultScale while dragging and beats hover, so after SetScale(0.5) a dragged
	/// card is drawn at 0.65.
	/// </summary>
	public float dragScale = 1.3f;

    [Header("Sounds")]
	public string flipSoundName;
	public string selectedSoundName;
	public string moveSoundName;
	/// <summary>
	/// Invoked with this controller by both OnPointerClick and XButtonTapped, and only when a
	/// handler is attached.
	/// </summary>
	public Action<CardController> CardSelected;

	PlayingCard card;
	bool _isDragging;
	bool _isHovering;
	public bool m_selected;
	bool _hilightOnHover;
   
    /// <summary>
    /// Null while the card is face down; the cardFace getter fills it, and ReleaseCardFace hands it
    /// back to CardFactory and clears it.
    /// </summary>
    PlayingCardFace m_cardFace;
	[HideInInspector]
	Vector3 defaultScale = Vector3.one;
	/// <summary>
	/// Remembers whether the X button should be shown, so ending a drag can show it again after the
	/// drag hid it.
	/// </summary>
	bool _isButtonActive;
   
    	
	void Awake() {
	}
	void Start () {


	}
	/// <summary>
	/// The setter acts only on a real change: it clears hover, reapplies scale and hides the X
	/// button for the drag when the button is active.
	/// </summary>
	public bool isDragging {
		get {
			return _isDragging;
		}
		set {
			if (_isDragging != value) {
				_isDragging = value;
				// Clearing hover here means that a drag ends at defaultScale instead of the hover
				// scale.
				isHovering = false;
				InteractionStateUpdated();
				if (value && isButtonActive) {
					xButton.gameObject.SetActive(false);
				} else if (!value && isButtonActive) {
					xButton.gameObject.SetActive(true);
				}
			}
		}
	}
	/// <summary>
	/// Picks the scale in the order drag, then hover, then default; with defaultScale (1,1,1) and
	/// dragScale 1.3, a dragged card becomes (1.3,1.3,1.3).
	/// </summary>
	void InteractionStateUpdated() {

		if ( isDragging ) {
            transform.localScale = (defaultScale * dragScale);
		}
		else if ( isHovering ) {
            transform.localScale = (defaultScale * hoverScale);
		}
		else {

            transform.localScale = defaultScale;
        }
	}

	public bool isHovering {
		set {
			if (_isHovering != value) {
				_isHovering = value;
				InteractionStateUpdated();
			}
		}

		get {
			return _isHovering;
		}
	
    }

    /// <summary>
    /// The setter reads CurrentState, so the value must not be null. It snaps container to 0° for
    /// face up or 180° about Y for face down, without animation, before building or releasing the
    /// face.
    /// </summary>
    public CardLibrary.PlayingCard Card
    {
        get
        {
            return card;
        }
        set
        {
            card = value;
            if ( card.CurrentState == CardState.FaceUp )
				container.localRotation = Quaternion.Euler(0, 0, 0);
			else
				container.localRotation = Quaternion.Euler(0, 180, 0);
            CardStateUpdated();
        }
    }


	public bool HilightOnHover {
		get {
			return _hilightOnHover;
		}
		set {
			_hilightOnHover = value;
			// Turning hover highlighting off while hovered drops the hover scale at once.
			if ( value == false && isHovering == true) {
				isHovering = false;
				InteractionStateUpdated();
			}
		}
	}

	/// <summary>
	/// Changes the highlight only when a face exists; CardFaceCreated applies the same color to a
	/// face built later.
	/// </summary>
	public bool Selected {
		set {
			m_selected = value;
			if ( m_cardFace != null ) {
				if ( m_selected )
					m_cardFace.hilightColor = selectedColor;
				else
					m_cardFace.hilightColor = Color.white;
			}
		}
		get {
			return m_selected;
		}
	}
	
	public void HilightForHint() {
		hintHilight.gameObject.SetActive(true);
	}

	public void ClearHilightForHint() {
		hintHilight.gameObject.SetActive(false);
	}

    /// <summary>
    /// Scales the face uniformly so its width matches this card's width, e.g. a 100-wide card and a
    /// 200-wide face give scale 0.5. Moving xButton to last sibling keeps it drawn above the new
    /// face.
    /// </summary>
    protected virtual void CardFaceCreated()
    {
        
        m_cardFace.transform.SetParent(container, false);
        m_cardFace.transform.localPosition = Vector3.zero;

        float containerSize = (transform as RectTransform).rect.width;
		float cardFaceSize = (m_cardFace.transform as RectTransform).rect.width;

        m_cardFace.transform.localScale = Vector3.one * (containerSize / cardFaceSize);
		if ( m_selected )
			m_cardFace.hilightColor = selectedColor;
		else
			m_cardFace.hilightColor = Color.white;
		xButton.SetAsLastSibling();
    }

    protected virtual PlayingCardFace cardFace
    {
        get
        {
            if (m_cardFace == null)
            {
                m_cardFace = CardFactory.FaceForCard(card);
                CardFaceCreated();
            }
            return m_cardFace;
        }
    }

	public void PlayMoveSound() {
		if ( moveSoundName != null )
			SoundManager.PlaySound(moveSoundName);
	}

	public virtual void OnPointerClick(PointerEventData eventData) {
		if ( CardSelected != null )
			CardSelected(this);
	}

	public void XButtonTapped() {
		if ( CardSelected != null )
			CardSelected(this);
	}

	/// <summary>
	/// The card's state switches as soon as the coroutine starts, while the visuals change halfway
	/// through the animation.
	/// </summary>
	public void Flip() {
		StartCoroutine(AnimatedFlip());
	}

	public bool isButtonActive {
		get {
			return _isButtonActive;
		}
		set {
             _isButtonActive = value;
			 xButton.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Shows the face at once without animation, and does nothing when the card is already face up.
	/// </summary>
	public void RevealCard() {
		if ( card.CurrentState != CardState.FaceUp ) {
			card.CurrentState = CardState.FaceUp;
			container.localRotation = Quaternion.identity;
			CardStateUpdated();
		}
	}

    /// <summary>
    /// Reading cardFace in the face-up branch is what creates the face; the face-down branch shows
    /// the back and destroys the face.
    /// </summary>
    void CardStateUpdated()
    {
		if ( card.CurrentState == CardState.FaceUp ) {
			cardBack.enabled = false;
			cardFace.enabled = true;
		}
		else {
			cardBack.enabled = true;
			cardBack.gameObject.SetActive(true);
			ReleaseCardFace();
		}
        
    }
	/// <summary>
	/// Each branch turns container edge-on (90° about Y) over 0.25 s, waits 0.25 s, swaps back and
	/// face while they are invisible, then turns back to 0°. The state is set first, so
	/// CardStateUpdated sees the new state halfway through.
	/// </summary>
	IEnumerator AnimatedFlip() {



		SoundManager.PlaySound(flipSoundName);
		if ( card.CurrentState == CardState.FaceUp ) {
			card.CurrentState = CardState.FaceDown;
			iTween.RotateTo(container.gameObject, iTween.Hash("rotation", new Vector3(0,90,0), "time", 0.25f, "isLocal", true));

			yield return new WaitForSeconds(0.25f);
			cardBack.gameObject.SetActive(true);

            CardStateUpdated();
			
			iTween.RotateTo(container.gameObject, iTween.Hash("rotation", new Vector3(0,0,0), "time", 0.25f, "isLocal", true));			
		}
		else {
			card.CurrentState = CardState.FaceUp;
			iTween.RotateTo(container.gameObject, iTween.Hash("rotation", new Vector3(0,90,0), "time", 0.25f, "isLocal", true));			
			yield return new WaitForSeconds(0.25f);
            CardStateUpdated();
			cardBack.gameObject.SetActive(false);
			iTween.RotateTo(container.gameObject, iTween.Hash("rotation", new Vector3(0,0,0), "time", 0.25f, "isLocal", true));			
		}
	}

	/// <summary>
	/// The handler runs from a coroutine after duration seconds, not from iTween itself, so it
	/// still fires when ClearAnimations stops the tween early. AnimateToPosition and AnimateToScale
	/// work the same way.
	/// </summary>
	public virtual void AnimateToRotation(Quaternion rotation, float duration, Action<CardController> completionHandler = null) {
		iTween.RotateTo(gameObject, iTween.Hash("rotation", rotation.eulerAngles, "time", duration, "isLocal", true));
		if ( completionHandler != null )
			StartCoroutine(AnimateToRotationCoroutine(rotation, duration, completionHandler)); 
	}
	IEnumerator AnimateToRotationCoroutine(Quaternion rotation, float duration, Action<CardController> completionHandler ) {
		yield return new WaitForSeconds(duration);
		completionHandler(this);
	}

	public virtual void AnimateToPosition(Vector3 position, float duration, Action<CardController> completionHandler = null) {
		iTween.MoveTo(gameObject, iTween.Hash("position", position, "time", duration, "isLocal", true));
		if ( completionHandler != null )
			StartCoroutine(AnimateToPositionCoroutine(position, duration, completionHandler));
	}
	IEnumerator AnimateToPositionCoroutine(Vector3 position, float duration, Action<CardController> completionHandler) {
		yield return new WaitForSeconds(duration);
		completionHandler(this);
	}

	public virtual void AnimateToScale(Vector3 scale, float duration, Action<CardController> completionHandler = null) {
		iTween.ScaleTo(gameObject, iTween.Hash("scale", scale, "time", duration, "isLocal", true));
		if ( completionHandler != null )
			StartCoroutine(AnimateToScaleCoroutine(scale, duration, completionHandler));
	}

	IEnumerator AnimateToScaleCoroutine(Vector3 scale, float duration, Action<CardController> completionHandler) {
		yield return new WaitForSeconds(duration);
		completionHandler(this);
	}

	public void Resize() {
		float maxHeight = 0;
		float maxWidth = 0;
		foreach ( RectTransform sub in transform ) {
			if ( sub.rect.width > maxWidth )
			   maxWidth = sub.rect.width;
			if ( sub.rect.height > maxHeight )
				maxHeight = sub.rect.height;
		}
        
	}
	/// <summary>
	/// Clearing the field after release lets the cardFace getter build a fresh face and keeps the
	/// same face from being released twice.
	/// </summary>
	void ReleaseCardFace() {
		if (m_cardFace != null) {
            CardFactory.ReleaseCardFace(m_cardFace);
			m_cardFace = null;
		}
	}
	void OnDestroy() {
		ReleaseCardFace();
	} 
	public void Destroy() {
        // Destroying the game object triggers OnDestroy, which releases the face.
        DestroyObject(gameObject);
		
	}
	public void BringToFront() {
		transform.SetAsLastSibling();
	}


	public void ClearAnimations() {
		iTween.Stop(gameObject);
	}

	/// <summary>
	/// Applies a uniform scale and reapplies the current state only on a change, e.g. 0.8 while
	/// hovering gives 0.96.
	/// </summary>
	public void SetScale(float scale) {
		Vector3 scaleVec = Vector3.one * scale;
		if (scaleVec != defaultScale) {
			defaultScale = scaleVec;
			InteractionStateUpdated();
		}
	}

	public virtual void OnPointerEnter(PointerEventData eventData) {
	}

	public virtual void OnPointerExit(PointerEventData eventData) {
	}

}
