/*
 * Gives a button a pressed look by moving its first child down a sixteenth of a unit on pointer
 * down and back up on pointer up. While the pointer is over the button, it also flags an enclosing
 * DraggableUI, if one exists. Both references are looked up once in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DepressButtonOnClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private Transform child;

    private DraggableUI parentDraggable;
    

    public void OnPointerDown(PointerEventData eventData)
    {
        child.Translate(Vector3.down / 16);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (parentDraggable)
        {
            parentDraggable.overButtonInWindow = true;
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (parentDraggable)
        {
            parentDraggable.overButtonInWindow = false;
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        child.Translate(Vector3.up / 16);
    }

    private void Start()
    {
        child = transform.GetChild(0);
        parentDraggable = GetComponentInParent<DraggableUI>();
    }

}
