/*
 * Holds one inventory entry's identity, sprite, stack limits and text as a serializable value. A
 * default Item has isItem false, amount 0 and type Empty, while the constructor sets isItem true.
 */
using Mirror;
using System;
using UnityEngine;

[Serializable]
public struct Item
{
    public enum ItemType
    {
        Empty,
        Coin,
        Material,
        Weapon,
    }

    public int baseItemID;
    public bool isItem;
    public int spriteID;
    public int amount;
    public bool stackable;
    public ItemType type;
    public string description;
    public string name;
    public int maxStack;

    public Item(ItemType type, int itemID, int spriteID, bool stackable, string desc, string name, int maxStack = 0)
    {
        this.isItem = true;
        this.type = type;
        this.baseItemID = itemID;
        this.spriteID = spriteID;
        this.stackable = stackable;
        this.description = desc;
        this.name = name;
        this.maxStack = maxStack;
        // The count starts at zero, so callers set amount after construction.
        this.amount = 0;
    }
}
