/*
 * Runs a networked radio whose power, volume and song can be changed by any client through server
 * RPCs. The server works out the new value from its own state and broadcasts it with a matching
 * client RPC, and each client applies that value to its fields and AudioSource. When the radio
 * spawns, the owner picks a random starting state and sends it through the same client RPCs. Each
 * frame, Update eases four switch transforms toward angles derived from that state, so the visuals
 * follow the networked values without extra messages. After each server-side change, an optional
 * treasure room event is asked to refresh its door status.
 */
using ScarletMansion.GamePatch.Components.TreasureRoom;
using Unity.Netcode;
using UnityEngine;

namespace ScarletMansion.GamePatch.Components;

public class ScarletRadio : NetworkBehaviour
{
    /// <summary>
    /// Scales the 0-10 volume step into AudioSource volume; for example, maxVolume 0.8 with volume
    /// 5 gives 0.4.
    /// </summary>
    public float maxVolume = 1.0f;

    /// <summary>
    /// Optional; when set, each server-side toggle calls its UpdateTreasureDoorStatus so the room
    /// can react to the radio's state.
    /// </summary>
    public TreasureRoomRadioEvent? treasureRoomEvent;

    [Header("Networked Values")]
    public int volume;
    
    public bool playing = false;
    /// <summary>
    /// Index into audioClips, advanced by the server modulo the clip count.
    /// </summary>
    public int audioIndex = 0;

    [Header("Songs")]
    public AudioClip[] audioClips;

    [Header("References")]
    public AudioSource audioSource;
    public Transform onOffSwitchTransform;
    public Transform volumeSwitchTransform;
    public Transform volumeDialTransform;
    public Transform tuneSwitchTransform;

    /// <summary>
    /// Current smoothed X angles of the switches; each is passed by reference into
    /// RotateTransformTo and carries over between frames.
    /// </summary>
    private float onOffSwitchTransformX = 0.0f;
    private float volumeSwitchTransformX = 0.0f;
    private float volumeDialTransformX = 0.0f;
    /// <summary>
    /// Smoothed angle for the tune switch.
    /// </summary>
    private float tuneSwitchTransformX = 0.0f;

    [Header("Switch Values")]
    public Vector2 onOffSwitchRotation;
    public Vector2 volumeSwitchRotation;
    public Vector2 volumeDialRotation;
    public Vector2 tuneSwitchRotation;

    private void Start()
    {
        // Applies the serialized volume before any network message arrives, using the same formula
        // as ToggleVolumeSwitchClientRpc.
        audioSource.volume = maxVolume * (volume * 0.1f);
    }

    public override void OnNetworkSpawn()
    {
        // Only the owner rolls the starting state, so every client receives one consistent set of
        // values.
        if (IsOwner)
        {
            // Random.value lies between 0 and 1, so the radio starts switched on about one time in
            // ten.
            ToggleOnOffSwitchClientRpc(Random.value > 0.9f);
            // The integer overload of Random.Range excludes its upper bound, so the starting
            // volume is 3 to 6.
            ToggleVolumeSwitchClientRpc(Random.Range(3, 7));
            ToggleSongSwitchClientRpc(Random.Range(0, audioClips.Length));
        }
    }

    private void RotateTransformTo(Transform dial, ref float current, float towards)
    {
        // Exponential easing: each frame closes deltaTime*2 of the remaining gap, about 3 percent
        // at 60 fps, so a switch settles over a second or two instead of snapping.
        current = Mathf.Lerp(current, towards, Time.deltaTime * 2.0f);
        // Only the X axis is driven; the local Y and Z rotation are overwritten with zero.
        dial.localEulerAngles = new Vector3(current, 0f, 0f);
    }
    
    private void RotateTransformTo(Transform dial, ref float current, Vector2 lerpVector, float lerp)
    {
        // Maps a 0-1 fraction onto the range from lerpVector.x to lerpVector.y, then eases toward
        // that angle.
        RotateTransformTo(dial, ref current, Mathf.Lerp(lerpVector.x, lerpVector.y, lerp));

    }

    private void Update()
    {
        RotateTransformTo(onOffSwitchTransform, ref onOffSwitchTransformX, playing ? onOffSwitchRotation.y : onOffSwitchRotation.x);
        RotateTransformTo(volumeSwitchTransform, ref volumeSwitchTransformX, volumeSwitchRotation, volume * 0.1f);
        RotateTransformTo(volumeDialTransform, ref volumeDialTransformX, volumeDialRotation, volume * 0.1f);
        // The song index is divided by the last index, so the first clip maps to
        // tuneSwitchRotation.x and the last to y; with 4 clips, index 2 gives 2/3.
        RotateTransformTo(tuneSwitchTransform, ref tuneSwitchTransformX, tuneSwitchRotation, ((float) audioIndex) / ((float) audioClips.Length - 1));
    }

