/*
 * Logs each pointer, selection and Select call a UI button receives, then passes it on to the
 * standard Button handling, so the button behaves like a normal one while its events can be
 * watched in the console.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TestButton : Button
{
    public override void OnPointerDown(PointerEventData eventData)
    {
        Debug.Log("OnPointerDown");
        // Calling the base keeps the normal pressed-state handling, and every override below
        // follows the same order of logging first and then calling the base.
        base.OnPointerDown(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        Debug.Log("OnPointerUp");
        base.OnPointerUp(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log("OnPointerEnter");
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log("OnPointerExit");
        base.OnPointerExit(eventData);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        Debug.Log("OnSelect");
        base.OnSelect(eventData);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        Debug.Log("OnDeselect");
        base.OnDeselect(eventData);
    }

    public override void Select()
    {
        Debug.Log("Select");
        base.Select();
    }

}
