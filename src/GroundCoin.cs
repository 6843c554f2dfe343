/*
 * Coin pickup on the ground: the Spawn methods set the stack size, sprite index and denomination,
 * and Interact turns them into a coin count added to the player's inventory before destroying the
 * pickup.
 */
using UnityEngine;

public class GroundCoin : GroundItem, IInteractable
{
    public CoinType type;
    public enum CoinType
    {
        Copper = 0,
        Silver = 100,
        Gold = 10000
    }
    public void Interact(PlayerInteraction player)
    {
        // The enum value is one coin's worth in copper; Copper is 0 so it is raised to 1, and an
        // empty stack counts as one coin, e.g. three Silver give 100 * 3 = 300.
        int amt = (int)type;
        if (amt == 0) amt = 1;
        if (item.amount == 0) item.amount = 1;
        player.GetComponent<PlayerInventory>().AddCoins(amt * item.amount);
        player.GetComponent<PlayerEffects>().TargetRpcInvPickupSound();
        Destroy(gameObject);
    }

    public void SpawnAsCopper(int amt)
    {
        item.amount = amt;
        item.spriteID = 2;
        type = CoinType.Copper;
    }
    public void SpawnAsSilver(int amt)
    {
        item.amount = amt;
        item.spriteID = 1;
        type = CoinType.Silver;
    }
    public void SpawnAsGold(int amt)
    {
        item.amount = amt;
        item.spriteID = 0;
        type = CoinType.Gold;
    }
}
