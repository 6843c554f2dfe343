/*
 * End-to-end xUnit checks that drive a fresh Game through scripted commands such as clicks, key
 * holds, waits, mouse moves and pointer events, then read the result from Game.Show text or from
 * live components. Each test builds its own Game, usually starts as Host or Server first, and only
 * then looks up objects with Game.Find or Game.All. Private fields such as PixelBoy.h and
 * DHAuth.serverKeys are read by reflection, so renaming them breaks these tests.
 */
using Mirror;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorldTests
{
    [Fact]
    public void TheTitleMenuShowsOnePanelAtATime()
    {
        // Only the Main panel is visible at start; each later click must hide the previous panel,
        // checked by its path no longer appearing.
        Game game = new Game();
        string screen = game.Show();
        Assert.Contains("LoginCanvas/Main/Host/Label: Host", screen);
        Assert.DoesNotContain("ClientPanel", screen);
        screen = game.Run("click Client", "show");
        Assert.Contains("LoginCanvas/ClientPanel/Register/Label: Register", screen);
        Assert.DoesNotContain("LoginCanvas/Main", screen);
        screen = game.Run("click Login", "show");
        Assert.Contains("LoginCanvas/LoginPanel/lPassword: input \"\"", screen);
        Assert.DoesNotContain("ClientPanel", screen);
        screen = game.Run("click Register", "show");
        Assert.Contains("LoginCanvas/RegisterPanel/RegisterAccount/Label: Create account", screen);
        Assert.DoesNotContain("LoginPanel", screen);
    }

    [Fact]
    public void TheHostsPlayerSpawnsWithItsStats25SlotsAndTheStartingWeapon()
    {
        Game game = new Game();
        string screen = game.Run("click Host", "wait 0.5", "key I", "show");
        Assert.Contains("player Host at (0.00, 0.00) HP 100/100 MP 50/50 XP 0/20 level 1, name tag \"Host\", local", screen);
        Assert.Contains("PlayerCanvas/Container/PlayerWindow/HP: 100/100", screen);
        // The 25 is counted from the components, not the text, because empty slots print no Image
        // line.
        Assert.Equal(25, Game.All<InventorySlot>().Count(s => s.windowType == DraggingItem.WindowType.Inventory));
        // The starting weapon can be any of the three, so a regex is used; slot 1 staying empty
        // proves only one item was given.
        Assert.Matches(@"Inventory/Slots/Slot0/Image: \[(Sword|Bow|Staff)\]", screen);
        Assert.DoesNotContain("Slots/Slot1/Image", screen);
        Assert.DoesNotContain("LoginCanvas", screen);
    }

    [Fact]
    public void ADedicatedServerSpawnsMobsUpToTheCapThatWanderNearTheirSpawner()
    {
        Game game = new Game();
        // The 8-second wait gives every spawner time to reach its cap; a dedicated server must
        // spawn no player at all.
        game.Run("click Server", "wait 8");
        MobSpawner[] spawners = Game.All<MobSpawner>();
        MobStats[] mobs = Game.All<MobStats>();
        Assert.Empty(Game.All<PlayerStats>());
        Assert.Equal(6, mobs.Length);
        Assert.All(spawners, s => Assert.Equal(s.maxMobsSpawned, s.curMobsSpawned));
        Vector2[] before = mobs.Select(m => (Vector2)m.transform.position).ToArray();

        game.Run("wait 4");
        // A later 4-second wait must move at least one mob. Each mob must also stay within twice
        // the roam radius of its nearest spawner, and spawners[0] supplies that radius for all of
        // them.
        Assert.Contains(mobs, m => (Vector2)m.transform.position != before[System.Array.IndexOf(mobs, m)]);
        Assert.All(mobs, m => Assert.True(spawners.Min(s => Vector2.Distance(s.transform.position, m.transform.position)) < 2 * spawners[0].roamRadius));
    }

    [Fact]
    public void ThePlayerMovesWithTheAxesDashesWithItsLeewayAndStandsStillWhileTypingInChat()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5", "hold D 60");
        Transform player = Game.Find<PlayerMovement>().transform;
        // Holding D moves only along x. The later 30-count A hold is asserted at 2.5 units, which
        // is half of this 5, so distance grows with the held count.
        Assert.InRange(player.position.x, 4.8f, 5.2f);
        Assert.Equal(0, player.position.y);

        PlayerMovement movement = player.GetComponent<PlayerMovement>();
        // A dash input followed by movement within 0.1 s still counts as a dash. Waiting 0.3 s
        // before moving, as in the next step, falls outside that leeway.
        game.Run("button 1 down", "button 1 up", "wait 0.1", "hold W 5");
        Assert.True(movement.dashing);
        Assert.Contains(", dashing", game.Show());
        game.Run("wait 1");
        Assert.False(movement.dashing);

        game.Run("button 1 down", "button 1 up", "wait 0.3", "hold W 5");
        Assert.False(movement.dashing);

        Vector3 at = player.position;
        // While the chat field has focus, movement keys are ignored. After unfocus the same hold
        // moves the player again.
        game.Run("type chat hello", "hold A 30");
        Assert.Equal(at, player.position);
        game.Run("unfocus", "hold A 30");
        Assert.InRange(player.position.x, at.x - 2.6f, at.x - 2.4f);
    }

    [Fact]
    public void TheStatsTextsAndBarsFollowHpMpXpAndLevel()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5");
        PlayerStats stats = Game.Find<PlayerStats>();
        // Traced values: 60 damage leaves 100 - 60 = 40 HP, a 0.40 bar. 45 XP against the level 1
        // threshold of 20 leaves 25 XP at level 2, with a new threshold of 40. That gives an XP
        // fill of 25/40 = 0.625, printed as 0.62, and an MP fill of 25/50 = 0.50.
        stats.GetComponent<PlayerCombat>().TakeDamage(stats.gameObject, 60);
        stats.currentMp = 25;
        stats.ReceiveXp(45);
        string screen = game.Run("wait 0.1", "show");
        foreach (string line in new[] { "Portrait/HP: 40", "Portrait/HPBar: fill 0.40", "Portrait/MP: 25", "Portrait/XP: 25", "Portrait/Level: 2",
            "PlayerWindow/HP: 40/100", "PlayerWindow/MP: 25/50", "PlayerWindow/XP: 25/40", "PlayerWindow/XPFill: fill 0.62", "PlayerWindow/MPFill: fill 0.50" })
        {
            Assert.Contains("PlayerCanvas/Container/" + line, screen);
        }
    }

    [Fact]
    public void TheCameraFollowsTheLocalPlayerAndItsRigTurnsAndZooms()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5", "hold D 30", "wait 0.5");
        Transform player = Game.Find<PlayerMovement>().transform, rig = GameObject.FindGameObjectWithTag("CameraRotator").transform;
        // The camera must match the player's x to 3 decimals, while the rotator rig only needs to
        // match to 1.
        Assert.Equal(player.position.x, Camera.main.transform.position.x, 3);
        Assert.Equal(player.position.x, rig.position.x, 1);

        Quaternion turn = rig.localRotation;
        // Dragging with the right button (button 2) across 400 pixels must turn the rig. Scrolling
        // then lowers its child until it settles at 1.72.
        game.Run("mouse 300 180", "button 2 down", "mouse 500 180", "mouse 700 180", "button 2 up");
        Assert.NotEqual(turn.y, rig.localRotation.y);

        float height = rig.GetChild(0).localPosition.y;
        game.Run("scroll 5", "wait 2");
        Assert.True(rig.GetChild(0).localPosition.y < height);
        Assert.Equal(1.72f, rig.GetChild(0).localPosition.y, 2);
    }

    [Fact]
    public void TheScreenHelpersSnapToPixelsSizeTheBufferFilterFontsAndFadeIndicators()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5");
        Transform player = Game.Find<PlayerMovement>().transform;
        // At x = 1.03 the Snap child must sit at -0.03, which cancels the part beyond the whole
        // unit.
        player.position = new Vector3(1.03f, 0);
        game.Run("wait 0.1");
        Assert.Equal(-0.03f, player.Find("Snap").localPosition.x, 3);

        PixelBoy pixelBoy = Game.Find<PixelBoy>();
        Assert.Equal(405, typeof(PixelBoy).GetField("h", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pixelBoy));
        Assert.Equal(FilterMode.Point, Game.Find<FontFix>().fonts[0].material.mainTexture.filterMode);

        player.GetComponent<PlayerCombat>().TakeDamage(player.gameObject, 5);
        game.Run("wait 0.5");
        // Half a second after the hit, the indicator is at half alpha. By 1.1 s it is gone.
        Assert.Matches(@"indicator -5HP at .* alpha 0\.5", game.Show());
        game.Run("wait 0.6");
        Assert.Empty(Game.All<Indicator>());
    }

    [Fact]
    public void ButtonsPressDownWindowsDragByTheirTitleStripAndTheCursorChangesOverThem()
    {
        Game game = new Game();
        game.Run("click Host", "wait 0.5", "key I");
        Transform label = GameObject.FindObjectOfType<DraggableUI>().transform.Find("CloseInventory/Label");
        game.Run("pointer down PlayerCanvas/Container/Inventory/CloseInventory");
        // Pressing the close button lowers its label by 1/16 of a unit, and releasing it restores
        // the label.
        Assert.Equal(-1 / 16f, label.localPosition.y, 4);
        game.Run("pointer up PlayerCanvas/Container/Inventory/CloseInventory");
        Assert.Equal(0, label.localPosition.y, 4);

        Assert.Contains("Cursor/Image: [Pointer]", game.Run("pointer enter PlayerCanvas/Container/ChatWindow", "show"));
        game.Run("button 0 down", "button 0 up");
        // A click over a UI window must not fire a projectile.
        Assert.Empty(Game.All<Projectile>());

        RectTransform inventory = (RectTransform)label.parent.parent;
        // A press at y 200 is not on the title strip, so moving the mouse leaves the window where
        // it was. At y 275 the cursor shows Drag, and the same move shifts the window by (-20,
        // -10).
        Assert.Contains("Cursor/Image: [Pointer]", game.Run("mouse 520 200", "pointer enter PlayerCanvas/Container/Inventory", "pointer down PlayerCanvas/Container/Inventory", "mouse 500 190", "show"));
        Assert.Equal(new Vector2(520, 200), inventory.anchoredPosition);
        game.Run("pointer up PlayerCanvas/Container/Inventory");
        Assert.Contains("Cursor/Image: [Drag]", game.Run("mouse 520 275", "show"));
        game.Run("pointer down PlayerCanvas/Container/Inventory", "mouse 500 265", "pointer up PlayerCanvas/Container/Inventory");
        Assert.Equal(new Vector2(500, 190), inventory.anchoredPosition);

        Assert.Contains("Cursor/Image: [Reticle]", game.Run("pointer exit PlayerCanvas", "show"));
        // The cursor is made visible first so that the HideCursor click has a change to show.
        Cursor.visible = true;
        Assert.Contains("cursor hidden", game.Run("click HideCursor", "show"));
    }

    [Fact]
    public void ADisconnectForgetsTheConnectionsKeyAndRemovesItsPlayer()
    {
        Game game = new Game();
        game.Run("click Server");
        game.Register("leaver", "secret");
        game.Register("stayer", "secret");
        var keys = (Dictionary<NetworkConnection, byte[]>)typeof(DHAuth).GetField("serverKeys", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.Find<DHAuth>());
        // Registering accounts leaves no entry in serverKeys; a key is stored only once a login
        // succeeds.
        Assert.Empty(keys);

        game.Login("leaver", "secret");
        PlayerName leaver = Game.Find<PlayerName>();
        Assert.Single(keys);
        game.Login("stayer", "secret");
        // The implicit bool conversion of a Unity object is false once it is destroyed. So after
        // the second login the first player is gone, and the one remaining connection is the only
        // key holder.
        Assert.False(leaver);
        Assert.Equal("stayer", Game.Find<PlayerName>().playerName);
        Assert.Equal(NetworkServer.connections.Values.Single(), keys.Keys.Single());
        Assert.Contains("name tag \"stayer\", local", game.Show());
    }
}
