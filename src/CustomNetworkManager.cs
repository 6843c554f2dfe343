/*
 * Customises Mirror's NetworkManager around a DHAuth authenticator. Awake caches the configured
 * authenticator cast to DHAuth. The server-side disconnect hook passes the departing connection to
 * it before base cleanup. Stopping the client clears its HasDH flag, so the login screen's next
 * attempt waits for a new exchange. Most other overrides only forward to the base class. Several
 * have empty bodies and so replace the base behaviour with nothing, including the server
 * scene-change hooks and the client error and not-ready hooks; on a client scene change it only
 * marks the client ready.
 */
using Mirror;
using System;
using UnityEngine;

/*
	Documentation: https://mirror-networking.gitbook.io/docs/components/network-manager
	API Reference: https://mirror-networking.com/docs/api/Mirror.NetworkManager.html
*/
public class CustomNetworkManager : NetworkManager
{
    /// <summary>
    /// This is the same instance LoginScreen reaches through the manager's authenticator, so the
    /// HasDH flag cleared in OnStopClient is the flag LoginScreen polls.
    /// </summary>
    private DHAuth auth;

    #region Unity Callbacks

    /// <summary>
    /// Runs on both Server and Client
    /// Networking is NOT initialized when this fires
    /// </summary>
    public override void OnValidate()
    {
        // Like most overrides in this class it only forwards to the base, so behaviour here is
        // Mirror's default unless a body adds more.
        base.OnValidate();
    }

