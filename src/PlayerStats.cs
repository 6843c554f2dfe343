/*
 * Holds a player's synced stats and adds experience on the server, where the effects component is
 * fetched. Each level needs currentLevel × 20 XP, and level-ups and XP gains trigger client
 * effects.
 */
using Mirror;
using UnityEngine;

public class PlayerStats : NetworkBehaviour
{
    [SyncVar]
    public int maxHp, currentHp, maxMp, currentMp, currentXp;
    [SyncVar]
    public int currentLevel = 1;
    [SyncVar]
    public int attack = 1, strength = 1, defense = 1, dexterity = 1, agility = 1, constitution = 1, intelligence = 1, wisdom = 1;
    public float AttackSpeed { get { return 0.4f; } }
    public bool IsDead { get { return currentHp <= 0; } }
    public int LevelXP { get { return currentLevel * 20; } }
    PlayerEffects effects;
    public override void OnStartServer()
    {
        effects = GetComponent<PlayerEffects>();
    }
    public void ReceiveXp(int xp, Vector2 position)
    {
        ReceiveXp(xp);
        if (xp > 0)
            effects.TargetRpcXpIndicator(xp, position);
    }
    public void ReceiveXp(int xp)
    {
        int currXp = xp;
        bool didLevelUp = false;
        // As an example, at level 1 with 15 XP, gaining 30 first uses 5 to reach level 2, then
        // stores the remaining 25 of the 40 needed there. Zero XP skips the loop.
        while (currXp != 0)
        {
            int toNextLevel = LevelXP - currentXp;

            if (currXp >= toNextLevel)
            {
                currXp -= toNextLevel;
                currentXp = 0;
                currentLevel++;
                didLevelUp = true;
            }
            else
            {
                currentXp += currXp;
                currXp = 0;
            }
        }

        if (didLevelUp)
            effects.RpcLevelUp();
    }
}
