/*
 * Spawns a mob's loot on the server. GenerateDrops stores the mob's drop table, which DropItems
 * needs. DropItems rolls a coin total, splits it into copper, silver and gold pickups, and rolls
 * every entry of the table for item pickups. Each pickup is instantiated, configured, spawned on
 * the network and then given its scatter animation.
 */
using Mirror;
using UnityEngine;

public class MobDrops : NetworkBehaviour
{
    private ItemDrops dropTable;
    public GameObject coinPrefab;
    public GameObject itemPrefab;
    private int coinsToDrop;
    private ItemDrops drops;

    public void GenerateDrops(MobInfo info)
    {
        drops = info.dropTable;
    }

    public void DropItems()
    {
        // Integer Random.Range excludes maxCoins.
        int coins = Random.Range(drops.minCoins, drops.maxCoins);
        // Splits the total in base 100, e.g. 12345 gives cAmt 45, sAmt 123, silver 23 and gAmt 1.
        int cAmt = coins % 100;
        int sAmt = (coins - cAmt) / 100;
        int silver = sAmt % 100;
        int gAmt = ((sAmt - silver) / 100) % 100;
        if (cAmt > 0)
        {
            GameObject copper = Instantiate(coinPrefab);
            copper.GetComponent<GroundCoin>().SpawnAsCopper(cAmt);
            // Spawned before SpawnAnim so the object exists on clients when its RPC is sent.
            NetworkServer.Spawn(copper);
            copper.GetComponent<GroundCoin>().SpawnAnim(transform.position);
        }
        if (silver > 0)
        {
            GameObject silverCoin = Instantiate(coinPrefab);
            silverCoin.GetComponent<GroundCoin>().SpawnAsSilver(silver);
            NetworkServer.Spawn(silverCoin);
            silverCoin.GetComponent<GroundCoin>().SpawnAnim(transform.position);
        }
        if (gAmt > 0)
        {
            GameObject gold = Instantiate(coinPrefab);
            gold.GetComponent<GroundCoin>().SpawnAsGold(gAmt);
            NetworkServer.Spawn(gold);
            gold.GetComponent<GroundCoin>().SpawnAnim(transform.position);
        }
        // Keys are item types; each inner key is (item number, min amount, max amount), and its
        // value is a threshold.
        foreach (var keyPair in drops.itemDrops)
        {
            foreach (var v in keyPair.Value)
            {
                // An entry drops when the roll exceeds its value, so a value of 0.2 drops about
                // 80% of the time.
                if (Random.Range(0f, 1f) > v.Value)
                {
                    Item spawnedItem = ItemHandler.GetItem(keyPair.Key, v.Key.Item1);
                    // The max is exclusive, so (0, 3) yields 0 to 2, while a min equal to the max,
                    // as with (1, 1), returns that value.
                    spawnedItem.amount = Random.Range(v.Key.Item2, v.Key.Item3);
                    // A zero amount spawns nothing.
                    if (spawnedItem.amount == 0) continue;
                    GameObject itemObj = Instantiate(itemPrefab);
                    itemObj.GetComponent<GroundItem>().item = spawnedItem;
                    NetworkServer.Spawn(itemObj);
                    itemObj.GetComponent<GroundItem>().SpawnAnim(transform.position);
                }
            }
        }
    }
}
