/*
 * Keeps a two-floor elevator in step across peers. Any peer calls CallLift, which goes through a
 * server RPC and then a client RPC, so each client flips its floor flag and runs the same timed
 * coroutine. The coroutine locks out further calls for 14 seconds, plays the loop sound and fires
 * the goUp or goDown animator trigger. Floor and lock state live on each peer and stay matched
 * only because every client receives the same broadcasts.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = System.Random;

namespace VacuityTorsanor.Patches;

public class VacuityElevator : NetworkBehaviour
{
    [Header("Elevator Settings")]
    [Space]
    public Animator elevatorAnimator;
    public AudioSource elevatorAudioLoop;
    /// <summary>
    /// Flipped as soon as a move starts, so during motion it names the destination floor.
    /// </summary>
    [HideInInspector]
    public bool elevatorIsOnUpFloor = true; //statement on the elevator is on the upper floor
    /// <summary>
    /// Raised in the coroutine's first step, which runs during StartCoroutine before its first
    /// yield, so the guard is already up when the RPC body returns.
    /// </summary>
    [HideInInspector]
    public bool isOnMovement = false; //disable spamming if on motion
    /// <summary>
    /// True only during an upward move; cleared when the motion wait ends.
    /// </summary>
    [HideInInspector]
    public bool goingUp = false; //goes up

    /// <summary>
    /// Goes through the server so every client moves the elevator, not only the caller.
    /// </summary>
    public void CallLift()
    {
        CallLift_ServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    public void CallLift_ServerRpc()
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(1849749306u, default(ServerRpcParams), RpcDelivery.Reliable);
                __endSendServerRpc(ref bufferWriter, 1849749306u, default(ServerRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
            {
                CallLift_ClientRpc();
            }
        }
    }

    [ClientRpc]
    public void CallLift_ClientRpc()
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendClientRpc(3577632944u, default(ClientRpcParams), RpcDelivery.Reliable);
                __endSendClientRpc(ref bufferWriter, 3577632944u, default(ClientRpcParams), RpcDelivery.Reliable);
            }
            // A call that arrives while the elevator is moving is dropped, not queued.
            if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
            {
                //to prevent spamming the lift
                if (isOnMovement)
                    return;

                // Worked example: on the upper floor the coroutine gets false and fires goDown,
                // and the flag becomes false.
                StartCoroutine(ElevatorCoroutine(!elevatorIsOnUpFloor));
                elevatorIsOnUpFloor = !elevatorIsOnUpFloor;
            }
        }
    }

    /// <summary>
    /// Timeline: 0.5 s before the trigger plus 13.5 s of motion, so the lock lasts 14 s in all.
    /// </summary>
    private System.Collections.IEnumerator ElevatorCoroutine(bool moveUp) //simple timer for elevator to wait for motion
    {
        //disable spamming
        isOnMovement = true;

        //wait for delay between end of door close animation
        yield return new WaitForSeconds(0.5f);

        elevatorAudioLoop.Play();
        goingUp = moveUp;
        //movement of the elevators from upper or lower floor
        if (moveUp)
        {
            elevatorAnimator.SetTrigger("goUp");
        }
        else 
        {
            elevatorAnimator.SetTrigger("goDown");
        } 
        //wait for motion
        yield return new WaitForSeconds(13.5f); 
        goingUp = false;

        //disable spamming
        isOnMovement = false;
        // The loop sound stops at the same moment the lock is released.
        elevatorAudioLoop.Stop();
    }

    /// <summary>
    /// Maps both RPC ids to their handlers at load, and each must equal the id its method sends
    /// with.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    internal static void InitializeRPCS_VacuityElevator()
    {
        NetworkManager.__rpc_func_table.Add(1849749306u, __rpc_handler_1849749306);
        NetworkManager.__rpc_func_table.Add(3577632944u, __rpc_handler_3577632944);
    }

    /// <summary>
    /// Sets the server stage so CallLift_ServerRpc broadcasts instead of resending, then resets it.
    /// </summary>
    private static void __rpc_handler_1849749306(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((VacuityElevator)target).CallLift_ServerRpc();
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    private static void __rpc_handler_3577632944(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((VacuityElevator)target).CallLift_ClientRpc();
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }
}
