/*
 * The item being dragged in the UI: the window and slot it came from and the sprite shown at the
 * cursor. The default value, with no sprite, means nothing is being dragged.
 */
using UnityEngine;

public struct DraggingItem
{
    public enum WindowType
    {
        Inventory,
        Player,
    }

    public WindowType draggedFrom;
    public int slot;
    public Sprite sprite;
}
