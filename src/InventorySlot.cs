/*
 * One inventory slot that shows an item and starts drag-and-drop. Pressing on an item records the
 * cursor, and Update turns the press into a drag once the cursor has moved more than 5 units,
 * publishing a DraggingItem on the parent PlayerUI and hiding its own image. Releasing asks
 * PlayerUI to resolve the drop and clears the shared drag state. Entering and leaving tell
 * PlayerUI which slot and window are hovered so it can show or hide the item tooltip, and
 * UpdateDisplay refreshes the slot from outside.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlot : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    //Item Slot
    [SerializeField]
    private Image itemImage;
    [SerializeField]
    private TextMeshProUGUI itemAmount;

    //General Slot Info
    public Item currentItem;
    private PlayerUI parentUI;
    private bool tryingDrag;
    /// <summary>
    /// Identify this slot to PlayerUI as the drag source and hover target.
    /// </summary>
    public DraggingItem.WindowType windowType;
    public int slotNumber;
    private bool hide;
    private Vector2 cursorPosAtDragAttempt;

    void Start()
    {
        parentUI = GetComponentInParent<PlayerUI>();
    }
    void Update()
    {
        if (tryingDrag) //When pressing on an item, does it move enough to
        {               //be considered a drag?
            // The 5-unit threshold keeps a simple click from counting as a drag; empty slots never
            // start one.
            if (Vector2.Distance(parentUI.cursorPosition, cursorPosAtDragAttempt) > 5 && currentItem.isItem)
            {
                parentUI.currentDraggingItem = new DraggingItem
                {
                    draggedFrom = windowType,
                    slot = slotNumber,
                    sprite = SpriteHandler.GetSprite(currentItem)
                }; //Set the item being dragged
                // Only the visuals are hidden; currentItem is kept so the display can be restored
                // if the drop fails.
                HideItem(); //Hide the item
                parentUI.doingDrag = true;
            }
        }
    }
    public void UpdateDisplay(Item item)
    {
        currentItem = item;
        if (item.isItem)
        {
            itemImage.enabled = true;
            // Stackable items show their amount and non-stackable ones hide it; itemAmount is
            // optional and may be unassigned.
            if (!item.stackable)
            {
                if (itemAmount != null)
                {
                    itemAmount.enabled = false;
                    itemAmount.text = "";
                }
            }
            else
            {
                if (itemAmount != null)
                {
                    itemAmount.enabled = true;
                    itemAmount.text = item.amount.ToString();
                }
            }
            itemImage.sprite = SpriteHandler.GetSprite(item);
        }
        else
        {
            itemImage.enabled = false;
            if (itemAmount != null)
            {
                itemAmount.enabled = false;
            }
        }
    }
    private void HideItem()
    {
        itemImage.enabled = false;
        if (itemAmount != null)
        {
            itemAmount.enabled = false;
        }
    }

    /* --------------------------- UI Related ---------------------------- */

    public void OnPointerDown(PointerEventData eventData)
    {
        if (currentItem.isItem)
        {
            cursorPosAtDragAttempt = parentUI.cursorPosition;
            tryingDrag = true;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // When no drop takes place the slot redraws its item, undoing HideItem.
        if(!parentUI.AttemptDragAndDrop()) //If the player has tried dragging an item, has it succeeded?
        {
            UpdateDisplay(currentItem);
        }
        // The shared drag state is reset whether or not the drop succeeded.
        parentUI.currentDraggingItem = new DraggingItem();
        tryingDrag = false;
        parentUI.doingDrag = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    { //Which slot is the cursor over, used for examining and dragging
        parentUI.overType = windowType;
        parentUI.slotOverIndex = slotNumber;
        parentUI.overSlot = true;
        // The tooltip is only shown for slots holding an item.
        if (currentItem.isItem)
            parentUI.DisplayItem(currentItem, windowType);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        parentUI.overSlot = false;
        parentUI.HideItemDisplay(windowType);
    }
}
