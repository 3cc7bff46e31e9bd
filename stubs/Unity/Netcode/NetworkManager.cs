// Stand-in for the engine's networking package (Unity.Netcode) as one host: server and client 0 in one process; RPCs loop back through their registered handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkClient
    {
        public ulong ClientId { get; internal set; }
        public NetworkObject PlayerObject { get; set; }
    }

    public class NetworkPrefab
    {
        public GameObject Prefab { get; set; }
    }

    public class NetworkPrefabs
    {
        public readonly List<NetworkPrefab> Prefabs = new List<NetworkPrefab>();
        public bool Contains(GameObject prefab) => Prefabs.Any(p => p.Prefab == prefab);
        public void Add(NetworkPrefab prefab) { if (!Contains(prefab.Prefab)) Prefabs.Add(prefab); }
        public void Remove(GameObject prefab) => Prefabs.RemoveAll(p => p.Prefab == prefab);
    }

    public class NetworkConfig
    {
        public NetworkPrefabs Prefabs { get; } = new NetworkPrefabs();
        public uint TickRate { get; set; } = 30;
        public List<NetworkPrefab> NetworkPrefabs => Prefabs.Prefabs;
        public ushort ProtocolVersion { get; set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        public delegate void RpcReceiveHandler(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams);

        /// <summary>Handlers of the hand-expanded RPCs, registered by each assembly's initialiser.</summary>
        public static readonly Dictionary<uint, RpcReceiveHandler> __rpc_func_table = new Dictionary<uint, RpcReceiveHandler>();

        public static NetworkManager Singleton { get; private set; }

        public NetworkConfig NetworkConfig { get; set; } = new NetworkConfig();
        public bool IsServer { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsListening { get; private set; }
        public bool IsConnectedClient => IsClient;
        /// <summary>
        /// Always false, because Shutdown here finishes within the call. In Unity.Netcode shutdown
        /// completes later, and this is true meanwhile.
        /// </summary>
        public bool ShutdownInProgress => false;
        public ulong LocalClientId { get; private set; }
        public NetworkTime LocalTime => new NetworkTime(Time.time);
        public NetworkTime ServerTime => new NetworkTime(Time.time);
        public NetworkSpawnManager SpawnManager { get; } = new NetworkSpawnManager();
        public CustomMessagingManager CustomMessagingManager { get; } = new CustomMessagingManager();
        public NetworkSceneManager SceneManager { get; } = new NetworkSceneManager();
        public readonly Dictionary<ulong, NetworkClient> ConnectedClients = new Dictionary<ulong, NetworkClient>();
        public IReadOnlyList<ulong> ConnectedClientsIds => ConnectedClients.Keys.ToList();
        public IReadOnlyList<NetworkClient> ConnectedClientsList => ConnectedClients.Values.ToList();
        public NetworkClient LocalClient => ConnectedClients.TryGetValue(LocalClientId, out var c) ? c : null;
        public ulong ServerClientId => 0;
        public LogLevel LogLevel { get; set; } = LogLevel.Normal;

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public event Action OnServerStarted;

        private void Awake()
        {
            if (Singleton == null || !Singleton) Singleton = this;
        }

        private void OnDestroy()
        {
            if (Singleton == this) Singleton = null;
        }

        /// <summary>Starts this process as host: server and client 0.</summary>
        public bool StartHost()
        {
            Singleton = this;
            IsServer = IsHost = IsClient = IsListening = true;
            LocalClientId = 0;
            OnServerStarted?.Invoke();
            ConnectClient(0);
            return true;
        }

        /// <summary>A client joins the host; the callbacks run as they would on the host.</summary>
        public void ConnectClient(ulong clientId)
        {
            ConnectedClients[clientId] = new NetworkClient { ClientId = clientId };
            OnClientConnectedCallback?.Invoke(clientId);
        }

        public void DisconnectClient(ulong clientId)
        {
            if (ConnectedClients.Remove(clientId)) OnClientDisconnectCallback?.Invoke(clientId);
        }

        public void Shutdown(bool discardMessageQueue = false)
        {
            foreach (var no in SpawnManager.SpawnedObjectsList.ToArray()) no.Despawn(false);
            IsServer = IsHost = IsClient = IsListening = false;
            ConnectedClients.Clear();
        }

        public void AddNetworkPrefab(GameObject prefab) => NetworkConfig.Prefabs.Add(new NetworkPrefab { Prefab = prefab });
        public void RemoveNetworkPrefab(GameObject prefab) => NetworkConfig.Prefabs.Remove(prefab);
    }

    public struct NetworkTime
    {
        private readonly double time;
        public NetworkTime(double time) { this.time = time; }
        public double Time => time;
        public float TimeAsFloat => (float)time;
        /// <summary>
        /// Uses a fixed 30 ticks a second and ignores NetworkConfig.TickRate, which Unity.Netcode's
        /// tick follows.
        /// </summary>
        public int Tick => (int)(time * 30);
    }

    public class NetworkSpawnManager
    {
        private ulong nextId = 1;
        public readonly Dictionary<ulong, NetworkObject> SpawnedObjects = new Dictionary<ulong, NetworkObject>();
        /// <summary>
        /// A new set is built on each call, so changes to it are lost. Unity.Netcode exposes its
        /// live set.
        /// </summary>
        public HashSet<NetworkObject> SpawnedObjectsList => new HashSet<NetworkObject>(SpawnedObjects.Values);
        internal ulong NextId() => nextId++;
        public NetworkObject GetLocalPlayerObject() => NetworkManager.Singleton?.LocalClient?.PlayerObject;
        public NetworkObject GetPlayerNetworkObject(ulong clientId) => NetworkManager.Singleton?.ConnectedClients.TryGetValue(clientId, out var c) == true ? c.PlayerObject : null;
    }

    public class NetworkSceneManager
    {
        public event Action<SceneEvent> OnSceneEvent;
        /// <summary>
        /// Loads through the engine directly and never raises OnSceneEvent. Unity.Netcode returns a
        /// status and reports scene events.
        /// </summary>
        public void LoadScene(string name, UnityEngine.SceneManagement.LoadSceneMode mode) => UnityEngine.SceneManagement.SceneManager.LoadScene(name, mode);
    }

    public class SceneEvent { public string SceneName; }

    public class CustomMessagingManager
    {
        public delegate void HandleNamedMessageDelegate(ulong senderClientId, FastBufferReader messagePayload);
        private readonly Dictionary<string, HandleNamedMessageDelegate> handlers = new Dictionary<string, HandleNamedMessageDelegate>();
        public void RegisterNamedMessageHandler(string name, HandleNamedMessageDelegate handler) => handlers[name] = handler;
        public void UnregisterNamedMessageHandler(string name) => handlers.Remove(name);

        /// <summary>On a host a named message reaches the local handler at once, with what was written.</summary>
        public void SendNamedMessage(string name, ulong clientId, FastBufferWriter writer, NetworkDelivery delivery = NetworkDelivery.Reliable)
        {
            if (handlers.TryGetValue(name, out var h)) h(NetworkManager.Singleton?.LocalClientId ?? 0, new FastBufferReader(writer));
        }

        /// <summary>
        /// The id list is ignored, and the message reaches only the local handler, once.
        /// Unity.Netcode sends to each listed client.
        /// </summary>
        public void SendNamedMessage(string name, IReadOnlyList<ulong> clientIds, FastBufferWriter writer, NetworkDelivery delivery = NetworkDelivery.Reliable) => SendNamedMessage(name, 0UL, writer, delivery);
        public void SendNamedMessageToAll(string name, FastBufferWriter writer, NetworkDelivery delivery = NetworkDelivery.Reliable) => SendNamedMessage(name, 0UL, writer, delivery);
    }

    public enum NetworkDelivery { Unreliable, UnreliableSequenced, Reliable, ReliableSequenced, ReliableFragmentedSequenced }
    public enum RpcDelivery { Reliable, Unreliable }
    public enum SendTo { Owner, NotOwner, Server, NotServer, Me, NotMe, Everyone, ClientsAndHost }
}
