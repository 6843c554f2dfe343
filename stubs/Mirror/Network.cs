// Stand-in for the Mirror networking library's connections, server, client, identities and synced
// state. Server and clients live in this one process and share the spawned objects, as Mirror's
// host mode does; what is sent is delivered on the next network update (NetworkManager.LateUpdate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mirror
{
    public class NetworkConnection
    {
        public readonly int connectionId;
        public object authenticationData;
        public bool isAuthenticated;
        internal NetworkConnection peer;
        internal NetworkIdentity identity;
        internal bool open = true;
        readonly bool toServer;

        internal NetworkConnection(int connectionId, bool toServer)
        {
            this.connectionId = connectionId;
            this.toServer = toServer;
        }

        public void Send<T>(T message) where T : MessageBase
        {
            if (!open || peer == null) return;
            NetworkWriter writer = new NetworkWriter();
            message.Serialize(writer);
            byte[] bytes = writer.ToArray();
            var handlers = toServer ? NetworkServer.handlers : NetworkClient.handlers;
            NetworkConnection to = peer;
            NetworkServer.Post(() =>
            {
                if (handlers.TryGetValue(message.GetType(), out var handler)) handler(to, new NetworkReader(bytes));
            });
        }

        /// <summary>Ends the connection: the server sees OnServerDisconnect and the client OnClientDisconnect.</summary>
        public void Disconnect()
        {
            if (!open) return;
            NetworkConnection client = toServer ? this : peer, server = toServer ? peer : this;
            open = false;
            if (peer != null) peer.open = false;
            NetworkServer.Post(() =>
            {
                if (server != null && NetworkServer.connections.Remove(server.connectionId)) NetworkManager.singleton.OnServerDisconnect(server);
                if (client == NetworkClient.connection) NetworkManager.singleton.OnClientDisconnect(client);
            });
        }
    }

    public static class NetworkServer
    {
        internal static readonly Dictionary<Type, Action<NetworkConnection, NetworkReader>> handlers = new Dictionary<Type, Action<NetworkConnection, NetworkReader>>();
        internal static readonly List<NetworkIdentity> spawned = new List<NetworkIdentity>();
        static readonly List<Action> pending = new List<Action>();

        public static readonly Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();
        public static bool active { get; internal set; }
        /// <summary>The server's side of this process's own client once it is authenticated, before that the host's.</summary>
        public static NetworkConnection localConnection => NetworkClient.connection?.peer is { isAuthenticated: true } own ? own : connections.GetValueOrDefault(0);

        public static void RegisterHandler<T>(Action<NetworkConnection, T> handler) where T : MessageBase, new() => handlers[typeof(T)] = Read(handler);

        internal static Action<NetworkConnection, NetworkReader> Read<T>(Action<NetworkConnection, T> handler) where T : MessageBase, new() => (conn, reader) =>
        {
            T message = new T();
            message.Deserialize(reader);
            handler(conn, message);
        };

        public static void SendToAll<T>(T message) where T : MessageBase
        {
            foreach (NetworkConnection conn in connections.Values.ToList())
            {
                conn.Send(message);
            }
        }

        /// <summary>
        /// Runs OnStartServer and then, if a client is active, starts the client side on this same
        /// object, where Mirror sends a spawn message to ready clients.
        /// </summary>
        public static void Spawn(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            spawned.Add(identity);
            identity.RecordSyncVars();
            identity.Behaviours.ForEach(b => b.OnStartServer());
            if (NetworkClient.active) identity.StartClient();
        }

        public static void AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            conn.identity = player.GetComponent<NetworkIdentity>();
            conn.identity.connectionToClient = conn;
            Spawn(player);
        }

        public static void DestroyPlayerForConnection(NetworkConnection conn)
        {
            if (conn.identity) Destroy(conn.identity.gameObject);
        }

        public static void Destroy(GameObject obj)
        {
            spawned.Remove(obj.GetComponent<NetworkIdentity>());
            UnityEngine.Object.Destroy(obj);
        }

        /// <summary>
        /// Starts the client side of every spawned object and ignores which connection became
        /// ready, where Mirror spawns for that connection the objects it observes.
        /// </summary>
        internal static void SetClientReady(NetworkConnection conn) => spawned.ToList().ForEach(identity => identity.StartClient());

        internal static void Post(Action action) => pending.Add(action);

        internal static void Update()
        {
            List<Action> due = pending.ToList();
            pending.Clear();
            foreach (Action action in due)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            spawned.RemoveAll(identity => !identity);
            spawned.ToList().ForEach(identity => identity.CheckSyncVars());
        }

        internal static void Shutdown()
        {
            active = NetworkClient.active = ClientScene.ready = false;
            NetworkClient.connection = null;
            ClientScene.localPlayer = null;
            connections.Clear();
            handlers.Clear();
            NetworkClient.handlers.Clear();
            spawned.Clear();
            pending.Clear();
        }
    }

    public static class NetworkClient
    {
        internal static readonly Dictionary<Type, Action<NetworkConnection, NetworkReader>> handlers = new Dictionary<Type, Action<NetworkConnection, NetworkReader>>();

        public static bool active { get; internal set; }
        public static NetworkConnection connection { get; internal set; }
        public static bool isLocalClient => connection != null && connection.connectionId == 0;

        public static void RegisterHandler<T>(Action<NetworkConnection, T> handler) where T : MessageBase, new() => handlers[typeof(T)] = NetworkServer.Read(handler);

        public static void Send<T>(T message) where T : MessageBase => connection.Send(message);
    }

    public static class ClientScene
    {
        public static bool ready { get; internal set; }
        public static NetworkIdentity localPlayer { get; internal set; }

        public static void Ready(NetworkConnection conn)
        {
            ready = true;
            NetworkServer.Post(() => NetworkManager.singleton.OnServerReady(conn.peer));
        }

        public static void AddPlayer(NetworkConnection conn) => NetworkServer.Post(() =>
        {
            if (conn.open) NetworkManager.singleton.OnServerAddPlayer(conn.peer);
        });
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        readonly Dictionary<(NetworkBehaviour, FieldInfo), object> seen = new Dictionary<(NetworkBehaviour, FieldInfo), object>();
        bool clientStarted;

        public NetworkConnection connectionToClient { get; internal set; }
        public bool isLocalPlayer => ClientScene.localPlayer == this;
        internal bool isClient => clientStarted && NetworkClient.active;
        internal List<NetworkBehaviour> Behaviours => GetComponentsInChildren<NetworkBehaviour>().Where(b => b.gameObject == gameObject).ToList();

        internal void StartClient()
        {
            if (clientStarted) return;
            clientStarted = true;
            Behaviours.ForEach(b => b.OnStartClient());
            if (connectionToClient == null || connectionToClient.peer != NetworkClient.connection) return;
            ClientScene.localPlayer = this;
            Behaviours.ForEach(b => b.OnStartLocalPlayer());
        }

        static readonly Dictionary<Type, (FieldInfo, MethodInfo)[]> hooks = new Dictionary<Type, (FieldInfo, MethodInfo)[]>();

        IEnumerable<(NetworkBehaviour, FieldInfo, MethodInfo)> HookedSyncVars() =>
            from b in Behaviours
            from hooked in hooks.TryGetValue(b.GetType(), out var found) ? found : hooks[b.GetType()] = Hooks(b.GetType())
            select (b, hooked.Item1, hooked.Item2);

        static (FieldInfo, MethodInfo)[] Hooks(Type type) => (
            from f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            let hook = f.GetCustomAttribute<SyncVarAttribute>()?.hook
            where hook != null
            select (f, type.GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))).ToArray();

        internal void RecordSyncVars()
        {
            foreach (var (b, f, _) in HookedSyncVars())
            {
                seen[(b, f)] = f.GetValue(b);
            }
        }

        /// <summary>Calls the hook of every SyncVar whose value changed since it was last seen.</summary>
        internal void CheckSyncVars()
        {
            // Changes are found by comparing each hooked field on every network update, and the
            // hook fires even on a server with no client active, unlike Mirror, which runs hooks
            // on clients.
            foreach (var (b, f, hook) in HookedSyncVars())
            {
                object value = f.GetValue(b);
                if (Equals(value, seen[(b, f)])) continue;
                seen[(b, f)] = value;
                try
                {
                    hook.Invoke(b, new[] { value });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Ignored in this stub: SyncVar changes are checked on every network update, not at this
        /// interval as in Mirror.
        /// </summary>
        public float syncInterval = 0.1f;

        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public bool isLocalPlayer => netIdentity.isLocalPlayer;
        public bool isClient => netIdentity.isClient;
        public NetworkConnection connectionToClient => netIdentity.connectionToClient;

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
    }

    public sealed class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;

        /// <summary>
        /// Only sets the trigger on the local animator, unlike Mirror's NetworkAnimator, which also
        /// passes the trigger across the network.
        /// </summary>
        public void SetTrigger(string triggerName) => animator.SetTrigger(triggerName);
    }

    /// <summary>
    /// Changes stay in this process and reach Callback at once without being sent, and there is no
    /// Remove or Clear, unlike Mirror's SyncDictionary.
    /// </summary>
    public class SyncDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        public enum Operation : byte { OP_ADD, OP_SET }

        public delegate void SyncDictionaryChanged(Operation op, TKey key, TValue item);

        readonly Dictionary<TKey, TValue> objects = new Dictionary<TKey, TValue>();

        public event SyncDictionaryChanged Callback;

        public TValue this[TKey key]
        {
            get => objects[key];
            set
            {
                Operation op = objects.ContainsKey(key) ? Operation.OP_SET : Operation.OP_ADD;
                objects[key] = value;
                Callback?.Invoke(op, key, value);
            }
        }

        public void Add(TKey key, TValue value)
        {
            objects.Add(key, value);
            Callback?.Invoke(Operation.OP_ADD, key, value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Empty in this stub, unlike Mirror's SyncList, which holds a list and syncs its changes.
    /// </summary>
    public class SyncList<T> { }
}
