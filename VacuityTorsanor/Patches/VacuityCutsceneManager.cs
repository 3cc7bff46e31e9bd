/*
 * Runs the per-round setup shared by every peer on this level. Once all players have loaded, the
 * owning instance picks a season (drawn from the round's map seed or taken from VacuityTorsanor's
 * static settings) and a cutscene variant (rotated through PlayerPrefs or fixed by those
 * settings). It sends both through server RPCs that fan out as client RPCs, so each peer applies
 * the same values. Applying a season swaps the terrain material and tag, sun colour, cactus
 * materials and the desert and snow object sets, and in winter keeps the hangar decals on the ship
 * every frame. Variant 3 also chains into the door-worker RPC pair, which animates doors and may
 * open the bunker door after a delay.
 */
using System;
using System.Collections.Generic;
using GameNetcodeStuff;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;
using UnityEngine.Rendering;

namespace VacuityTorsanor.Patches;

/// <summary>
/// Networked component in which only the owner makes the choices; the other peers react to client
/// RPCs, so their per-round state lags the owner's until those RPCs arrive.
/// </summary>
public class VacuityCutsceneManager : NetworkBehaviour 
{ 
    // EMT props
    public List<GameObject> cutsceneDayObjects = new List<GameObject>();

    /// <summary>
    /// Per-client latch that lets the door-worker animation run once. Several OpenDoorWorker client
    /// RPCs can arrive because every client that activates variant 3 sends its own server request.
    /// </summary>
    public bool calledWorker = false;

    [Header("Cutscene Settings")]
    [Space]
public Animator[] doorWorkerAnimators;
/// <summary>
/// Active cutscene variant, -1 until an activation RPC sets it; the delayed bunker-door check reads
/// it.
/// </summary>
private int cutsceneIndex = -1;
/// <summary>
/// Highest stored index the PlayerPrefs rotation reaches before it wraps to 0; with 3 the host
/// cycles 0, 1, 2, 3, 0 across rounds.
/// </summary>
public int lastIndex = 3;

/// <summary>
/// Overwritten from VacuityTorsanor's static settings every time the owner runs the activation, so
/// a value set here before then does not last.
/// </summary>
[HideInInspector]
public bool fixedIndex = false;

[HideInInspector]
public int fixedIndexValue = 0;

/// <summary>
/// Opened by the delayed door-worker coroutine for some values of cutsceneIndex.
/// </summary>
public VacuityBunkerDoor bunkerDoor;

[Space]
public Animator yellowGuyAnimator;
/// <summary>
/// Hidden on every client when the corpse client RPC runs.
/// </summary>
public GameObject knifeObject;

[Header("Season Settings")]
    [Space]
    public Light sunWithShadows;
    /// <summary>
    /// SetupSeason applies this colour for any season value other than 1; the winter colour below
    /// is used only for 1.
    /// </summary>
    public Color desertSunWithShadowsColor;
    public Color winterSunWithShadowsColor;

    /// <summary>
    /// Each cactus receives true in winter and false otherwise when a season is applied.
    /// </summary>
    public List<VCCactus> cactuses = new List<VCCactus>();

    public Material desertTerrainMat;
    public Material snowyTerrainMat;
public MeshRenderer vacuityTerrain; 

/// <summary>
/// The two lists are toggled in opposite loops. An object in both lists ends up in the state of the
/// later loop: active in winter, inactive in desert.
/// </summary>
public List<GameObject> desertObjects = new List<GameObject>();
public List<GameObject> snowyObjects = new List<GameObject>(); 

    public Vector3 shipDecalsLocalPosition = new Vector3(55.84f, 10.835f, -29.012f);
    /// <summary>
    /// Found by name in Update if unassigned, shown only in winter, moved onto the ship each frame
    /// while updateShipDecals and gameStarted are both set, and destroyed along with this
    /// component.
    /// </summary>
    public Transform shipDecals;
    /// <summary>
    /// Located once all players have loaded; Update reads it only after gameStarted is set in that
    /// same step.
    /// </summary>
    private Transform ship;
    /// <summary>
    /// Season chosen on the owner: 0 desert, 1 winter, -1 before selection.
    /// </summary>
    private int SERVER_SEASON = -1;

