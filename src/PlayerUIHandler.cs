/*
 * Connects the local player object to the scene's PlayerUI and forwards inventory, coin and
 * equipment redraws to it. OnStartLocalPlayer must run first, because it finds the PlayerUI, calls
 * Setup and stores the reference the forwarding methods use.
 */
using Mirror;
using System.Collections.Generic;
using System.Numerics;
using System.Timers;
using UnityEngine;

public class PlayerUIHandler : NetworkBehaviour
{
    PlayerUI ui;
    public bool holdingDownAttack = false;
    public bool editingText = false;

    public override void OnStartLocalPlayer()
    {
        ui = FindObjectOfType<PlayerUI>();
        ui.Setup(this.gameObject);
    }

    public void RedrawCoins(int coins)
    {
        ui.RedrawCoins(coins);
    }

    public void RedrawInventory(int slots, List<KeyValuePair<int, Item>> inv)
    {
        ui.RedrawInventory(slots, inv);
    }

    internal void RedrawSlot(int index, Item newItem)
    {
        ui.RedrawSlot(index, newItem);
    }

    internal void RedrawEquipped(int index, Item newItem)
    {
        ui.RedrawEquipped(index, newItem);
    }
}
