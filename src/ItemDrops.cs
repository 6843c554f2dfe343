/*
 * A mob's drop table: the coin range, and per item type the items it may drop, keyed by
 * (item ID, minimum amount, maximum amount), each with the chance threshold MobDrops rolls against.
 */
using System.Collections.Generic;

public class ItemDrops
{
    public int minCoins;
    public int maxCoins;
    public Dictionary<Item.ItemType, Dictionary<(int, int, int), float>> itemDrops;
}
