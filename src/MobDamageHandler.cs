/*
 * Server-side record of who damaged a mob and how XP is handed out. ReceiveDamage adds each hit to
 * a per-attacker total and grants a small XP amount right away. When the mob dies, GiveXP awards
 * the kill XP by xpDropType, either to the top damager or split by each player's share of max HP.
 * The dictionaries are created in OnStartServer and replaced whenever a hit lands while the mob is
 * out of combat.
 */
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;

public class MobDamageHandler : NetworkBehaviour
{
    public int xpOnKill = 5;
    /// <summary>
    /// Per-attacker damage total, each capped at the mob's max HP.
    /// </summary>
    private Dictionary<GameObject, int> damageDealt;
    /// <summary>
    /// PlayerStats of each attacker, looked up once on their first hit.
    /// </summary>
    private Dictionary<GameObject, PlayerStats> playerCache;
    private MobStats stats;
    private MobCombat combat;
    private MobDrops drops;
    private bool setup;
    public enum XpDropType
    {
        OnHit,
        Shared,
        Single
    }
    public override void OnStartServer()
    {
        damageDealt = new Dictionary<GameObject, int>();
        playerCache = new Dictionary<GameObject, PlayerStats>();
        stats = GetComponent<MobStats>();
        combat = GetComponent<MobCombat>();
        drops = GetComponent<MobDrops>();
        setup = true;
    }

    public void ReceiveDamage(GameObject attacker, int damage)
    {
        // A hit while out of combat begins a new fight, so earlier attackers' totals are dropped.
        if (!combat.InCombat)
        {
            damageDealt = new Dictionary<GameObject, int>(); //Set up a dictionary of players and how much damage they have done
            playerCache = new Dictionary<GameObject, PlayerStats>();
        }
        if (damageDealt.ContainsKey(attacker)) //Clamp damage dealt between 0 and the mobs max hp
        {
            int oldDamage = damageDealt[attacker];
            oldDamage += damage;
            // The cap applies per attacker, so several players' totals can add up to more than max
            // HP.
            oldDamage = Mathf.Clamp(oldDamage, 0, stats.maxHp);
            damageDealt[attacker] = oldDamage;
        }
        else
        {
            playerCache.Add(attacker, attacker.GetComponent<PlayerStats>());
            damageDealt.Add(attacker, Mathf.Clamp(damage, 0, stats.maxHp));
        }
        // XP on hit uses this hit's raw damage, not the clamped total.
        playerCache[attacker].ReceiveXp(CalculateXPOnHit(playerCache[attacker], damage), transform.position);
    }

    public XpDropType xpDropType;
    public void GiveXP() //Once the mob dies, what type of XP gain is it
    {
        switch (xpDropType)
        {
            // Same award as Single: the full xpOnKill to the top damager.
            case XpDropType.OnHit:
                var xpDatas = HighestDamage(damageDealt); //only award xp to the player with the highest damage
                if (xpDatas.Key != null)
                {
                    xpDatas.Key.GetComponent<PlayerStats>().ReceiveXp(xpOnKill, transform.position);
                }
                break;
            case XpDropType.Single:
                var xpData = HighestDamage(damageDealt); //only award xp to the player with the highest damage
                if (xpData.Key != null)
                {
                    xpData.Key.GetComponent<PlayerStats>().ReceiveXp(xpOnKill, transform.position);
                }
                break;
            case XpDropType.Shared:
                foreach (var xpInfo in damageDealt) //Split xp between players based on how much damage the player did
                {
                    // Skips attackers whose objects have been destroyed since their hit.
                    if (xpInfo.Key != null)
                    {
                        PlayerStats player = xpInfo.Key.GetComponent<PlayerStats>();
                        // E.g. 50 damage on a 200 HP mob with xpOnKill 5 gives 0.25 * 5 = 1.25,
                        // truncated to 1; because totals are capped, no player gets more than
                        // xpOnKill.
                        float damagePercent = (float)xpInfo.Value / stats.maxHp;
                        player.ReceiveXp((int)(damagePercent * xpOnKill), transform.position);
                    }
                }
                break;
        }
    }

    private KeyValuePair<GameObject, int> HighestDamage(Dictionary<GameObject, int> damages)
    {
        // Starts from the first entry and replaces it only on a strictly larger value, so ties go
        // to the earliest entry in enumeration order.
        KeyValuePair<GameObject, int> highest = damages.First();
        foreach (var i in damages)
        {
            if (i.Value > highest.Value)
            {
                highest = i;
            }
        }
        return highest;
    }

    private int CalculateXPOnHit(PlayerStats player, int damage)
    {
        // Players more than 10 levels away from the mob get no XP.
        int levelDiff = Mathf.Abs(player.currentLevel - stats.level);
        if (levelDiff > 10)
        {
            return 0;
        }
        levelDiff = Mathf.Abs(levelDiff);
        if (levelDiff == 0)
        {
            levelDiff = 1;
        }
        // Integer division runs left to right: 50 damage at levels 12 and 10 gives 50 / 2 / 5 = 5,
        // and equal levels count as a difference of 1, giving 10.
        int xpToGain = damage / levelDiff / 5;
        // Within range, every hit earns at least 1 XP.
        if (xpToGain == 0)
        {
            xpToGain = 1;
        }
        return xpToGain;
    }
}
