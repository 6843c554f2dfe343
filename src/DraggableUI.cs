/*
 * Lets a UI window be moved by pressing inside a strip dragHeight units tall along its top edge
 * and dragging with the cursor. Pointer enter and exit track hover. LateUpdate decides each frame
 * whether the cursor is in that strip, showing or hiding the drag icon on the parent PlayerUI, and
 * moves the window while dragging. Pointer down and up start and stop the drag, and all positions
 * come from PlayerUI.cursorPosition, compared with the RectTransform's anchoredPosition.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private bool inDragArea;
    private bool overElement;
    private bool dragging;
    public bool overButtonInWindow;
    private RectTransform trans;
    private Canvas renderCanvas;
    [SerializeField]
    private int dragHeight;
    private Vector2 dragPos;
    private PlayerUI parentUIHandler;
    public void OnPointerUp(PointerEventData eventData)
    {
        dragging = false;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!inDragArea) return;
        // Stores the cursor's offset from the window position so the window keeps the point it was
        // grabbed by instead of jumping its anchor to the cursor.
        dragPos = parentUIHandler.cursorPosition - trans.anchoredPosition;
        dragging = true;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        overElement = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        overElement = false;
    }
    void LateUpdate()
    {
        Vector2 cursorPos = parentUIHandler.cursorPosition;
        // Also ends the drag on a raw left-button release, alongside OnPointerUp.
        if (Input.GetMouseButtonUp(0))
        {
            dragging = false;
        }
        Vector2 size = trans.sizeDelta;
        // The drag strip is only re-evaluated while hovered; after the pointer leaves, inDragArea
        // keeps its last value.
        if (overElement)
        {
            if (overButtonInWindow)
            {
                parentUIHandler.HideDragIcon();
                inDragArea = false;
            }
            else if (cursorPos.y > trans.anchoredPosition.y + (size.y / 2) - dragHeight)
            {
                // Reached when the cursor is above the window's top edge minus dragHeight, taking
                // a centred pivot; e.g. anchored y 100, height 300 and dragHeight 40 give a
                // threshold of 210, so cursor y 220 is in the strip.
                parentUIHandler.ShowDragIcon();
                inDragArea = true;
            }
            else
            {
                parentUIHandler.HideDragIcon();
                inDragArea = false;
            }
        }
        if (dragging)
        {
            trans.anchoredPosition = cursorPos - dragPos;
        }
    }

    void Start()
    {
        trans = GetComponent<RectTransform>();
        renderCanvas = GetComponentInParent<Canvas>();
        parentUIHandler = GetComponentInParent<PlayerUI>();
    }
}
