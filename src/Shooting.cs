/*
 * Fires projectiles for the player it sits on. On the server ShootProjectile launches the server's
 * copy and tells every client with a ProjectileSpawnMessage, marking the owner's own; each client
 * shows a copy unless it shares the server's, and on the ProjectileDestroyMessage removes it and
 * plays the hit's sound. The client's handlers are registered when the player starts on a client.
 */
using Mirror;
using System;
using UnityEngine;

public class Shooting : NetworkBehaviour
{
    [SerializeField]
    private GameObject projectilePrefab;
    [SerializeField]
    private AudioSource enemyHitSound;
    [SerializeField]
    private AudioSource playerHitSound;

    public override void OnStartClient()
    {
        NetworkClient.RegisterHandler<ProjectileSpawnMessage>(OnProjectileSpawn);
        NetworkClient.RegisterHandler<ProjectileDestroyMessage>(OnProjectileDestroy);
    }

    public void ShootProjectile(Vector2 position, Vector2 direction, float speed, float timeAlive, int damage, Projectile.HitFlags hitFlags, NetworkConnection owner)
    {
        Vector2 velocity = direction.normalized * speed;
        float rotation = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
        Guid id = Guid.NewGuid();
        Instantiate(projectilePrefab, position, Quaternion.Euler(0f, 0f, rotation)).GetComponent<Projectile>().Launch(id, velocity, timeAlive, damage, hitFlags, gameObject);
        foreach (NetworkConnection conn in NetworkServer.connections.Values)
        {
            conn.Send(new ProjectileSpawnMessage
            {
                projGUID = id,
                position = position,
                velocity = velocity,
                rotation = rotation,
                timeAlive = timeAlive,
                isRecievers = conn == owner,
            });
        }
    }

    private void OnProjectileSpawn(NetworkConnection conn, ProjectileSpawnMessage message)
    {
        if (Projectile.Find(message.projGUID) == null)
        {
            Instantiate(projectilePrefab, message.position, Quaternion.Euler(0f, 0f, message.rotation)).GetComponent<Projectile>()
                .Launch(message.projGUID, message.velocity, message.timeAlive);
        }
    }

    private void OnProjectileDestroy(NetworkConnection conn, ProjectileDestroyMessage message)
    {
        Projectile projectile = Projectile.Find(message.id);
        if (projectile != null)
        {
            Destroy(projectile.gameObject);
        }
        if (message.hitType == Projectile.AudioType.Enemy)
        {
            enemyHitSound.Play();
        }
        else if (message.hitType == Projectile.AudioType.Player)
        {
            playerHitSound.Play();
        }
    }
}
