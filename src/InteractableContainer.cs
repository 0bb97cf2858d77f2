/*
 * Turns Unity EventSystem pointer and drag callbacks into tap, double-tap and drag hooks that
 * subclasses override. A pointer-down records where the press started, in this object's local
 * space. If CanStartDrag agrees, the state becomes DraggableStart; otherwise it becomes TapStart.
 * A pointer-up from either of those states reports a tap according to the click count. The drag
 * callbacks act only after OnBeginDrag has moved a DraggableStart press into Dragging. Every
 * position goes through PointerPosition, so the hooks receive coordinates relative to this
 * transform rather than screen pixels.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InteractableContainer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

    private const float kDragThreshold = 10.0f;
    enum InteractionState {
        Ready,
        TapStart,
        DraggableStart,
        Dragging
    }

    /// <summary>
    /// Moves from Ready to TapStart or DraggableStart on pointer-down, and from DraggableStart to
    /// Dragging on begin-drag; pointer-up returns the tap states to Ready.
    /// </summary>
    InteractionState _interactionState;
    Vector2 _interactionStartLocation;
    Vector2 _interactionPreviousLocation;
    Vector2 _delayedSingleTapLocation;
    float timestamp;

    protected virtual void OnSingleTap(Vector2 location, PointerEventData eventData) {}
    protected virtual void OnDoubleTap(Vector2 location, PointerEventData eventData) {}
    /// <summary>
    /// Returning false means every press is treated as a tap, so the drag hooks stay silent until a
    /// subclass returns true for some location.
    /// </summary>
    protected virtual bool CanStartDrag(Vector2 location, PointerEventData eventData) 
	{
		return false;
	}
    protected virtual bool ShouldDelaySingleTaps() 
	{
		return true;
	}
    protected virtual void OnDragStart(Vector2 location, PointerEventData eventData) {}
    protected virtual void OnDragMoved(Vector2 delta, PointerEventData eventData) {}
    protected virtual void OnDragEnded(Vector2 location, PointerEventData eventData) {}
    protected virtual void OnDragCancelled()
    {
    }


    // IPointerUpHandler methods
    public void OnPointerUp (PointerEventData eventData)
	{
		Debug.Log("OnPointerUp: " + _interactionState);
    	Vector2 location = PointerPosition(eventData);
		// A press that has already become a drag is no longer in either start state, so releasing
		// it never reports a tap.
		if (_interactionState == InteractionState.TapStart || _interactionState == InteractionState.DraggableStart)
		{
		    // Only click counts of one and two are reported; a triple click or higher still
		    // returns to Ready but calls neither hook.
		    if (eventData.clickCount == 1)
		    {
		    	OnSingleTap(location, eventData);
            }
            else if (eventData.clickCount == 2)
            {
                OnDoubleTap(location, eventData);
            }
		}
		// Pointer-up leaves a Dragging state untouched, so only the drag callbacks see the end of
		// a drag.
		if (_interactionState != InteractionState.Dragging)
		{
			_interactionState = InteractionState.Ready;
		}
	}


	// IPointerDownHandler Methods
    public void OnPointerDown (PointerEventData eventData)
	{
		Debug.Log("OnPointerDown: " + _interactionState);
		Vector2 location = PointerPosition(eventData);
        if (CanStartDrag(location, eventData))
        {
			_interactionState = InteractionState.DraggableStart;
            _interactionStartLocation = location;
        }
        else
        {
			_interactionState = InteractionState.TapStart;
            _interactionStartLocation = location;
        }
	}
	
	
	
	// IBeginDragHandler methods
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (_interactionState != InteractionState.DraggableStart)
        {
            return;
        }
		_interactionState = InteractionState.Dragging;
        // Seeding the previous point with the press location makes the first OnDragMoved delta
        // cover the whole movement since the press, not just the movement since the EventSystem
        // began the drag.
        _interactionPreviousLocation = _interactionStartLocation;
        OnDragStart(_interactionStartLocation, eventData);
    }

    // IDragHandler methods
    public void OnDrag(PointerEventData eventData)
    {
        if (_interactionState != InteractionState.Dragging)
        {
            return;
        }
		Vector2 newLocation = PointerPosition(eventData);
		// The hook receives increments, not positions: a previous point of (10,5) and a new point
		// of (14,2) give a delta of (4,-3).
		Vector2 deltaLocation = newLocation - _interactionPreviousLocation;
		OnDragMoved(deltaLocation, eventData);
		_interactionPreviousLocation = newLocation;
    }


    // IEndDragHandler Methods
    public void OnEndDrag(PointerEventData eventData)
    {
		Debug.Log("OnEndDrag: " + _interactionState);
		if (_interactionState != InteractionState.Dragging)
		{
            return;
		}
		Vector2 location = PointerPosition(eventData);
		OnDragEnded(location, eventData);
    }


    private Vector2 PointerPosition(PointerEventData eventData)
    {
        Vector3 worldPoint;
        RectTransform rectTransform = transform as RectTransform;
        // Projects the screen point onto the rectangle's plane using the camera that handled the
        // press; InverseTransformPoint then converts that world point into this transform's local
        // space.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out worldPoint);
        return transform.InverseTransformPoint(worldPoint);
    }
}
