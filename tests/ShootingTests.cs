/*
 * Tests aiming and shooting on a host: the weapon's stepped turn, the fire rate while the button
 * is held, damage, XP, loot and respawn, a miss's lifetime, and shots flagged to hit players.
 */
using Mirror;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShootingTests
{
    /// <summary>
    /// Takes the mob nearest the origin, stops its movement and puts it at (3, 1), so a shot aimed
    /// there hits it.
    /// </summary>
    static MobStats StillMob()
    {
        MobStats mob = Game.All<MobStats>().OrderBy(m => ((Vector2)m.transform.position).magnitude).First();
        mob.GetComponent<MobMovement>().StopMovement();
        mob.transform.position = new Vector3(3, 1);
        return mob;
    }

    [Fact]
    public void TheWeaponTurnsToThePointerInStepsAndHoldingTheButtonShootsOnceACooldown()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5");
        Transform player = Game.Find<PlayerShooting>().transform;
        game.Aim(new Vector2(System.MathF.Cos(30 * Mathf.Deg2Rad), System.MathF.Sin(30 * Mathf.Deg2Rad)));
        // 30° lies between steps of 22.5° and 33.75°, and the weapon shows 33.75°, which is the
        // nearer step when steps are 11.25° (30 / 11.25 ≈ 2.67, rounded to 3).
        Quaternion weapon = player.Find("WeaponParent").localRotation, expected = Quaternion.Euler(0, 0, 33.75f);
        // For a turn about z alone only z and w are nonzero, so these two components, compared to
        // three places, fix the angle.
        Assert.Equal(expected.z, weapon.z, 3);
        Assert.Equal(expected.w, weapon.w, 3);

        game.Aim(new Vector2(0, 5));
        game.Run("button 0 down", "wait 0.9", "button 0 up");
        // Holding the button for 0.9 s leaves three projectiles.
        Assert.Equal(3, Game.All<Projectile>().Length);
    }

    [Fact]
    public void AShotFromThePlayersInputHitsAMobInItsPath()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5");
        MobStats mob = StillMob();
        game.Aim(mob.transform.position);
        game.Run("button 0 down", "wait 0.2", "button 0 up", "wait 0.5");

        // One hit takes the mob from 25 to 20 HP, and the player gains 1 XP.
        Assert.Equal(20, mob.currentHp);
        string screen = game.Show();
        Assert.Contains($"mob at {(Vector2)mob.transform.position} HP 20/25 bar 0.81", screen);
        Assert.Contains("indicator -5HP", screen);
        Assert.Contains("XP 1/20", screen);
        Assert.Empty(Game.All<Projectile>());
    }

    [Fact]
    public void ShotsUntilTheMobDiesDropLootGiveXpAndTheSpawnerMakesAnother()
    {
        Game game = new Game();
        foreach (MobSpawner spawner in Game.All<MobSpawner>())
        {
            // Every spawner uses mob 5, whose coin drop is fixed at 150; that shows as 50 copper
            // and 1 silver, since 150 = 100 + 50.
            spawner.mobID = 5;
        }
        ItemDrops table = MobHandler.GetMobInfo(5).dropTable;
        table.minCoins = table.maxCoins = 150;
        game.Run("click Host", "wait 6.5");
        Assert.Equal(6, Game.All<MobStats>().Length);
        MobStats mob = StillMob();
        game.Aim(mob.transform.position);
        game.Run("button 0 down", "wait 1.8", "button 0 up", "wait 0.5");

        Assert.True(mob.GetComponent<MobCombat>().IsDead);
        string screen = game.Show();
        Assert.Contains("ground Copper coins x50", screen);
        Assert.Contains("ground Silver coins x1", screen);
        PlayerStats stats = Game.Find<PlayerStats>();
        // The kill lifts the player to level 2 with XP reset to 0.
        Assert.Equal((2, 0), (stats.currentLevel, stats.currentXp));
        Assert.Contains("PlayerCanvas/Container/Portrait/Level: 2", screen);

        game.Run("wait 1");
        Assert.False(mob);
        game.Run("wait 3.2");
        // Within 3.2 s after the body is gone, the spawners are back to six mobs.
        Assert.Equal(6, Game.All<MobStats>().Length);
    }

    [Fact]
    public void AMissEndsAfterItsLifetime()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5");
        game.Aim(new Vector2(0, 5));
        game.Run("button 0 down", "button 0 up");
        Assert.Single(Game.All<Projectile>());
        game.Run("wait 0.9");
        Assert.Single(Game.All<Projectile>());
        game.Run("wait 0.2");
        // A missed shot lives more than 0.9 s and less than 1.1 s.
        Assert.Empty(Game.All<Projectile>());
        Assert.All(Game.All<MobStats>(), m => Assert.Equal(25, m.currentHp));
    }

    [Fact]
    public void AShotThatMayHitPlayersMissesADashingPlayerAndHitsAStandingOne()
    {
        Game game = new Game();
        game.Run("click Host");
        game.Register("shooter", "secret");
        game.Login("shooter", "secret");
        PlayerStats host = Game.All<PlayerStats>().Single(p => p.GetComponent<PlayerName>().playerName == "Host");
        Shooting shooter = Game.All<Shooting>().Single(s => s.GetComponent<PlayerName>().playerName == "shooter");
        // The host stands at (0, 3), straight up from the shot's start at (0, 1).
        host.transform.position = new Vector3(0, 3);

        host.GetComponent<PlayerMovement>().dashing = true;
        shooter.ShootProjectile(new Vector2(0, 1), Vector2.up, 10f, 0, 5, Projectile.HitFlags.Players, shooter.connectionToClient);
        game.Run("wait 0.5");
        Assert.Equal(100, host.currentHp);

        host.GetComponent<PlayerMovement>().dashing = false;
        shooter.ShootProjectile(new Vector2(0, 1), Vector2.up, 10f, 0, 5, Projectile.HitFlags.Players, shooter.connectionToClient);
        game.Run("wait 0.5");
        // The 5 HP lost matches the 5 passed to ShootProjectile, and the shooter takes no damage.
        Assert.Equal(95, host.currentHp);
        Assert.Equal(100, shooter.GetComponent<PlayerStats>().currentHp);
    }
}
