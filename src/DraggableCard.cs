using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableCard : MonoBehaviour, 
  IBeginDragHandler, IDragHandler, IEndDragHandler
{
  bool dragging;

  Vector3 startPosition;
  Vector3 lastPointerPosition;

  [HideInInspector]
  public bool dropAccepted = true;

  void Start ()
  {
  
  }

  #region IBeginDragHandler implementation

  /// <summary>
  /// Brings the card to the front so it draws above its siblings while dragged.
  /// </summary>
  public void OnBeginDrag (PointerEventData eventData)
  {
    if (!dragging)
    {
      startPosition = transform.position;
      dragging = true;
      (transform as RectTransform).SetAsLastSibling ();
    }
  }

  #endregion

  #region IDragHandler implementation

  public void OnDrag (PointerEventData data)
  {
    if (dragging)
    {
      RectTransform rectTransform = GetComponent<RectTransform> ();
      Vector3 globalMousePos;
      var parent = transform.parent as RectTransform;
      // Maps the pointer onto the parent's plane so the card follows the finger under any camera.
      if (RectTransformUtility.ScreenPointToWorldPointInRectangle (parent, data.position, data.pressEventCamera, out globalMousePos))
      {
        rectTransform.position = globalMousePos;
        rectTransform.rotation = parent.rotation;
      }
    }
  }

  #endregion

  #region IEndDragHandler implementation

  public void OnEndDrag (PointerEventData eventData)
  {
    if (dragging)
    {
      // Snaps back to the drag start only when the drop was rejected.
      if (!dropAccepted)
      {
        transform.position = startPosition;
      }
      
      dragging = false;
    }
  }

  #endregion
}
