/*
 * Tests registration and login against a server started in the same scene. Accounts live in the
 * MongoDB store and outlast a Game, so each test uses a fresh random name. The tests cover the
 * stored hash and salt, the popups for each refusal, and the client's give-up when no server
 * answers.
 */
using Mirror;
using MongoDB.Bson;
using System;
using System.Reflection;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// Eight hex digits of a GUID; the "N" format has no hyphens.
    /// </summary>
    internal static string NewName() => "user" + Guid.NewGuid().ToString("N").Substring(0, 8);

    [Fact]
    public void RegisteringThenLoggingInSpawnsThePlayerUnderTheAccountName()
    {
        Game game = new Game();
        string name = NewName();
        // Starts the server in this scene, and Register then clicks Client to connect to it.
        game.Run("click Server");
        game.Register(name, "secret");
        Assert.Contains("LoginCanvas/Popup/Label: Account created successfully, click to return to login.", game.Show());
        BsonDocument account = MongoDBConnector.Instance.FindDocument<BsonDocument>("accounts", new BsonDocument("name", name));
        Assert.True(account.Contains("hash") && account.Contains("salt"));
        // The stored account keeps a hash and a salt, and the plain password appears nowhere in
        // its JSON.
        Assert.DoesNotContain("secret", account.ToJson());

        string screen = game.Run("click Popup", "show");
        Assert.Contains("LoginCanvas/ClientPanel/Login/Label: Login", screen);
        Assert.DoesNotContain("LoginCanvas/Popup", screen);

        game.Login(name, "secret");
        Assert.Contains($"player {name} at (0.00, 0.00) HP 100/100 MP 50/50 XP 0/20 level 1, name tag \"{name}\", local", game.Show());
        Assert.Contains($"PlayerCanvas/Container/Portrait/Name: {name}", game.Show());
    }

    [Fact]
    public void ATakenNameAWrongPasswordAndAnUnknownNameShowTheReasonAndEndTheConnection()
    {
        Game game = new Game();
        string name = NewName();
        game.Run("click Server");
        game.Register(name, "secret");

        game.Register(name, "other");
        Assert.Contains("LoginCanvas/Popup/Label: Username already taken, click to return to login.", game.Show());
        game.Login(name, "wrong");
        Assert.Contains("LoginCanvas/Popup/Label: Wrong password, click to return to login.", game.Show());
        game.Login(NewName(), "secret");
        Assert.Contains("LoginCanvas/Popup/Label: Account not found, click to return to login.", game.Show());

        // After the three refusals, no connection, client or player is left.
        Assert.Empty(NetworkServer.connections);
        Assert.False(NetworkClient.active);
        Assert.Empty(Game.All<PlayerName>());
        Assert.Contains("LoginCanvas/LoginPanel/lUsername: input \"\"", game.Show());
    }

    [Fact]
    public void WithNoServerTheClientGivesUpAfterItsFiveSecondWait()
    {
        string name = NewName();
        // Registers in a first scene; the second Game rebuilds the scene without a server, while
        // the account stays in the database.
        Game first = new Game();
        first.Run("click Server");
        first.Register(name, "secret");

        Game game = new Game();
        LoginScreen login = Game.Find<LoginScreen>();
        // Reflection reads the private flag that LoginScreen keeps while a network operation is
        // pending.
        FieldInfo waiting = typeof(LoginScreen).GetField("doingNetworkOperation", BindingFlags.Instance | BindingFlags.NonPublic);
        game.Run("click Client", "click Login", $"type lUsername {name}", "type lPassword secret", "click ConnectToServer", "wait 5");
        Assert.False(NetworkClient.active);
        // At 5 s the client is inactive but still waiting, and the flag is cleared by 5.5 s.
        Assert.True((bool)waiting.GetValue(login));
        game.Run("wait 0.5");
        Assert.False((bool)waiting.GetValue(login));

        // The login fields are still filled, so starting a server and reconnecting logs in the
        // registered name.
        game.Run("click Server", "click ConnectToServer", "wait 1");
        Assert.Equal(name, Game.Find<PlayerName>().playerName);
    }
}
