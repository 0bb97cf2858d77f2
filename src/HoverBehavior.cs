/*
 * Base class for pointer hover: both handlers are empty virtual methods, and dragging and
 * hoverScale are only stored here.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HoverBehavior : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
  [HideInInspector]
  public bool dragging;
  
  public float hoverScale = 1.2f;
  
  public virtual void OnPointerEnter(PointerEventData eventData)
  {
  }
  
  public virtual void OnPointerExit(PointerEventData eventData)
  {
  }
}
