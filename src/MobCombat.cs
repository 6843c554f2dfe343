/*
 * Applies damage to a mob and runs its death; Setup must be called first to cache the sibling
 * components. Each hit restarts a damage routine, which flags flinching for 0.2 seconds and lowers
 * HP through NetworkcurrentHp. It also fires the flash and damage-number RPCs, reports the
 * attacker to the damage handler and plays Hit. HP at or below zero starts death, which drops
 * items, stops movement, plays Die, fades clients and grants experience. The network object is
 * then destroyed a second later.
 */
using UnityEngine;
using System.Collections;
using Mirror;

public class MobCombat : MonoBehaviour
{
    private MobStats stats;
    private MobMovement movement;

    public bool IsFlinching { get; private set; }
    public bool IsDead { get; private set; }



    public bool InCombat = true;

    private MobDamageHandler experienceDrop;
    MobEffects effects;
    NetworkAnimator anim;
    Coroutine damageRoutine; 

    public void Setup()
    {
        stats = GetComponent<MobStats>();
        anim = GetComponent<NetworkAnimator>();
        movement = GetComponent<MobMovement>();
        effects = GetComponent<MobEffects>();
        experienceDrop = GetComponent<MobDamageHandler>();
    }

    public void TakeDamage(GameObject hitBy, int damage)
    {
        if (IsDead)
        {
            return;
        }

        // Cancelling the previous routine before its 0.2-second wait ends keeps IsFlinching true
        // through rapid hits.
        damageRoutine.StopCoroutineIfRunning(this);
        damageRoutine = StartCoroutine(DamageRoutine(hitBy, damage));
    }

    IEnumerator DamageRoutine(GameObject attacker, int damage)
    {
        
        IsFlinching = true;
        stats.NetworkcurrentHp -= damage;
        effects.RpcFlash();
        effects.RpcDamageIndicator(damage);
        experienceDrop.ReceiveDamage(attacker, damage);

        anim.SetTrigger("Hit");

        if (stats.currentHp <= 0)
        {
            StartCoroutine(Die());
        }



        yield return new WaitForSeconds(.2f);
        IsFlinching = false;
    }
    IEnumerator Die()
    {
        GetComponent<MobDrops>().DropItems();
        anim.SetTrigger("Die");
        movement.StopMovement();
        IsDead = true;

        effects.RpcDie();

        experienceDrop.GiveXP();

        yield return new WaitForSeconds(1);
        NetworkServer.Destroy(gameObject);
    }
}
