// Stand-in for Unity.Netcode's NetworkObject and NetworkBehaviour on one host: spawning, ownership, and the hand-expanded RPC plumbing looping back to the registered handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkObject : MonoBehaviour
    {
        public ulong NetworkObjectId { get; internal set; }
        public ulong OwnerClientId { get; internal set; }
        public bool IsSpawned { get; internal set; }
        public bool IsPlayerObject { get; internal set; }
        public bool IsSceneObject { get; set; }
        public bool DontDestroyWithOwner { get; set; }
        public bool AutoObjectParentSync { get; set; } = true;
        public bool DestroyWithScene { get; set; }
        public uint GlobalObjectIdHash { get; set; }
        public uint PrefabIdHash => GlobalObjectIdHash;
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsOwner => NetworkManager.Singleton != null && OwnerClientId == NetworkManager.Singleton.LocalClientId;
        public bool IsOwnedByServer => OwnerClientId == 0;
        public bool IsLocalPlayer => IsPlayerObject && IsOwner;

        internal override void OnCloned()
        {
            base.OnCloned();
            IsSpawned = false;
            NetworkObjectId = 0;
        }

        internal IEnumerable<NetworkBehaviour> Behaviours => GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.GetComponentInParent<NetworkObject>(true) == this);

        public void Spawn(bool destroyWithScene = false) => SpawnWithOwnership(0, destroyWithScene);
        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false) { IsPlayerObject = true; SpawnWithOwnership(clientId, destroyWithScene); }

        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false)
        {
            var nm = NetworkManager.Singleton;
            if (nm == null || !nm.IsListening) throw new NotServerException("NetworkManager is not listening, start a server or host before spawning objects");
            if (IsSpawned) throw new SpawnStateException("Object is already spawned");
            NetworkObjectId = nm.SpawnManager.NextId();
            OwnerClientId = clientId;
            IsSpawned = true;
            DestroyWithScene = destroyWithScene;
            nm.SpawnManager.SpawnedObjects[NetworkObjectId] = this;
            foreach (var b in Behaviours.ToArray())
            {
                b.InitializeVariables();
                b.OnNetworkSpawn();
            }
        }

        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned) return;
            IsSpawned = false;
            NetworkManager.Singleton?.SpawnManager.SpawnedObjects.Remove(NetworkObjectId);
            foreach (var b in Behaviours.ToArray()) b.OnNetworkDespawn();
            if (destroy) Destroy(gameObject);
        }

        /// <summary>
        /// No server or spawn check is made here. In Unity.Netcode only the server may change
        /// ownership, and a client gets a NotServerException.
        /// </summary>
        public void ChangeOwnership(ulong newOwnerClientId)
        {
            var old = OwnerClientId;
            OwnerClientId = newOwnerClientId;
            foreach (var b in Behaviours.ToArray())
            {
                if (old == NetworkManager.Singleton?.LocalClientId) b.OnLostOwnership();
                if (b.IsOwner) b.OnGainedOwnership();
                b.OnOwnershipChanged(old, newOwnerClientId);
            }
        }

        public void RemoveOwnership() => ChangeOwnership(0);

        /// <summary>
        /// Always reparents and returns true. Unity.Netcode returns false when the change is not
        /// allowed, such as on an unspawned object.
        /// </summary>
        public bool TrySetParent(Transform parent, bool worldPositionStays = true) { transform.SetParent(parent, worldPositionStays); return true; }
        public bool TrySetParent(GameObject parent, bool worldPositionStays = true) => TrySetParent(parent?.transform, worldPositionStays);
        public bool TrySetParent(NetworkObject parent, bool worldPositionStays = true) => TrySetParent(parent?.transform, worldPositionStays);
        public bool TryRemoveParent(bool worldPositionStays = true) { transform.SetParent(null, worldPositionStays); return true; }
        /// <summary>
        /// Visibility is not tracked in this stub, so every client sees every object. Unity.Netcode
        /// shows or hides the object for that client.
        /// </summary>
        public void NetworkShow(ulong clientId) { }
        public void NetworkHide(ulong clientId) { }

        internal override void OnDestroyObject()
        {
            if (IsSpawned) { IsSpawned = false; NetworkManager.Singleton?.SpawnManager.SpawnedObjects.Remove(NetworkObjectId); foreach (var b in Behaviours.ToArray()) b.OnNetworkDespawn(); }
            base.OnDestroyObject();
        }
    }

    public class NotServerException : Exception { public NotServerException(string m) : base(m) { } }
    public class SpawnStateException : Exception { public SpawnStateException(string m) : base(m) { } }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public enum __RpcExecStage { None, Server, Client }

        /// <summary>Set to Server or Client by an RPC handler while the receiving half of the method runs.</summary>
        public __RpcExecStage __rpc_exec_stage = __RpcExecStage.None;

        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>(true);
        public bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;
        public bool IsHost => NetworkManager.Singleton != null && NetworkManager.Singleton.IsHost;
        public bool IsClient => NetworkManager.Singleton != null && NetworkManager.Singleton.IsClient;
        public bool IsOwner => NetworkObject != null && NetworkObject.IsOwner;
        public bool IsOwnedByServer => NetworkObject != null && NetworkObject.IsOwnedByServer;
        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
        public bool IsLocalPlayer => NetworkObject != null && NetworkObject.IsLocalPlayer;
        public ulong NetworkObjectId => NetworkObject?.NetworkObjectId ?? 0;
        public ulong OwnerClientId => NetworkObject?.OwnerClientId ?? 0;
        public ushort NetworkBehaviourId => (ushort)Array.IndexOf(NetworkObject.Behaviours.ToArray(), this);

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
        public virtual void OnGainedOwnership() { }
        public virtual void OnLostOwnership() { }
        public virtual void OnOwnershipChanged(ulong previous, ulong current) { }
        public virtual void OnNetworkObjectParentChanged(NetworkObject parentNetworkObject) { }
        public virtual void OnDestroy() { }

        internal void InitializeVariables() => __initializeVariables();
        protected virtual void __initializeVariables() { }
        protected virtual void __initializeRpcs() { }
        protected internal virtual string __getTypeName() => nameof(NetworkBehaviour);

        protected void __registerRpc(uint hash, NetworkManager.RpcReceiveHandler handler, string rpcMethodName) => NetworkManager.__rpc_func_table[hash] = handler;

        protected FastBufferWriter __beginSendServerRpc(uint rpcMethodId, ServerRpcParams serverRpcParams, RpcDelivery rpcDelivery) => new FastBufferWriter(256, Collections.Allocator.Temp);

        protected void __endSendServerRpc(ref FastBufferWriter bufferWriter, uint rpcMethodId, ServerRpcParams serverRpcParams, RpcDelivery rpcDelivery) =>
            Deliver(ref bufferWriter, rpcMethodId, new __RpcParams { Server = new ServerRpcParams { Receive = new ServerRpcReceiveParams { SenderClientId = NetworkManager.Singleton?.LocalClientId ?? 0 } } });

        protected FastBufferWriter __beginSendClientRpc(uint rpcMethodId, ClientRpcParams clientRpcParams, RpcDelivery rpcDelivery) => new FastBufferWriter(256, Collections.Allocator.Temp);

        protected void __endSendClientRpc(ref FastBufferWriter bufferWriter, uint rpcMethodId, ClientRpcParams clientRpcParams, RpcDelivery rpcDelivery)
        {
            var targets = clientRpcParams.Send.TargetClientIds;
            if (targets != null && !targets.Contains(NetworkManager.Singleton?.LocalClientId ?? 0)) return;
            Deliver(ref bufferWriter, rpcMethodId, new __RpcParams { Client = new ClientRpcParams() });
        }

        protected FastBufferWriter __beginSendRpc(uint rpcMethodId, RpcParams rpcParams, RpcAttribute.RpcAttributeParams attributeParams, SendTo defaultTarget, RpcDelivery rpcDelivery) => new FastBufferWriter(256, Collections.Allocator.Temp);
        protected void __endSendRpc(ref FastBufferWriter bufferWriter, uint rpcMethodId, RpcParams rpcParams, RpcAttribute.RpcAttributeParams attributeParams, SendTo defaultTarget, RpcDelivery rpcDelivery) => Deliver(ref bufferWriter, rpcMethodId, new __RpcParams());

        /// <summary>On a host the message comes straight back: the registered handler reads what was written.</summary>
        private void Deliver(ref FastBufferWriter writer, uint id, __RpcParams rpcParams)
        {
            if (!NetworkManager.__rpc_func_table.TryGetValue(id, out var handler)) return;
            var reader = new FastBufferReader(writer);
            var stage = __rpc_exec_stage;
            handler(this, reader, rpcParams);
            __rpc_exec_stage = stage;
        }

        protected NetworkBehaviour GetNetworkBehaviour(ushort behaviourId) => NetworkObject.Behaviours.ElementAtOrDefault(behaviourId);
    }

    public struct __RpcParams
    {
        public ServerRpcParams Server;
        public ClientRpcParams Client;
        public RpcParams Ext;
    }

    public struct RpcParams { }

    public struct ServerRpcReceiveParams { public ulong SenderClientId; }
    public struct ServerRpcSendParams { }
    public struct ServerRpcParams { public ServerRpcSendParams Send; public ServerRpcReceiveParams Receive; }
    public struct ClientRpcSendParams { public IReadOnlyList<ulong> TargetClientIds; }
    public struct ClientRpcReceiveParams { }
    public struct ClientRpcParams { public ClientRpcSendParams Send; public ClientRpcReceiveParams Receive; }

    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public struct RpcAttributeParams { }
        public RpcDelivery Delivery = RpcDelivery.Reliable;
        public bool RequireOwnership;
        public bool DeferLocal;
        public bool AllowTargetOverride;
    }

    [AttributeUsage(AttributeTargets.Method)] public class ServerRpcAttribute : RpcAttribute { public ServerRpcAttribute() { RequireOwnership = true; } }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : RpcAttribute { }
}
