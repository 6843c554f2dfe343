/*
 * Server-side player damage handling. TakeDamage ignores dead players, stops any stored damage
 * routine and starts a new one. That routine lowers HP, sends the flash and damage-number effects
 * to clients and triggers the hit animation. Components are cached in OnStartServer, so these
 * members rely on it having run.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

[RequireComponent(typeof(PlayerStats), typeof(PlayerEffects), typeof(NetworkAnimator))]
[RequireComponent(typeof(PlayerMovement))]
public class PlayerCombat : NetworkBehaviour
{
    private PlayerStats stats;
    private PlayerEffects effects;
    private PlayerMovement movement;
    private NetworkAnimator anim;
    public bool OverUI;
    private Coroutine damageRoutine;
    public bool CanAttack { get; set; } = true;
    public bool IsDead => stats.IsDead;
    /// <summary>
    /// Dashing makes the player count as invulnerable.
    /// </summary>
    public bool IsInvulnerable => movement.dashing;
    public override void OnStartServer()
    {
        stats = GetComponent<PlayerStats>();
        effects = GetComponent<PlayerEffects>();
        anim = GetComponent<NetworkAnimator>();
        movement = GetComponent<PlayerMovement>();
    }

    public void TakeDamage(GameObject attacker, int damage)
    {
        if (stats.IsDead) return;
        damageRoutine.StopCoroutineIfRunning(this);
        StartCoroutine(DamageRoutine(attacker, damage));
    }

    public IEnumerator DamageRoutine(GameObject attacker, int damage)
    {
        stats.currentHp -= damage;
        effects.RpcFlash();
        effects.RpcDamageIndicator(damage);
        anim.SetTrigger("Hit");
        // The 0.2 second wait does not change HP; it only keeps the routine alive briefly after
        // the hit.
        yield return new WaitForSeconds(0.2f);
    }
}