    /// <summary>
    /// Mirrors the season last applied on this peer.
    /// </summary>
    public bool isWinter = false;

    /// <summary>
    /// True only in winter; together with gameStarted it enables the decal following in Update.
    /// </summary>
    private bool updateShipDecals = false;
    /// <summary>
    /// Set once the player-load check passes; it keeps that check from running twice.
    /// </summary>
    private bool gameStarted = false;
    /// <summary>
    /// Gates the load check in Update and is cleared after the owner finishes its activation.
    /// </summary>
    private bool startChecking = true;

    /// <summary>
    /// Any peer may call this because ownership is not required. A direct call on a client or host
    /// serializes winter and sends it. When the registered handler re-enters at the server stage,
    /// the value is forwarded to all clients.
    /// </summary>
    [ServerRpc (RequireOwnership = false)]
    public void SetupSeason_ServerRpc(int winter)
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if ((__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost)))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(1964511085u, default(ServerRpcParams), RpcDelivery.Reliable);
                BytePacker.WriteValueBitPacked(bufferWriter, winter);
                __endSendServerRpc(ref bufferWriter, 1964511085u, default(ServerRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
            {
                SetupSeason_ClientRpc(winter);
            }
        }
    }

    /// <summary>
    /// Sent from the server; each receiving client, including the host's client side, applies the
    /// value through SetupSeason.
    /// </summary>
    [ClientRpc]
    public void SetupSeason_ClientRpc(int winter)
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendClientRpc(2959014072u, default(ClientRpcParams), RpcDelivery.Reliable);
                BytePacker.WriteValueBitPacked(bufferWriter, winter);
                __endSendClientRpc(ref bufferWriter, 2959014072u, default(ClientRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
            {
                SetupSeason(winter);
            }
        }
    }

    /// <summary>
    /// Applies a season locally without networking. Only 1 selects winter; 0, -1 or any other value
    /// selects desert.
    /// </summary>
    public void SetupSeason(int winter)
    {
        //we're gonna enable winter mode
        if (winter == 1)
        {
            foreach(VCCactus cactus in cactuses)
            {
                cactus.SetCactusMaterial(true);
            }

            //disable the desert objects
            foreach (GameObject obj in desertObjects)
            {
                obj.SetActive(false);
            }

            //enable the snow objects
            foreach (GameObject obj in snowyObjects)
            {
                obj.SetActive(true);
            }

            //set the snowy terrain mat
            vacuityTerrain.material = snowyTerrainMat;
            //set that attribute for whatever its used for lol
            vacuityTerrain.tag = "Snow";

            //set the hangar snow mesh enabled
            shipDecals.gameObject.SetActive(true);
            // Starts the per-frame copy of the ship's pose onto the decals, which also waits on
            // gameStarted.
            updateShipDecals = true;

            //set the sun color
            sunWithShadows.color = winterSunWithShadowsColor;

            isWinter = true;
        }
        //we're gonna do the default behaviour
        else
        {
            foreach (VCCactus cactus in cactuses)
            {
                cactus.SetCactusMaterial(false);
            }

            //enable the desert objects
            foreach (GameObject obj in desertObjects)
            {
                obj.SetActive(true);
            }

            //disable the snow objects
            foreach (GameObject obj in snowyObjects)
            {
                obj.SetActive(false);
            }

            //set the desert terrain mat
            vacuityTerrain.material = desertTerrainMat;
            //set that attribute for whatever its used for lol
            vacuityTerrain.tag = "Gravel";

            //set the hangar snow mesh disabled
            shipDecals.gameObject.SetActive(false);
            // Stops Update from moving the decals, which are hidden in this branch.
            updateShipDecals = false;

            //set the sun color
            sunWithShadows.color = desertSunWithShadowsColor;

            isWinter = false;
        }
    }

    /// <summary>
    /// Goes through the server so the corpse animation plays on all peers, not just the caller.
    /// </summary>
    public void TriggerYellowGuyCorpse()
    {
        TriggerYellowGuyCorpse_ServerRpc();
    }

    [ServerRpc (RequireOwnership = false)]
    public void TriggerYellowGuyCorpse_ServerRpc()
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(408892450u, default(ServerRpcParams), RpcDelivery.Reliable);
                __endSendServerRpc(ref bufferWriter, 408892450u, default(ServerRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
            {
                TriggerYellowGuyCorpse_ClientRpc();
            }
        }
    }

    [ClientRpc]
    public void TriggerYellowGuyCorpse_ClientRpc()
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendClientRpc(2589715123u, default(ClientRpcParams), RpcDelivery.Reliable);
                __endSendClientRpc(ref bufferWriter, 2589715123u, default(ClientRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
            {
                // Each client plays the fall trigger and hides the knife when the broadcast
                // arrives.
                yellowGuyAnimator.SetTrigger("fall");
                knifeObject.SetActive(false);
            }
        }
    }

    private void Start()
    {
        // Invoke looks the method up by its name string, so SetStartCheck must keep that exact
        // name.
        Invoke("SetStartCheck", 3f);
    }

    public void SetStartCheck()
    {
        startChecking = true;
    }

    private void Update()
    {
        // Copies the ship's world pose every frame rather than parenting the decals, so they
        // follow the ship while the level stays loaded.
        if (updateShipDecals && gameStarted)
        {
            shipDecals.transform.position = ship.transform.position;
            shipDecals.transform.rotation = ship.transform.rotation;
        }

        if (!startChecking)
            return;

        if (!gameStarted)
        {
            // Waits for the count of fully loaded players to reach the connected count; with 4
            // connected players nothing happens until the fourth one loads.
            if (StartOfRound.Instance.fullyLoadedPlayers.Count >= GameNetworkManager.Instance.connectedPlayers)
            {
                ship = GameObject.Find("HangarShip").transform;

                if (shipDecals == null)
                {
                    shipDecals = GameObject.Find("_ShipDecals_").transform;                    
                }

                // Only the owner drives the selection; other peers simply mark the game as started
                // and wait for the RPCs.
                if (IsOwner)
                    CallActivateCutscene_Later();

                // Set on every peer so this block runs once and decal following can begin.
                gameStarted = true;
            }
        }
    }

    /// <summary>
    /// Removes the decal object whenever this component goes away. shipDecals is used without a
    /// null check, so it must be assigned by then.
    /// </summary>
    private void OnDestroy()
    {
        shipDecals.parent = null;
        Destroy(shipDecals.gameObject);
    }

    /// <summary>
    /// Owner-side selection, in this order: season RPC, boombox hook, then the cutscene index. A
    /// non-owner only reaches the logging and the final flag reset.
    /// </summary>
    public void CallActivateCutscene_Later()
    {
        if (StartOfRound.Instance != null)
        {
            if (IsOwner)
            {
                if (!VacuityTorsanor.fixedSeason)
                {
                    // The same map seed always yields the same season, because the season is drawn
                    // from a System.Random seeded with it.
                    SERVER_SEASON = GetRandomIntFromSeed(StartOfRound.Instance.randomMapSeed);
                }
                else
                {
                    // With a fixed season, the winterMode setting maps false to 0 and true to 1.
                    if (!VacuityTorsanor.winterMode)
                        SERVER_SEASON = 0;
                    else
                        SERVER_SEASON = 1;
                }

                //send RPC with the server season value
                SetupSeason_ServerRpc(SERVER_SEASON);

                // The boombox is notified only from the owner, after the season has been sent.
                VacuityBoombox boombox = FindObjectOfType<VacuityBoombox>();
                if (boombox != null)
                    boombox.CallLaterOnceBoombox();
            }

            VacuityTorsanor.Logger.LogInfo("Selected season value: " + SERVER_SEASON);
        }
        else
        {
            VacuityTorsanor.Logger.LogError("StartOfRound.Instance is null. Cannot send season info!!!");
        }

        //HOST ONLY LOGIC
        if (IsOwner)
        {
            // Reads the fixed-variant settings fresh on each activation.
            fixedIndexValue = VacuityTorsanor.fixedCutsceneIndex;
            fixedIndex = VacuityTorsanor.fixedCutsceneToggled;

            //vars
            int sendIndex;

            //not randomize!
            if (fixedIndex)
            {
                // The fixed path sends its index and returns before the rotation, so PlayerPrefs
                // is left untouched and startChecking is not cleared. The start check still does
                // not rerun, because gameStarted is already true.
                ActivateCutsceneObjectServerRpc(fixedIndexValue);
                return;
            }

            //random logic
            sendIndex = PlayerPrefs.GetInt("Vac_CutsceneIndex", 0);
            // A stored value outside cutsceneDayObjects' range sends nothing, so peers keep their
            // current objects, but the rotation below still advances.
            if (sendIndex >= 0 && sendIndex < cutsceneDayObjects.Count)
            {

                ActivateCutsceneObjectServerRpc(sendIndex);
            }

            cutsceneIndex = sendIndex;

            //logic for the next cycle
            if (lastIndex >= sendIndex + 1)
            {
                // Advances the stored index by one until it would pass lastIndex, then wraps. With
                // lastIndex 3: stored 2 writes 3; stored 3 fails the check 3 >= 4 and writes 0.
                PlayerPrefs.SetInt("Vac_CutsceneIndex", sendIndex + 1);
            }
            else
            {
                PlayerPrefs.SetInt("Vac_CutsceneIndex", 0);
            }
        }

        // Disables the load check on this peer once activation is done.
        startChecking = false;
    }



    /// <summary>
    /// Deterministic for a given seed; the upper bound 2 is exclusive, so only 0 and 1 can come
    /// back.
    /// </summary>
    public int GetRandomIntFromSeed(int mapSeed)
    {
        System.Random random = new System.Random(mapSeed);
        return random.Next(0, 2); // 0 or 1
    }


    /// <summary>
    /// C# remainder keeps the sign of the dividend, so a negative odd seed yields -1 rather than 1.
    /// </summary>
    private int GetValueBasedOnSeed(int seed)
    {
        return seed % 2; // Returns 0 or 1 based on the seed value
    }



    /// <summary>
    /// Stores the index on the server, then broadcasts it; rpcParams carries the sender's
    /// parameters when entered from the handler.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void ActivateCutsceneObjectServerRpc(int index, ServerRpcParams rpcParams = default)
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(100129372u, rpcParams, RpcDelivery.Reliable);
                BytePacker.WriteValueBitPacked(bufferWriter, index);
                __endSendServerRpc(ref bufferWriter, 100129372u, rpcParams, RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
            {
                cutsceneIndex = index;

                ActivateCutsceneObjectClientRpc(cutsceneIndex);
                VacuityTorsanor.Logger.LogWarning("! Activate Cutscene server RPC !");
            }
        }
    }

    /// <summary>
    /// Each client disables every variant and then enables at most one, so a repeat call leaves a
    /// single active variant. An out-of-range index leaves all of them off.
    /// </summary>
    [ClientRpc]
    private void ActivateCutsceneObjectClientRpc(int index)
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendClientRpc(712420259u, default(ClientRpcParams), RpcDelivery.Reliable);
                BytePacker.WriteValueBitPacked(bufferWriter, index);
                __endSendClientRpc(ref bufferWriter, 712420259u, default(ClientRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
            {
                cutsceneIndex = index;
                VacuityTorsanor.Logger.LogWarning("! Activate Cutscene client RPC !");

                // Disable all objects first
                foreach (GameObject obj in cutsceneDayObjects)
                {
                    obj.SetActive(false);
                }

                //if the index points to the exact EMT
                if (index >= 0 && index < cutsceneDayObjects.Count)
                {
                    // Every client runs this, so the server gets one door request per client; the
                    // calledWorker latch absorbs the duplicates.
                    cutsceneDayObjects[index].SetActive(true);

                    //open doors if we the mr worker
                    if (index == 3) { OpenDoorWorker(); return; }
                }
            }
        }
    }



    /// <summary>
    /// Goes through the server so every client runs the door animation.
    /// </summary>
    public void OpenDoorWorker()
    {
        OpenDoorWorker_ServerRpc();
    }

    [ServerRpc (RequireOwnership = false)]
    public void OpenDoorWorker_ServerRpc()
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(3053071387u, default(ServerRpcParams), RpcDelivery.Reliable);
                __endSendServerRpc(ref bufferWriter, 3053071387u, default(ServerRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
            {
                OpenDoorWorker_ClientRpc();
            }
        }
    }

    [ClientRpc]
    public void OpenDoorWorker_ClientRpc()
    {
        NetworkManager networkManager = base.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendClientRpc(299160354u, default(ClientRpcParams), RpcDelivery.Reliable);
                __endSendClientRpc(ref bufferWriter, 299160354u, default(ClientRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
            {
                // Ignores every broadcast after the first on this client.
                if (calledWorker)
                    return;

                foreach (Animator anim in doorWorkerAnimators)
                    anim.SetTrigger("openDoor"); 

                // Bunker door decision is deferred so it follows the door animation started above.
                StartCoroutine(DoorWorkerCallInteractTrigger());
                calledWorker = true;
            }
        }
    }

    private IEnumerator DoorWorkerCallInteractTrigger()
    {
        yield return new WaitForSeconds(3.2f);
        // Opens the bunker door when cutsceneIndex is 0 or less, 2, or 5. For example, -1 and 2
        // open it; 1 and 4 do not.
        if (!(cutsceneIndex > 0 && cutsceneIndex != 2) || cutsceneIndex == 5)
            bunkerDoor.OpenDoor();
    }

    /// <summary>
    /// Maps each RPC id to its handler at load, before any message can arrive. Each id must equal
    /// the one the matching method passes when it sends.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    internal static void InitializeRPCS_VacuityCutsceneManager()
    {
        NetworkManager.__rpc_func_table.Add(1964511085u, __rpc_handler_1964511085);
        NetworkManager.__rpc_func_table.Add(2959014072u, __rpc_handler_2959014072);
        NetworkManager.__rpc_func_table.Add(408892450u, __rpc_handler_408892450);
        NetworkManager.__rpc_func_table.Add(2589715123u, __rpc_handler_2589715123);
        NetworkManager.__rpc_func_table.Add(100129372u, __rpc_handler_100129372);
        NetworkManager.__rpc_func_table.Add(712420259u, __rpc_handler_712420259);
        NetworkManager.__rpc_func_table.Add(3053071387u, __rpc_handler_3053071387);
        NetworkManager.__rpc_func_table.Add(299160354u, __rpc_handler_299160354);
    }

    /// <summary>
    /// Reads winter in the order it was written, then sets the server stage so
    /// SetupSeason_ServerRpc runs its body instead of resending. The stage is reset to None so
    /// later direct calls send again.
    /// </summary>
    private static void __rpc_handler_1964511085(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            ByteUnpacker.ReadValueBitPacked(reader, out int winter);
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((VacuityCutsceneManager)target).SetupSeason_ServerRpc(winter);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// Client-side mirror of the handler above, which leads into SetupSeason on this peer.
    /// </summary>
    private static void __rpc_handler_2959014072(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            ByteUnpacker.ReadValueBitPacked(reader, out int winter);
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((VacuityCutsceneManager)target).SetupSeason_ClientRpc(winter);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// Carries no payload; it only switches the stage around the server call.
    /// </summary>
    private static void __rpc_handler_408892450(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((VacuityCutsceneManager)target).TriggerYellowGuyCorpse_ServerRpc();
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    private static void __rpc_handler_2589715123(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((VacuityCutsceneManager)target).TriggerYellowGuyCorpse_ClientRpc();
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// Passes the sender's ServerRpcParams through to the server method.
    /// </summary>
    private static void __rpc_handler_100129372(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            ByteUnpacker.ReadValueBitPacked(reader, out int index);
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((VacuityCutsceneManager)target).ActivateCutsceneObjectServerRpc(index, rpcParams.Server);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    private static void __rpc_handler_712420259(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            ByteUnpacker.ReadValueBitPacked(reader, out int index);
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((VacuityCutsceneManager)target).ActivateCutsceneObjectClientRpc(index);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// Server handler for the door request; it has no payload.
    /// </summary>
    private static void __rpc_handler_3053071387(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((VacuityCutsceneManager)target).OpenDoorWorker_ServerRpc();
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    private static void __rpc_handler_299160354(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        NetworkManager networkManager = target.NetworkManager;
        if (networkManager != null && networkManager.IsListening)
        {
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((VacuityCutsceneManager)target).OpenDoorWorker_ClientRpc();
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }
}