    /// <summary>
    /// Runs on both Server and Client
    /// Networking is NOT initialized when this fires
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        // The as cast leaves auth null when the assigned authenticator is not a DHAuth, and
        // OnServerDisconnect and OnStopClient dereference it, so a DHAuth must be assigned.
        auth = authenticator as DHAuth;
    }

    /// <summary>
    /// Runs on both Server and Client
    /// Networking is NOT initialized when this fires
    /// </summary>
    public override void Start()
    {
        base.Start();
        // Writes through System.Console rather than through print as OnServerConnect does.
        Console.WriteLine("Test out");
    }

    /// <summary>
    /// Runs on both Server and Client
    /// </summary>
    public override void LateUpdate()
    {
        base.LateUpdate();
    }

    /// <summary>
    /// Runs on both Server and Client
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
    }


    /// <summary>
    /// Forwards unchanged, so the server frame rate comes from the base configuration.
    /// </summary>
    public override void ConfigureServerFrameRate()
    {
        base.ConfigureServerFrameRate();
    }

    /// <summary>
    /// Start Host.
    /// <para>Listen and Connect using the configured networkAddress and Transport port.</para>
    /// </summary>
    public override void StartHost()
    {
        // As host, server and local client run in one process; Chat relies on this by reading the
        // local client's connection from NetworkServer.localConnection when both are active.
        base.StartHost();
    }


    public override void OnApplicationQuit()
    {
        base.OnApplicationQuit();
    }

    /// <summary>
    /// This causes the server to switch scenes and sets the networkSceneName.
    /// <para>Clients that connect to this server will automatically switch to this scene. This is called automatically if onlineScene or offlineScene are set, but it can be called from user code to switch scenes again while the game is in progress. This automaticallyloadingScene and calls OnServerSceneChanged on all clients. If you want to go back to the original scene, call ServerChangeScene again with the original scene name.</para>
    /// </summary>
    /// <param name="newSceneName"></param>
    public override void ServerChangeScene(string newSceneName)
    {
        // Forwards unchanged; OnServerChangeScene and OnServerSceneChanged below have empty
        // bodies, so nothing extra runs before or after the server loads the scene.
        base.ServerChangeScene(newSceneName);
    }

    /// <summary>
    /// Called on the server when a new client connects.
    /// <para>Unity calls this on the Server when a Client connects to the Server. Use an override to tell the NetworkManager what to do when a client connects to the server.</para>
    /// </summary>
    /// <param name="conn">Connection from client.</param>
    public override void OnServerConnect(NetworkConnection conn)
    {
        // Logs only; base.OnServerConnect is not called, so a new connection triggers no other
        // server-side work from this class.
        print("Client Connected");
        // Prints the connection's isAuthenticated state as it stands at connect time.
        print(conn.isAuthenticated);
    }

    /// <summary>
    /// Called on server when client is ready.
    /// <para>The default implementation of this function calls NetworkServer.SetClientReady() to continue the network setup process.</para>
    /// </summary>
    /// <param name="conn">Connection from client.</param>
    public override void OnServerReady(NetworkConnection conn)
    {
        // Keep the base call: it marks the connection ready, and a connection that is never ready
        // receives no spawned objects.
        base.OnServerReady(conn);
    }

    /// <summary>
    /// Called on the server when a client is disconnected.
    /// <para>This is called on the Server when a Client disconnects from the Server. Use an override to decide what should happen when a disconnection is detected.</para>
    /// </summary>
    /// <param name="conn">Connection from client.</param>
    /// 
    public override void OnServerDisconnect(NetworkConnection conn)
    {
        // The authenticator is notified first, before the base destroys the connection's player,
        // so it sees the connection before any base cleanup.
        auth.OnClientDisconnect(conn);
        base.OnServerDisconnect(conn);
    }

    /// <summary>
    /// Called on the server when a client adds a new player with ClientScene.AddPlayer.
    /// <para>The default implementation for this function creates a new player object from the playerPrefab.</para>
    /// </summary>
    /// <param name="conn">Connection from client.</param>
    public override void OnServerAddPlayer(NetworkConnection conn)
    {
        // Nothing else here spawns a player, so without the base call a connection would have no
        // player object.
        base.OnServerAddPlayer(conn);
    }

    /// <summary>
    /// Called on the server when a client removes a player.
    /// <para>The default implementation of this function destroys the connection.playerController game object and calls Destroy() on that object.</para>
    /// </summary>
    /// <param name="conn">Connection from client.</param>
    /// <param name="player">Player GameObject for the connection.</param>
    public override void OnServerRemovePlayer(NetworkConnection conn, NetworkIdentity player)
    {
        base.OnServerRemovePlayer(conn, player);
    }

    /// <summary>
    /// Called on server when transport raises an exception.
    /// <para>NetworkConnection may be null.</para>
    /// </summary>
    /// <param name="conn">Connection of the client...may be null</param>
    /// <param name="errorCode">Error code.</param>
    public override void OnServerError(NetworkConnection conn, int errorCode)
    {
    }

    /// <summary>
    /// Called on the server when a scene is completed loaded, when the scene load was initiated by the server.
    /// <para>Scene changes can cause player objects to be destroyed. The default implementation of OnServerSceneChanged in the NetworkManager is to add a player object for the connection if no player object exists.</para>
    /// </summary>
    /// <param name="sceneName">The name of the new scene.</param>
    public override void OnServerChangeScene(string newSceneName)
    {
    }

    /// <summary>
    /// Called on the server when a scene is completed loaded, when the scene load was initiated by the server with ServerChangeScene().
    /// <para>Scene changes can cause player objects to be destroyed. The default implementation of OnServerSceneChanged in the NetworkManager is to add a player object for the connection if no player object exists.</para>
    /// </summary>
    /// <param name="sceneName">The name of the new scene.</param>
    public override void OnServerSceneChanged(string sceneName)
    {
    }

    /// <summary>
    /// Called on client when connected to a server.
    /// <para>The default implementation of this function sets the client as ready and adds a player. Override the function to dictate what happens when the client connects.</para>
    /// </summary>
    public override void OnClientConnect(NetworkConnection conn)
    {
        // The player request the base sends here is what reaches OnServerAddPlayer on the server.
        base.OnClientConnect(conn);
    }

    /// <summary>
    /// Called on clients when disconnected from a server.
    /// <para>This is called on the client when it disconnects from the server. Override this function to decide what happens when the client disconnects.</para>
    /// </summary>
    public override void OnClientDisconnect(NetworkConnection conn)
    {
        // The base stops the client, which reaches OnStopClient below and clears the
        // authenticator's HasDH flag.
        base.OnClientDisconnect(conn);
    }

    /// <summary>
    /// Called on clients when a network error occurs.
    /// </summary>
    /// <param name="conn">Connection to a server.</param>
    /// <param name="errorCode">Error code.</param>
    public override void OnClientError(NetworkConnection conn, int errorCode)
    {
    }

    /// <summary>
    /// Called on clients when a servers tells the client it is no longer ready.
    /// <para>This is commonly used when switching scenes.</para>
    /// </summary>
    public override void OnClientNotReady(NetworkConnection conn)
    {
    }

    /// <summary>
    /// Called from ClientChangeScene immediately before SceneManager.LoadSceneAsync is executed
    /// <para>This allows client to do work / cleanup / prep before the scene changes.</para>
    /// </summary>
    /// <param name="newSceneName">Name of the scene that's about to be loaded</param>
    /// <param name="sceneOperation">Scene operation that's about to happen</param>
    /// <param name="customHandling">true to indicate that scene loading will be handled through overrides</param>
    public override void OnClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling)
    {
    }

    /// <summary>
    /// Called on clients when a scene has completed loaded, when the scene load was initiated by the server.
    /// <para>Scene changes can cause player objects to be destroyed. The default implementation of OnClientSceneChanged in the NetworkManager is to add a player object for the connection if no player object exists.</para>
    /// </summary>
    public override void OnClientSceneChanged(NetworkConnection conn)
    {
        // always become ready.
        if (!ClientScene.ready)
            ClientScene.Ready(conn);
    }

    #endregion

    #region Start & Stop Callbacks

    // Since there are multiple versions of StartServer, StartClient and StartHost, to reliably customize
    // their functionality, users would need override all the versions. Instead these callbacks are invoked
    // from all versions, so users only need to implement this one case.

    /// <summary>
    /// This is invoked when a host is started.
    /// <para>StartHost has multiple signatures, but they all cause this hook to be called.</para>
    /// </summary>
    public override void OnStartHost()
    {
    }

    /// <summary>
    /// This is invoked when a server is started - including when a host is started.
    /// <para>StartServer has multiple signatures, but they all cause this hook to be called.</para>
    /// </summary>
    public override void OnStartServer()
    {
    }

    /// <summary>
    /// This is invoked when the client is started.
    /// </summary>
    public override void OnStartClient()
    {
        base.OnStartClient();
    }

    /// <summary>
    /// This is called when a server is stopped - including when a host is stopped.
    /// </summary>
    public override void OnStopServer()
    {
    }

    /// <summary>
    /// This is called when a client is stopped.
    /// </summary>
    public override void OnStopClient()
    {
        // Cleared on every client stop, including the stop LoginScreen triggers after its wait
        // times out, so the next login or register attempt waits for a fresh exchange instead of
        // seeing a stale true.
        auth.HasDH = false;
    }

    /// <summary>
    /// This is called when a host is stopped.
    /// </summary>
    public override void OnStopHost()
    {
    }

    #endregion
}
