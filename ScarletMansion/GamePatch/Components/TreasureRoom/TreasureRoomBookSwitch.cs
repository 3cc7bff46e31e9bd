/*
 * Relays a book pull in the treasure room from any client through the server to every client.
 * PullBook asks the server through PullServerRpc. The server broadcasts PullClientRpc and then
 * calls the room's UpdateTreasureDoorStatus. Each client marks the book pulled, disables its
 * trigger and plays a half-second slide-and-tilt. The static handlers, registered by message id,
 * re-enter the RPC methods with the execution stage set, so that the bodies run instead of sending
 * again.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;

namespace ScarletMansion.GamePatch.Components.TreasureRoom;

/// <summary>
/// Book that a player pulls as a treasure room puzzle step. The server broadcasts the pull, then
/// refreshes the room's door status.
/// </summary>
public class TreasureRoomBookSwitch : NetworkBehaviour
{
    /// <summary>
    /// All three references are used without null checks during a pull, so they must be assigned
    /// before one happens.
    /// </summary>
    public TreasureRoomBookPullEvent treasureRoom = null!;
    public InteractTrigger trigger = null!;
    public Transform modelTransform = null!;

    /// <summary>
    /// Set to true only in the client body of PullClientRpc and never cleared here.
    /// </summary>
    public bool pulled = false;

    /// <summary>
    /// RequireOwnership false lets any client send this request, not only the object's owner.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void PullServerRpc()
    {
        NetworkManager networkManager = NetworkManager;
        if(networkManager == null || !networkManager.IsListening)
        {
            return;
        }
        // On the first pass from a client or host the stage is not Server. The request is sent
        // under id 3722458542 with no payload, and the body below is skipped on this pass.
        if(__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
        {
            ServerRpcParams serverRpcParams = default;
            FastBufferWriter __buffer = __beginSendServerRpc(3722458542u, serverRpcParams, RpcDelivery.Reliable);
            __endSendServerRpc(ref __buffer, 3722458542u, serverRpcParams, RpcDelivery.Reliable);
        }
        // Reached when the registered handler re-enters with the stage set to Server, which
        // happens only on a server or host.
        if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
        {
            // The broadcast comes before the status refresh, so the status reflects a pulled book.
            PullClientRpc();
            treasureRoom.UpdateTreasureDoorStatus();
        }
    }

    [ClientRpc]
    public void PullClientRpc()
    {
        NetworkManager networkManager = NetworkManager;
        if(networkManager == null || !networkManager.IsListening)
        {
            return;
        }
        if(__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
        {
            ClientRpcParams clientRpcParams = default;
            FastBufferWriter __buffer = __beginSendClientRpc(1091786184u, clientRpcParams, RpcDelivery.Reliable);
            __endSendClientRpc(ref __buffer, 1091786184u, clientRpcParams, RpcDelivery.Reliable);
        }
        // Runs on each client, the host included, once its handler re-enters with the stage set to
        // Client.
        if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
        {
            pulled = true;
            // Disabling interaction on every client keeps the book from being pulled twice.
            trigger.interactable = false;
            StartCoroutine(PullCoroutine());
        }
    }

    /// <summary>
    /// Changes nothing locally; the caller sees the pull only when the client RPC comes back to it.
    /// </summary>
    public void PullBook()
    {
        PullServerRpc();
    }

    /// <summary>
    /// Slides the book out by 0.1 and tilts it 10 degrees over half a second. The final step may
    /// overshoot slightly because time can pass 0.5.
    /// </summary>
    private IEnumerator PullCoroutine()
    {
        var startPosition = UnityEngine.Vector3.zero;
        var endPosition = new UnityEngine.Vector3(0, 0, 0.1f);

        var startRotation = UnityEngine.Quaternion.identity;
        var endRotation = UnityEngine.Quaternion.Euler(10, 0, 0);
        
        // At a steady 60 frames per second, time reaches 0.25 after about 15 frames, giving t of
        // 0.5, so the book is 0.05 out and tilted 5 degrees.
        float time = 0f;
        while (time < 0.5f)
        {
            time += UnityEngine.Time.deltaTime;

            modelTransform.localPosition = UnityEngine.Vector3.Lerp(startPosition, endPosition, time/0.5f);
            modelTransform.localRotation = UnityEngine.Quaternion.Slerp(startRotation, endRotation, time/0.5f);
            
            yield return null;
        }
    }

    /// <summary>
    /// Dictionary Add throws if an id is already present, so this must run only once per load;
    /// Plugin calls it through its attribute.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    internal static void InitializeRPCS_TreasureRoomBookSwitch()
    {
        // Ids must match the ones used in the send calls above.
        NetworkManager.__rpc_func_table.Add(3722458542u, __rpc_handler_3722458542);
        NetworkManager.__rpc_func_table.Add(1091786184u, __rpc_handler_1091786184);

    }
    /// <summary>
    /// The reader is not read because the request carries no arguments. Resetting the stage to None
    /// afterwards makes a later direct call send again instead of running the body.
    /// </summary>
    private static void __rpc_handler_3722458542(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (!networkManager.IsListening)
        {
            return;
        }
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((TreasureRoomBookSwitch) target).PullServerRpc();
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    private static void __rpc_handler_1091786184(NetworkBehaviour target, FastBufferReader reader,
        __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (!networkManager.IsListening)
        {
            return;
        }
        target.__rpc_exec_stage = __RpcExecStage.Client;
        ((TreasureRoomBookSwitch) target).PullClientRpc();
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    protected override void __initializeVariables()
    {
        base.__initializeVariables();
    }
    protected override string __getTypeName()
    {
        return "TreasureRoomBookSwitch";
    }
}
