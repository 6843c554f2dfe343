/*
 * Tests pick-up, stacking, coins and the inventory window on a host by spawning drops from the
 * MobDrops prefabs, aiming at them and pressing E. The last test samples the generated names and
 * descriptions of 100 material items.
 */
using Mirror;
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    const string Slots = "PlayerCanvas/Container/Inventory/Slots/";

    /// <summary>
    /// The setup callback fills the GroundItem before NetworkServer.Spawn, and the position is set
    /// only after spawning.
    /// </summary>
    static GroundItem Drop(GameObject prefab, Vector2 at, Action<GroundItem> setup)
    {
        GameObject drop = UnityEngine.Object.Instantiate(prefab);
        setup(drop.GetComponent<GroundItem>());
        NetworkServer.Spawn(drop);
        drop.transform.position = at;
        return drop.GetComponent<GroundItem>();
    }

    /// <summary>
    /// Gives a drop a stack of material 7 with the given amount.
    /// </summary>
    static Action<GroundItem> Material(int amount) => g =>
    {
        g.item = ItemHandler.GetItem(Item.ItemType.Material, 7);
        g.item.amount = amount;
    };

    [Fact]
    public void HoveringOutlinesADropNearThePointerAndEPicksItUpStackingItemsAndAddingUpCoins()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5", "key I");
        MobDrops drops = Game.Find<MobDrops>();

        // Even with the pointer on it, a drop at (5, 0) is not outlined, while the drops at (1, 1)
        // below are.
        GroundItem far = Drop(drops.itemPrefab, new Vector2(5, 0), Material(1));
        game.Aim(far.transform.position);
        Assert.DoesNotContain("outlined", game.Show());

        foreach (int amount in new[] { 40, 40 })
        {
            GroundItem item = Drop(drops.itemPrefab, new Vector2(1, 1), Material(amount));
            game.Aim(item.transform.position);
            Assert.Contains($"x{amount} at (1.00, 1.00), outlined", game.Show());
            game.Run("key E", "wait 0.1");
            // The implicit bool turns false once the drop is destroyed.
            Assert.False(item);
        }
        string screen = game.Show();
        // Two stacks of 40 make 80, shown as 64 in Slot1 and 16 in Slot2; Slot1 is the first slot
        // used because Slot0 starts with a weapon, as the drag test shows.
        Assert.Contains(Slots + "Slot1/Amount: 64", screen);
        Assert.Contains(Slots + "Slot2/Amount: 16", screen);

        foreach (Action<GroundCoin> spawn in new Action<GroundCoin>[] { c => c.SpawnAsCopper(30), c => c.SpawnAsSilver(2), c => c.SpawnAsGold(1) })
        {
            Drop(drops.coinPrefab, new Vector2(-1, 1), g => spawn((GroundCoin)g));
            game.Aim(new Vector2(-1, 1));
            game.Run("key E", "wait 0.1");
        }
        // Copper 30, silver 2 and gold 1 total 10230, which is 1·10000 + 2·100 + 30; the window
        // splits the total back into 1, 2 and 30.
        Assert.Equal(10230, Game.Find<PlayerInventory>().coins);
        screen = game.Show();
        Assert.Contains("PlayerCanvas/Container/Inventory/Gold: 1", screen);
        Assert.Contains("PlayerCanvas/Container/Inventory/Silver: 2", screen);
        Assert.Contains("PlayerCanvas/Container/Inventory/Copper: 30", screen);
    }

    [Fact]
    public void AFullInventoryLeavesTheDropOnTheGround()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5");
        PlayerInventory inventory = Game.Find<PlayerInventory>();
        // Slot0 already holds a weapon, so these 23 weapons fill Slot1 to Slot23 and the 60-stack
        // below lands in Slot24.
        for (int i = 1; i < 24; i++)
        {
            Assert.True(inventory.AddItem(ItemHandler.GetItem(Item.ItemType.Weapon, i)));
        }
        Item stack = ItemHandler.GetItem(Item.ItemType.Material, 7);
        stack.amount = 60;
        Assert.True(inventory.AddItem(stack));
        GroundItem item = Drop(Game.Find<MobDrops>().itemPrefab, new Vector2(1, 1), Material(5));
        game.Aim(item.transform.position);
        game.Run("key E", "wait 0.1", "key I");
        // The drop is still there, and the stack is still 60, so the 5 were not merged in.
        Assert.True(item);
        Assert.Contains(Slots + "Slot24/Amount: 60", game.Show());
    }

    [Fact]
    public void ITogglesTheInventoryWhoseSlotsShowTheirItemOnHoverAndSwapByDragAndDrop()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5", "key I");
        Assert.Contains("Inventory/Title: Inventory", game.Show());
        Assert.DoesNotContain("Inventory/Title", game.Run("key I", "show"));
        game.Run("key I");

        Item weapon = ItemHandler.GetItem(Item.ItemType.Weapon, 0);
        string window = $"Inventory/ItemWindow/Name: {weapon.name.Trim()}";
        Assert.Contains(window, game.Run("pointer enter " + Slots + "Slot0", "show"));
        // The check runs 0.6 s after the pointer leaves the slot.
        Assert.DoesNotContain(window, game.Run("pointer exit " + Slots + "Slot0", "wait 0.6", "show"));

        // This is a drag: press on Slot0, move, enter Slot3, then release, and the release is sent
        // to the slot where the press began. The item image ends up in Slot3.
        game.Run("mouse 300 200", "pointer enter " + Slots + "Slot0", "pointer down " + Slots + "Slot0", "mouse 320 200",
            "pointer enter " + Slots + "Slot3", "pointer up " + Slots + "Slot0");
        string screen = game.Show();
        Assert.DoesNotContain("Slots/Slot0/Image", screen);
        Assert.Contains(Slots + "Slot3/Image", screen);

        // The same drag onto the player window's Weapon slot equips the item and empties Slot3.
        game.Run("pointer enter " + Slots + "Slot3", "pointer down " + Slots + "Slot3", "mouse 340 200",
            "pointer enter PlayerCanvas/Container/PlayerWindow/Weapon", "pointer up " + Slots + "Slot3");
        screen = game.Show();
        Assert.DoesNotContain("Slots/Slot3/Image", screen);
        Assert.Contains("PlayerCanvas/Container/PlayerWindow/Weapon/Image", screen);
        window = $"PlayerWindow/ItemWindow/Name: {weapon.name.Trim()}";
        Assert.Contains(window, game.Run("pointer enter PlayerCanvas/Container/PlayerWindow/Head", "pointer enter PlayerCanvas/Container/PlayerWindow/Weapon", "show"));
        Assert.DoesNotContain(window, game.Run("pointer exit PlayerCanvas/Container/PlayerWindow/Weapon", "wait 0.6", "show"));
    }

    [Fact]
    public void GeneratedItemsHaveOneWordNamesAndDescriptionsOfOneToThreeSentences()
    {
        new Game();
        for (int i = 0; i < 100; i++)
        {
            Item item = ItemHandler.GetItem(Item.ItemType.Material, i);
            // Each name is lower-case letters followed by a period.
            Assert.Matches(@"^[a-z]+\.$", item.name.Trim());
            string[] sentences = item.description.Trim().Split('\n');
            Assert.InRange(sentences.Length, 1, 3);
            // Each description line has two or three words.
            Assert.All(sentences, s => Assert.InRange(s.Trim().Split(' ').Length, 2, 3));
        }
    }
}
