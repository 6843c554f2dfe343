/*
 * Static registry of mob definitions, built lazily on first use by MobCount or GetMobInfo. It
 * fills ids 0 to 99 with entries that share the same behaviour, mob and sprite ids and differ only
 * in their randomly rolled drop tables, which are drawn fresh in every run.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public static class MobHandler
{
    private static Dictionary<int, MobInfo> mobs;
    private static bool init;
    public static int MobCount
    {
        get
        {
            if (!init) InitializeMobs();
            return mobs.Count;
        }
    }

    private static void InitializeMobs()
    {
        mobs = new Dictionary<int, MobInfo>();
        // Candidate drop types; index 0 or 1 is picked per mob.
        Item.ItemType[] types = new Item.ItemType[] { Item.ItemType.Weapon, Item.ItemType.Material };
        for (int i = 0; i < 100; i++)
        {
            // Integer ranges exclude the upper bound: maxCoins is 25 to 49 and minCoins 0 to 24,
            // so min never exceeds max.
            ItemDrops dropTable = new ItemDrops
            {
                maxCoins = Random.Range(25, 50),
                minCoins = Random.Range(0, 25)
            };
            dropTable.itemDrops = new Dictionary<Item.ItemType, Dictionary<(int, int, int), float>>();
            // Both type tables exist even when empty, so the drop loop can iterate them without
            // missing keys.
            dropTable.itemDrops[types[0]] = new Dictionary<(int, int, int), float>();
            dropTable.itemDrops[types[1]] = new Dictionary<(int, int, int), float>();
            // Up to four entries, all of one randomly chosen item type.
            int n = Random.Range(0, 5);
            int itemType = Random.Range(0, 2);
            int itemCount = ItemHandler.ItemCount(types[itemType]);
            for (int j = 0; j < n; j++)
            {
                int min = Random.Range(0, 3);
                int max = Random.Range(3, 6);
                int itemNo = Random.Range(0, itemCount);
                // Non-stackable items always drop exactly one.
                if (!ItemHandler.GetItem(types[itemType], itemNo).stackable)
                {
                    min = 1;
                    max = 1;
                }
                // Repeated keys overwrite, so a table may end up with fewer than n entries.
                dropTable.itemDrops[types[itemType]][(itemNo, min, max)] = Random.Range(0f, 1f);
            }

            mobs[i] = new MobInfo
            {
                behaviourID = 0,
                dropTable = dropTable,
                mobID = 0,
                spriteID = 0
            };
        }
        init = true;
    }

    public static MobInfo GetMobInfo(int id)
    {
        if (!init) InitializeMobs();
        if (mobs.TryGetValue(id, out MobInfo info))
        {
            return info;
        }
        // Unknown ids get a default MobInfo rather than an error.
        return new MobInfo();
    }
}