    /// <summary>
    /// These interaction entry points only forward to server RPCs, so local state changes only when
    /// the server's client RPC arrives back.
    /// </summary>
    public void ToggleOnOffSwitch()
    {
        ToggleOnOffSwitchServerRpc();
    }
    
    public void ToggleVolumeSwitchLeft()
    {
        ToggleVolumeSwitchServerRpc(-1);
    }

    public void ToggleVolumeSwitchRight()
    {
        ToggleVolumeSwitchServerRpc(1);
    }

    public void ToggleSongSwitch()
    {
        ToggleSongSwitchServerRpc();
    }

    /// <summary>
    /// RequireOwnership false lets any client flip the radio, not just the owner.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void ToggleOnOffSwitchServerRpc()
    {
        NetworkManager networkManager = NetworkManager;
        if(networkManager == null || !networkManager.IsListening)
        {
            return;
        }
        // When called directly on a client or host, outside the handler, this serializes the call
        // and sends it to the server under this method's id.
        if(__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
        {
            ServerRpcParams serverRpcParams = default;
            FastBufferWriter __buffer = __beginSendServerRpc(1325951680u, serverRpcParams, RpcDelivery.Reliable);
            __endSendServerRpc(ref __buffer, 1325951680u, serverRpcParams, RpcDelivery.Reliable);
        }
        // This branch runs only when the handler has set the stage to Server on the server side.
        if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
        {
            // The new state comes from the server's own playing field, so all clients converge on
            // the server's view.
            ToggleOnOffSwitchClientRpc(!playing);
            // Lets the room re-check its door status after each toggle; nothing happens when no
            // event is assigned.
            treasureRoomEvent?.UpdateTreasureDoorStatus();
        }
    }

    [ClientRpc]
    public void ToggleOnOffSwitchClientRpc(bool playing)
    {
        NetworkManager networkManager = NetworkManager;
        if(!networkManager.IsListening)
        {
            return;
        }
        // On the server this writes the bool and sends it to clients; the value is applied only
        // when the handler re-invokes the method with the Client stage.
        if(__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
        {
            ClientRpcParams clientRpcParams = default;
            FastBufferWriter __buffer = __beginSendClientRpc(3079188317u, clientRpcParams, RpcDelivery.Reliable);
            __buffer.WriteValueSafe(in playing, default);
            __endSendClientRpc(ref __buffer, 3079188317u, clientRpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
        {
            // The parameter shadows the field, which is why the assignment uses this.playing.
            this.playing = playing;
            // Both helpers do nothing if the AudioSource already matches the new state.
            if (playing)
            {
                AttemptTurnOn();
            }
            else
            {
                AttemptTurnOff();
            }
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void ToggleVolumeSwitchServerRpc(int count)
    {
        NetworkManager networkManager = NetworkManager;
        if(networkManager == null || !networkManager.IsListening)
        {
            return;
        }
        if(__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
        {
            ServerRpcParams serverRpcParams = default;
            FastBufferWriter __buffer = __beginSendServerRpc(4248850433u, serverRpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(__buffer, count);
            __endSendServerRpc(ref __buffer, 4248850433u, serverRpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
        {
            // Clamps the stepped volume to 0-10; for example, volume 10 with count +1 stays 10,
            // and volume 0 with -1 stays 0.
            ToggleVolumeSwitchClientRpc(Mathf.Clamp(this.volume + count, 0, 10));
            treasureRoomEvent?.UpdateTreasureDoorStatus();
        }
    }

    [ClientRpc]
    public void ToggleVolumeSwitchClientRpc(int volume)
    {
        NetworkManager networkManager = NetworkManager;
        if(networkManager == null || !networkManager.IsListening)
        {
            return;
        }
        if(__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
        {
            ClientRpcParams clientRpcParams = default;
            FastBufferWriter __buffer = __beginSendClientRpc(4259306787u, clientRpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(__buffer, volume);
            __endSendClientRpc(ref __buffer, 4259306787u, clientRpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
        {
            this.volume = volume;
            // For example, maxVolume 1 and volume 7 give an AudioSource volume of 0.7.
            audioSource.volume = this.maxVolume * (this.volume * 0.1f);
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void ToggleSongSwitchServerRpc()
    {
        NetworkManager networkManager = NetworkManager;
        if(networkManager == null || !networkManager.IsListening)
        {
            return;
        }
        if(__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
        {
            ServerRpcParams serverRpcParams = default;
            FastBufferWriter __buffer = __beginSendServerRpc(331036147u, serverRpcParams, RpcDelivery.Reliable);
            __endSendServerRpc(ref __buffer, 331036147u, serverRpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
        {
            // Wraps past the last clip; with 3 clips, index 2 becomes 0.
            ToggleSongSwitchClientRpc((audioIndex + 1) % audioClips.Length);
            treasureRoomEvent?.UpdateTreasureDoorStatus();
        }
    }

    [ClientRpc]
    public void ToggleSongSwitchClientRpc(int audioIndex)
    {
        NetworkManager networkManager = NetworkManager;
        if(networkManager == null || !networkManager.IsListening)
        {
            return;
        }
        if(__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
        {
            ClientRpcParams clientRpcParams = default;
            FastBufferWriter __buffer = __beginSendClientRpc(1872931415u, clientRpcParams, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(__buffer, audioIndex);
            __endSendClientRpc(ref __buffer, 1872931415u, clientRpcParams, RpcDelivery.Reliable);
        }
        if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
        {
            this.audioIndex = audioIndex;
            // Stops the old clip before the swap, so AttemptTurnOn starts the new one from its
            // beginning.
            if (playing && audioSource.isPlaying)
            {
                audioSource.Stop();
            }
            // The clip is assigned even while the radio is off, so the chosen song is ready when
            // it is turned on.
            audioSource.clip = audioClips[this.audioIndex];
            // Plays only if the radio is on; at spawn, this is what starts the first song when the
            // random state was on.
            AttemptTurnOn();
        }
    }


    /// <summary>
    /// Stops only when the state is off and audio is still running, so repeated calls are harmless.
    /// </summary>
    public void AttemptTurnOff()
    {
        if (!playing && audioSource.isPlaying)
        {
            audioSource.Stop();
        }
    }

    /// <summary>
    /// Plays only when the radio is on and not already playing, so calling it again does not
    /// restart the clip.
    /// </summary>
    public void AttemptTurnOn()
    {
        if (playing && !audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }

    /// <summary>
    /// Runs at load to register each RPC id with its static handler; each id must match the one
    /// used by the corresponding send call above.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    internal static void InitializeRPCS_ScarletRadio()
    {
        NetworkManager.__rpc_func_table.Add(1325951680u, __rpc_handler_1325951680);
        NetworkManager.__rpc_func_table.Add(3079188317u, __rpc_handler_3079188317);
        NetworkManager.__rpc_func_table.Add(4248850433u, __rpc_handler_4248850433);
        NetworkManager.__rpc_func_table.Add(4259306787u, __rpc_handler_4259306787);
        NetworkManager.__rpc_func_table.Add(331036147u, __rpc_handler_331036147);
        NetworkManager.__rpc_func_table.Add(1872931415u, __rpc_handler_1872931415);

    }

    /// <summary>
    /// Each handler returns if the manager isn't listening, reads any arguments, and sets the exec
    /// stage so the RPC body runs its local branch instead of resending. It then resets the stage
    /// to None.
    /// </summary>
    private static void __rpc_handler_1325951680(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (!networkManager.IsListening)
        {
            return;
        }
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((ScarletRadio) target).ToggleOnOffSwitchServerRpc();
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    private static void __rpc_handler_3079188317(NetworkBehaviour target, FastBufferReader reader,
        __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (!networkManager.IsListening)
        {
            return;
        }
        // Read in the same format the sender wrote with WriteValueSafe.
        reader.ReadValueSafe(out bool playing, default);
        target.__rpc_exec_stage = __RpcExecStage.Client;
        ((ScarletRadio) target).ToggleOnOffSwitchClientRpc(playing);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    private static void __rpc_handler_4248850433(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (!networkManager.IsListening)
        {
            return;
        }
        // Read bit-packed to match BytePacker on the sending side.
        ByteUnpacker.ReadValueBitPacked(reader, out int count);
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((ScarletRadio) target).ToggleVolumeSwitchServerRpc(count);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    private static void __rpc_handler_4259306787(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (!networkManager.IsListening)
        {
            return;
        }
        ByteUnpacker.ReadValueBitPacked(reader, out int volume);
        target.__rpc_exec_stage = __RpcExecStage.Client;
        ((ScarletRadio) target).ToggleVolumeSwitchClientRpc(volume);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    private static void __rpc_handler_331036147(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (!networkManager.IsListening)
        {
            return;
        }
        target.__rpc_exec_stage = __RpcExecStage.Server;
        ((ScarletRadio) target).ToggleSongSwitchServerRpc();
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    private static void __rpc_handler_1872931415(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (!networkManager.IsListening)
        {
            return;
        }
        ByteUnpacker.ReadValueBitPacked(reader, out int audioIndex);
        target.__rpc_exec_stage = __RpcExecStage.Client;
        ((ScarletRadio) target).ToggleSongSwitchClientRpc(audioIndex);
        target.__rpc_exec_stage = __RpcExecStage.None;
    }

    protected override void __initializeVariables()
    {
        base.__initializeVariables();
    }

    protected override string __getTypeName()
    {
        return "ScarletRadio";
    }
}
