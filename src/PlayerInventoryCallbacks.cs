/*
 * The local player's side of the synced inventory: each changed inventory or equipment slot is
 * redrawn in the UI. OnStartLocalPlayer subscribes these to the dictionaries' callbacks.
 */
public partial class PlayerInventory
{
    void OnInventoryChanged(SyncDictionaryItem.Operation op, int index, Item item)
    {
        UpdateSlot(index, item);
    }

    void OnEquipsChanged(SyncDictionaryItem.Operation op, int index, Item item)
    {
        UpdateEquipped(index, item);
    }
}
