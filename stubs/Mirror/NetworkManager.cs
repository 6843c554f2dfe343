// Stand-in for the Mirror networking library's NetworkManager and NetworkAuthenticator: starts the
// server, the host and the client in this process, runs the authenticator's flow and spawns the
// player it asks for. Its LateUpdate is the network update that delivers what was sent.
using UnityEngine;
using UnityEngine.Events;

namespace Mirror
{
    public enum SceneOperation { Normal }

    public abstract class NetworkAuthenticator : MonoBehaviour
    {
        public UnityEvent<NetworkConnection> OnServerAuthenticated = new UnityEvent<NetworkConnection>();
        public UnityEvent<NetworkConnection> OnClientAuthenticated = new UnityEvent<NetworkConnection>();

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public abstract void OnServerAuthenticate(NetworkConnection conn);
        public abstract void OnClientAuthenticate(NetworkConnection conn);
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        public NetworkAuthenticator authenticator;
        int nextConnectionId = 1;

        public static NetworkManager singleton { get; private set; }

        public virtual void OnValidate() { }

        public virtual void Awake()
        {
            singleton = this;
            authenticator?.OnServerAuthenticated.AddListener(OnServerAuthenticated);
            authenticator?.OnClientAuthenticated.AddListener(OnClientAuthenticated);
        }

        public virtual void Start() { }
        public virtual void LateUpdate() => NetworkServer.Update();
        public virtual void OnDestroy() => NetworkServer.Shutdown();
        public virtual void ConfigureServerFrameRate() { }
        public virtual void OnApplicationQuit() { }
        /// <summary>
        /// Empty here, unlike Mirror, which loads the new scene on the server and has clients
        /// follow.
        /// </summary>
        public virtual void ServerChangeScene(string newSceneName) { }

        public void StartServer()
        {
            NetworkServer.active = true;
            ConfigureServerFrameRate();
            authenticator?.OnStartServer();
            OnStartServer();
            foreach (NetworkIdentity identity in Engine.Live<NetworkIdentity>())
            {
                NetworkServer.Spawn(identity.gameObject);
            }
        }

        public virtual void StartHost()
        {
            StartServer();
            Connect(0);
            OnStartHost();
        }

        public void StartClient() => Connect(nextConnectionId++);

        /// <summary>The client has one connection: a new one ends the last, unless that is the host's own.</summary>
        void Connect(int connectionId)
        {
            if (NetworkClient.connection != null && !NetworkClient.isLocalClient) NetworkClient.connection.Disconnect();
            NetworkConnection client = new NetworkConnection(connectionId, true);
            NetworkClient.connection = client;
            NetworkClient.active = true;
            authenticator?.OnStartClient();
            OnStartClient();
            // Only a server in this same process can be joined: with none, the client disconnects
            // at once, where Mirror would connect to an address over its transport.
            if (!NetworkServer.active)
            {
                client.Disconnect();
                return;
            }
            NetworkConnection server = new NetworkConnection(connectionId, false) { peer = client };
            client.peer = server;
            NetworkServer.connections[connectionId] = server;
            NetworkServer.Post(() =>
            {
                if (!server.open) return;
                if (authenticator) authenticator.OnServerAuthenticate(server);
                else OnServerAuthenticated(server);
                if (authenticator) authenticator.OnClientAuthenticate(client);
                else OnClientAuthenticated(client);
            });
        }

        public void StopClient()
        {
            NetworkConnection conn = NetworkClient.connection;
            NetworkClient.connection = null;
            NetworkClient.active = ClientScene.ready = false;
            conn?.Disconnect();
            OnStopClient();
        }

        void OnServerAuthenticated(NetworkConnection conn)
        {
            conn.isAuthenticated = true;
            OnServerConnect(conn);
        }

        void OnClientAuthenticated(NetworkConnection conn)
        {
            conn.isAuthenticated = true;
            OnClientConnect(conn);
        }

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerReady(NetworkConnection conn) => NetworkServer.SetClientReady(conn);
        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayerForConnection(conn);
        public virtual void OnServerAddPlayer(NetworkConnection conn) => NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab));
        public virtual void OnServerRemovePlayer(NetworkConnection conn, NetworkIdentity player) { }
        public virtual void OnServerError(NetworkConnection conn, int errorCode) { }
        public virtual void OnServerChangeScene(string newSceneName) { }
        public virtual void OnServerSceneChanged(string sceneName) { }

        public virtual void OnClientConnect(NetworkConnection conn)
        {
            if (!ClientScene.ready) ClientScene.Ready(conn);
            // Always asks for a player, where Mirror's default does so only when autoCreatePlayer
            // is set.
            ClientScene.AddPlayer(conn);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn) => StopClient();
        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
        public virtual void OnClientNotReady(NetworkConnection conn) { }
        public virtual void OnClientChangeScene(string newSceneName, SceneOperation sceneOperation, bool customHandling) { }
        public virtual void OnClientSceneChanged(NetworkConnection conn) { }
        public virtual void OnStartHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopServer() { }
        public virtual void OnStopClient() { }
        public virtual void OnStopHost() { }
    }
}
