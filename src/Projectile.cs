/*
 * A shot. It flies straight at its velocity. The server's copy, launched by Shooting, checks what it
 * touches: under Enemies a mob that is not dead, under Players a player that is not dead, not
 * invulnerable and not the shooter. A hit deals the damage and ends it, as does its lifetime running
 * out; the end is sent to every client. A client's copy only shows the shot until that message.
 */
using Mirror;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [Flags]
    public enum HitFlags
    {
        Enemies = 1,
        Players = 2,
    }

    public enum AudioType
    {
        None,
        Enemy,
        Player,
    }

    private static Dictionary<Guid, Projectile> live = new Dictionary<Guid, Projectile>();

    [SerializeField]
    private float lifetime = 1f;
    [SerializeField]
    private Vector2 size = new Vector2(0.25f, 0.25f);

    private Guid id;
    private Vector2 velocity;
    private float timeAlive;
    private int damage;
    private HitFlags hitFlags;
    private GameObject shooter;

    public static Projectile Find(Guid id)
    {
        live.TryGetValue(id, out Projectile projectile);
        return projectile;
    }

    /// <summary>Sets the shot going; a shooter makes it the server's copy, which deals the hits.</summary>
    public void Launch(Guid id, Vector2 velocity, float timeAlive, int damage = 0, HitFlags hitFlags = 0, GameObject shooter = null)
    {
        this.id = id;
        this.velocity = velocity;
        this.timeAlive = timeAlive;
        this.damage = damage;
        this.hitFlags = hitFlags;
        this.shooter = shooter;
        live[id] = this;
    }

    private void FixedUpdate()
    {
        transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
        timeAlive += Time.fixedDeltaTime;
        if (shooter == null)
        {
            return;
        }
        foreach (Collider2D hit in Physics2D.OverlapBoxAll(transform.position, size, 0))
        {
            if (hitFlags.HasFlag(HitFlags.Enemies) && hit.TryGetComponent(out MobCombat mob) && !mob.IsDead)
            {
                mob.TakeDamage(shooter, damage);
                End(AudioType.Enemy);
                return;
            }
            if (hitFlags.HasFlag(HitFlags.Players) && hit.TryGetComponent(out PlayerCombat player) && !player.IsDead && !player.IsInvulnerable && player.gameObject != shooter)
            {
                player.TakeDamage(shooter, damage);
                End(AudioType.Player);
                return;
            }
        }
        if (timeAlive >= lifetime)
        {
            End(AudioType.None);
        }
    }

    private void End(AudioType hitType)
    {
        NetworkServer.SendToAll(new ProjectileDestroyMessage { id = id, hitPos = transform.position, hitNormal = -velocity.normalized, hitType = hitType });
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        live.Remove(id);
    }
}
