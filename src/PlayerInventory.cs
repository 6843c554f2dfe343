using Mirror;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class PlayerInventory : NetworkBehaviour
{
    SyncDictionaryItem inventory = new SyncDictionaryItem();
    SyncDictionaryItem equipped = new SyncDictionaryItem();

    PlayerUIHandler ui;

    [SyncVar(hook = nameof(InvRedrawHook))]
    public int inventorySlots;

    [SyncVar(hook = nameof(CoinsRedrawHook))]
    public int coins;

    public override void OnStartServer()
    {
        ResizeInventory(25);
        GenerateEquipDictionary();
        inventory[0] = ItemHandler.GetItem(Item.ItemType.Weapon, 0);
    }

    void GenerateEquipDictionary()
    {
        for (int i = 0; i < 7; i++)
        {
            equipped.Add(i, new Item());
        }
    }

    public void ResizeInventory(int newSize)
    {
        int oldSize = inventorySlots;

        // first create a completely new inventory
        // generate it with empty new items
        if (oldSize == 0)
        {
            for (int i = 0; i < newSize; i++)
            {
                inventory[i] = new Item();
            }

            inventorySlots = newSize;
        }
        else // otherwise the inventory already exists
        {
            int itemCount = inventory.Count(x => x.Value.isItem);

            // first we need to check if we can actually resize the inventory
            // we need to ensure that the new size doesnt destroy items
            if (itemCount > newSize)
            {
                return;
            }
        }
    }

    // we could have one generic function for it
    // but im adding both due to time

    internal void AddCoins(int toAdd)
    {
        coins = coins + toAdd;
    }

    internal void RemoveCoins(int toRemove)
    {
        coins = coins - toRemove;
    }

    [Server]
    public void CmdAddItem(Item item)
    {
        AddItem(item);
    }

    public bool AddItem(Item item)
    {
        // if the item already exists in the inventory and is stackable,
        // add to that
        for (int i = 0; i < inventorySlots; i++)
        {
            Item currentItem = inventory[i];

            if (currentItem.baseItemID == item.baseItemID && item.stackable)
            {
                if (currentItem.amount >= currentItem.maxStack)
                {
                    continue;
                }

                // can simply add to the stack
                if (currentItem.amount + item.amount <= currentItem.maxStack)
                {
                    currentItem.amount += item.amount;
                    inventory[i] = currentItem;
                }
                // cant fit all in the stack, need to split them
                else
                {
                    int diff = currentItem.maxStack - currentItem.amount;
                    currentItem.amount = currentItem.maxStack;

                    Item toAdd = inventory[i];
                    toAdd.amount = item.amount - diff;

                    inventory[i] = currentItem;
                    // add the rest in later recursivly; if it fits nowhere, put the stack back
                    if (!AddItem(toAdd))
                    {
                        currentItem.amount -= diff;
                        inventory[i] = currentItem;
                        return false;
                    }
                }

                return true;
            }
        }

        // didnt find an existing one, add this item to a free slot
        for (int i = 0; i < inventorySlots; i++)
        {
            if (!inventory[i].isItem)
            {
                inventory[i] = item;
                return true;
            }
        }

        return false;
    }

    [Command]
    public void CmdSwapInventorySlot(int from, int to, DraggingItem.WindowType fromType, DraggingItem.WindowType toType)
    {
        // first need to find the object we are moving from
        SyncDictionaryItem fromInventory = null;

        print(from);
        print(fromType);
        print(to);
        print(toType);

        switch (fromType)
        {
            case DraggingItem.WindowType.Inventory:
                fromInventory = inventory;
                break;
            case DraggingItem.WindowType.Player:
                fromInventory = equipped;
                break;
            default:
                break;
        }

        SyncDictionaryItem toInventory = null;

        switch (toType)
        {
            case DraggingItem.WindowType.Inventory:
                toInventory = inventory;
                break;
            case DraggingItem.WindowType.Player:
                toInventory = equipped;
                break;
            default:
                break;
        }

        Item f = fromInventory[from];
        Item t = toInventory[to];

        toInventory[to] = f;
        fromInventory[from] = t;
    }

    public override void OnStartLocalPlayer()
    {
        ui = GetComponent<PlayerUIHandler>();
        inventory.Callback += OnInventoryChanged;
        equipped.Callback += OnEquipsChanged;
    }

    void CoinsRedrawHook(int value)
    {
        StartCoroutine(CoinsRedrawDelay(value));
    }

    void InvRedrawHook(int value)
    {
        StartCoroutine(InvRedrawDelay(value));
    }

    IEnumerator InvRedrawDelay(int value)
    {
        while (!ui)
        {
            yield return null;
        }

        ui.RedrawInventory(value, inventory.Where(x => true).ToList());
    }

    IEnumerator CoinsRedrawDelay(int value)
    {
        while (!ui)
        {
            yield return null;
        }
        ui.RedrawCoins(value);
    }
    public void UpdateSlot(int index, Item newItem)
    {
        ui.RedrawSlot(index, newItem);
    }

    public void UpdateEquipped(int index, Item newItem)
    {
        ui.RedrawEquipped(index, newItem);
    }
}

public class SyncListItem : SyncList<Item>
{
}

public class SyncDictionaryItem : SyncDictionary<int, Item>
{
}
