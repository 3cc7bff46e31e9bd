/*
 * Drives a crab enemy that alternates between hiding as a gift box players can grab and running
 * across the nav mesh. The host checks in DoAIInterval whether a running crab has stopped and
 * sends a server RPC, whose client RPC moves every client to Idle with the box interactable. A
 * local interact sends PickupCrabServerRpc, which fans out to PickupCrabClientRpc and, after a
 * short delay, attaches the crab to that player in Grabbed. Drops go through the same
 * server-to-client path or come from HitEnemy, and end in DropCrabOnLocalClient, which returns the
 * crab to Running or Death.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using GameNetcodeStuff;
using SolidLib.Utils;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using Random = System.Random;

namespace Surfaced;

internal class BellCrabAI : EnemyAI
{
    /// <summary>
    /// The integer values 0 to 3 serve as both the behaviour state index and the animator's State
    /// parameter, so reordering members changes both.
    /// </summary>
    private enum State
    {
        Idle,
        Running,
        Grabbed,
        Death
    }

    /// <summary>
    /// NavMeshAgent speed used whenever the crab is released or allowed to run; pickup and pop-in
    /// set the speed to zero.
    /// </summary>
    public float BellCrabRunSpeed = 18f;
    public InteractTrigger Interact_Script;
    /// <summary>
    /// Set true in PickupCrabDelay and false in DropCrabOnLocalClient; Update sets it back to true
    /// while the state is Grabbed.
    /// </summary>
    [NonSerialized] public bool isAttached;
    [NonSerialized] public PlayerControllerB playerHoldingCrab;
    /// <summary>
    /// Values written to ScanNode.nodeType by SetScanNodeType; choosing ScrapNodeType also rolls a
    /// new scrap value.
    /// </summary>
    private static int EnemyNodeType = 1;
    private static int ScrapNodeType = 2;

    /// <summary>
    /// Both generators are seeded with the map seed, so clients that make the same calls in the
    /// same order get the same values; this one picks snip clips and peek delays.
    /// </summary>
    private Random BellCrabRandom;
    private Random ScanNodeRandom;

    public AudioClip DeathSoundClip;

    public AudioClip BellLandSoundClip;

    public AudioClip[] SnipSoundClips;

    public AudioClip ScuttleSoundClip;

    public AudioClip PopInSoundClip;

    public AudioClip PopOutSoundClip;

    public AudioClip GrabbedSoundClip;

    public AudioClip PickupSoundClip;

    public ScanNodeProperties ScanNode;

    public NetworkTransform NetTransform;


    /// <summary>
    /// Kept so a new hit can stop the running cooldown and start it again.
    /// </summary>
    private Coroutine recentlyDamagedCoroutine;

    /// <summary>
    /// True for one second after a surviving hit; while set, pickups are cancelled and the host
    /// will not send the crab to Idle.
    /// </summary>
    private bool recentlyDamaged;
    /// <summary>
    /// Makes the host send only one drop per dead holder; DropCrabOnLocalClient clears it again.
    /// </summary>
    private bool dropSent;
    private bool testBuild = false;
    private LineRenderer line;

    /// <summary>
    /// The real creature scan ID, held here while the scan node carries -1, so scanning the
    /// disguised box does not register the creature; it is passed to AttemptScanNewCreature on
    /// pickup or hit.
    /// </summary>
    private int creatureID;

    public override void Start()
    {
        base.Start();
        creatureID = ScanNode.creatureScanID;
        ScanNode.creatureScanID = -1;
        isAttached = false;
        agent.enabled = true;
        FindNextWanderPoint();
        // The crab begins in Running with a destination already chosen, so it runs before it first
        // hides.
        SwitchToBehaviourStateOnLocalClient((int)State.Running);
        creatureAnimator.SetInteger("State", (int)State.Running);
        transform.localScale = new Vector3(1f, 1f, 1f);
        Interact_Script.onInteract.AddListener(TriggerInteract);
        agent.speed = BellCrabRunSpeed;
        agent.acceleration = 100f;
        // Same seed as ScanNodeRandom, but a separate generator, so snip and peek draws do not
        // shift the scrap values.
        BellCrabRandom = new Random(StartOfRound.Instance.randomMapSeed);
        ScanNodeRandom = new Random(StartOfRound.Instance.randomMapSeed);
        // Runs until the enemy dies.
        StartCoroutine(DoPeakingCoroutine());
        SetScanNodeType(ScrapNodeType);
        Interact_Script.hoverTip = "Grab : [E]";
        if (testBuild)
        {
            line = gameObject.AddComponent<LineRenderer>();
            line.widthMultiplier = 0.2f;
        }
    }

    /// <summary>
    /// Choosing the scrap type draws a new value each time. With a multiplier of 1, Next(30, 70)
    /// gives 30 to 69 because the upper bound is exclusive; with 0.5 it becomes Next(15, 35). The
    /// enemy type clears the value text.
    /// </summary>
    public void SetScanNodeType(int type)
    {
        ScanNode.nodeType = type;
        if (type == ScrapNodeType)
        {
            ScanNode.headerText = "Gift Box";
            ScanNode.scrapValue = ScanNodeRandom.Next(
                (int)(30f * RoundManager.Instance.scrapValueMultiplier),
                (int)(70f * RoundManager.Instance.scrapValueMultiplier));
            ScanNode.subText = "Value: " + ScanNode.scrapValue;
        }
        else
        {
            ScanNode.headerText = "Gift Crab";
            ScanNode.subText = "";
        }
    }

    /// <summary>
    /// Tries up to four random points within 30 units using the path check, stopping at the first
    /// one accepted; if all four fail, it sets a fifth random point without the check.
    /// </summary>
    private void FindNextWanderPoint()
    {
        var found = false;
        for (var i = 0; i < 4; i++)
        {
            found = SetDestinationToPosition(
                RoundManager.Instance.GetRandomNavMeshPositionInRadius(transform.position, 30f), true);
            if (found) break;
        }

        if (!found)
            SetDestinationToPosition(
                RoundManager.Instance.GetRandomNavMeshPositionInRadius(transform.position, 30f));
    }


    /// <summary>
    /// Only an Idle crab can be grabbed, and the camera ray must hit something on the interactable
    /// mask within grab distance. The trigger is disabled on the client that interacted, but only
    /// the local player's own interaction sends the pickup request.
    /// </summary>
    public void TriggerInteract(PlayerControllerB player)
    {
        if (currentBehaviourStateIndex != (int)State.Idle) return;
        if (!Physics.Raycast(player.gameplayCamera.transform.position, player.gameplayCamera.transform.forward,
                player.grabDistance, player.interactableObjectsMask)) return;
        player.SetHoverTipAndCurrentInteractTrigger();
        Interact_Script.interactable = false;
        Interact_Script.hasTriggered = true;
        if (isAttached || player != GameNetworkManager.Instance.localPlayerController) return;
        // Array.IndexOf returns -1 for a player not in the array, and the server rejects that
        // index through IsValidPlayerIndex.
        PickupCrabServerRpc(Array.IndexOf(StartOfRound.Instance.allPlayerScripts, player));
    }

    /// <summary>
    /// Works in two phases. A local call runs with a stage other than Server, so the arguments are
    /// serialized and sent under this ID. The registered handler then calls the method again with
    /// the stage set to Server, and only a server or host goes on to run the body.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void PickupCrabServerRpc(int playerID)
    {
        var networkManager = NetworkManager;
        if (networkManager is not { IsListening: true }) return;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
        {
            var bufferWriter = __beginSendServerRpc(487414722U, default, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(bufferWriter, playerID);
            __endSendServerRpc(ref bufferWriter, 487414722U, default, RpcDelivery.Reliable);
        }

        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) return;
        // Invalid indices are dropped here, so clients never receive them.
        if (!IsValidPlayerIndex(playerID)) return;
        PickupCrabClientRpc(playerID);
    }

    /// <summary>
    /// Same two-phase pattern: the server serializes and broadcasts, and each client runs the body
    /// when the handler calls it again with the stage set to Client.
    /// </summary>
    [ClientRpc]
    public void PickupCrabClientRpc(int playerID)
    {
        var networkManager = NetworkManager;
        if (networkManager is not { IsListening: true }) return;
        if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
        {
            var bufferWriter = __beginSendClientRpc(1614733662U, default, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(bufferWriter, playerID);
            __endSendClientRpc(ref bufferWriter, 1614733662U, default, RpcDelivery.Reliable);
        }

        if (__rpc_exec_stage != __RpcExecStage.Client || !networkManager.IsClient && !networkManager.IsHost) return;
        StartCoroutine(PickupCrabDelay(playerID));
    }

    /// <summary>
    /// Waits 0.12 s and gives up if a hit landed within the last second. Any previous holder is
    /// released first, then the new holder is set up with both hands full and any held items
    /// dropped, and the crab enters Grabbed.
    /// </summary>
    public IEnumerator PickupCrabDelay(int playerID)
    {
        yield return new WaitForSeconds(0.12f);
        LogIfDebugBuild("Pickup");
        if (recentlyDamaged) yield break;
        if (!IsValidPlayerIndex(playerID)) yield break;
        var player = StartOfRound.Instance.allPlayerScripts[playerID];
        if (playerHoldingCrab != null)
        {
            playerHoldingCrab.twoHanded = false;
            playerHoldingCrab.isHoldingObject = false;
            playerHoldingCrab = null;
        }

        if (player == null) yield break;
        player.inAnimationWithEnemy = this;
        isAttached = true;
        // The agent is turned off so the nav mesh does not pull the crab away while Update pins it
        // to the holder's arm.
        agent.enabled = false;
        agent.speed = 0f;
        Interact_Script.interactable = false;
        // Once grabbed, the crab shows as an enemy on scans and its creature entry is registered.
        SetScanNodeType(EnemyNodeType);
        HUDManager.Instance.AttemptScanNewCreature(creatureID);
        playerHoldingCrab = player;
        playerHoldingCrab.twoHanded = true;
        playerHoldingCrab.isGrabbingObjectAnimation = true;
        playerHoldingCrab.isHoldingObject = true;
        playerHoldingCrab.hoveringOverTrigger = null;
        playerHoldingCrab.DropAllHeldItems(true);
        SwitchToBehaviourStateOnLocalClient((int)State.Grabbed);
        creatureAnimator.SetInteger("State", (int)State.Grabbed);
        PlayGrabbedSFX();
    }

    /// <summary>
    /// The host sends this from Update when the holder dies. The server broadcasts the drop and
    /// picks a new destination, because only this side makes that choice here.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void DropCrabServerRpc(int playerID)
    {
        var networkManager = NetworkManager;
        if (networkManager is not { IsListening: true }) return;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
        {
            var bufferWriter = __beginSendServerRpc(510543919U, default, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(bufferWriter, playerID);
            __endSendServerRpc(ref bufferWriter, 510543919U, default, RpcDelivery.Reliable);
        }

        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) return;
        if (!IsValidPlayerIndex(playerID)) return;
        DropCrabClientRpc(playerID);
        FindNextWanderPoint();
    }

    [ClientRpc]
    public void DropCrabClientRpc(int playerID)
    {
        var networkManager = NetworkManager;
        if (networkManager is not { IsListening: true }) return;
        if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
        {
            var bufferWriter = __beginSendClientRpc(887584623U, default, RpcDelivery.Reliable);
            BytePacker.WriteValueBitPacked(bufferWriter, playerID);
            __endSendClientRpc(ref bufferWriter, 887584623U, default, RpcDelivery.Reliable);
        }

        if (__rpc_exec_stage != __RpcExecStage.Client || !networkManager.IsClient && !networkManager.IsHost) return;
        if (!IsValidPlayerIndex(playerID)) return;
        var player = StartOfRound.Instance.allPlayerScripts[playerID];
        player.inAnimationWithEnemy = null;
        LogIfDebugBuild("Dropped by any player - should always run on all clients");
        StartCoroutine(DropCrabDelay(playerID));
    }

    /// <summary>
    /// Falls back to the current holder when no player is given. Restores the agent, clears the
    /// holder and dropSent, and uses enemyHP to choose between Running and Death. For example, a
    /// drop after a fatal hit leaves HP at 0 or below and takes the Death branch.
    /// </summary>
    public void DropCrabOnLocalClient(PlayerControllerB player = null)
    {
        if (player == null) player = playerHoldingCrab;
        if (isAttached || player != null)
        {
            LogIfDebugBuild("Played bell dropping sound effects.");
            PlayDropBellSFX();
        }

        if (player != null)
            player.SetHoverTipAndCurrentInteractTrigger();
        isAttached = false;
        agent.enabled = true;
        agent.speed = BellCrabRunSpeed;
        // Control tips are cleared only on the machine of the player who was holding the crab.
        if (GameNetworkManager.Instance.localPlayerController == player) HUDManager.Instance.ClearControlTips();
        if (player != null)
        {
            player.twoHanded = false;
            player.inAnimationWithEnemy = null;
            player.isHoldingObject = false;
            player.isGrabbingObjectAnimation = false;
        }

        Interact_Script.interactable = false;
        playerHoldingCrab = null;
        dropSent = false;
        if (enemyHP > 0)
        {
            SwitchToBehaviourStateOnLocalClient((int)State.Running);
            creatureAnimator.SetInteger("State", (int)State.Running);
        }
        else
        {
            agent.enabled = false;
            SwitchToBehaviourStateOnLocalClient((int)State.Death);
            creatureAnimator.SetTrigger("Death");
            creatureAnimator.SetInteger("State", (int)State.Death);
        }
    }

    /// <summary>
    /// Checks the index again after the 0.2 s wait, then releases the crab through
    /// DropCrabOnLocalClient.
    /// </summary>
    public IEnumerator DropCrabDelay(int playerID)
    {
        yield return new WaitForSeconds(.2f);
        if (!IsValidPlayerIndex(playerID)) yield break;
        var player = StartOfRound.Instance.allPlayerScripts[playerID];
        DropCrabOnLocalClient(player);
    }

    /// <summary>
    /// Accepts 0 up to Length - 1; with four players, -1 and 4 are rejected, as is any index when
    /// the array is null.
    /// </summary>
    private static bool IsValidPlayerIndex(int playerID)
    {
        var players = StartOfRound.Instance.allPlayerScripts;
        return players != null && playerID >= 0 && playerID < players.Length;
    }

    /// <summary>
    /// Does nothing without a holder. Otherwise it applies the configured damage with the Snipping
    /// cause, forces held items out of the holder's hands, and plays a random snip clip, since
    /// Next(0, Length) picks 0 to Length - 1.
    /// </summary>
    public void snipPlayer()
    {
        if (playerHoldingCrab != null)
        {
            playerHoldingCrab.DamagePlayer(Plugin.BoundConfig.BellCrabDamageValue.Value, true, true,
                CauseOfDeath.Snipping);
            playerHoldingCrab.DropAllHeldItems(true);
            PlayCreatureSound(SnipSoundClips[BellCrabRandom.Next(0, SnipSoundClips.Length)]);
        }
    }

    /// <summary>
    /// Each wait is NextDouble() * 10 + 10, so it lasts 10 to under 20 seconds; Peak only fires if
    /// the crab is Idle when the wait ends. Death ends the loop at the next check.
    /// </summary>
    public IEnumerator DoPeakingCoroutine()
    {
        while (!isEnemyDead)
        {
            yield return new WaitForSeconds((float)BellCrabRandom.NextDouble() * 10f + 10f);
            if (currentBehaviourStateIndex == (int)State.Idle) creatureAnimator.SetTrigger("Peak");
        }
    }

    /// <summary>
    /// Stops the agent, lets the trigger fire again, and switches back to the scrap scan type,
    /// which rolls a new value.
    /// </summary>
    public void PlayPopInSFX()
    {
        PlayCreatureSound(PopInSoundClip);
        agent.speed = 0;
        Interact_Script.hasTriggered = false;
        SetScanNodeType(ScrapNodeType);
    }

    public void PlayPopOutSFX()
    {
        PlayCreatureSound(PopOutSoundClip);
        SetScanNodeType(EnemyNodeType);
    }

    /// <summary>
    /// Stop cuts any looping scuttle before the death clip plays as a one-shot.
    /// </summary>
    public void PlayDeathSFX()
    {
        creatureSFX.Stop();
        creatureSFX.PlayOneShot(DeathSoundClip);
    }

    public void PlayDropBellSFX()
    {
        creatureSFX.PlayOneShot(BellLandSoundClip);
    }

    /// <summary>
    /// Starts the looping scuttle only if it is not already the clip playing, and hands the stop
    /// over to a coroutine that waits for Idle.
    /// </summary>
    public void PlayFootstepSFX()
    {
        if (creatureSFX.clip != ScuttleSoundClip || !creatureSFX.isPlaying)
        {
            PlayCreatureSound(ScuttleSoundClip, true);
            StartCoroutine(StopScuttleSound());
        }
    }

    public IEnumerator StopScuttleSound()
    {
        yield return new WaitUntil(() => currentBehaviourStateIndex == (int)State.Idle);
        creatureSFX.Stop();
    }

    public void PlayGrabbedSFX()
    {
        creatureSFX.PlayOneShot(PickupSoundClip);
        creatureSFX.PlayOneShot(GrabbedSoundClip);
    }

    /// <summary>
    /// Replaces the clip on the shared audio source; the PlayOneShot calls elsewhere play on top of
    /// it without changing it.
    /// </summary>
    public void PlayCreatureSound(AudioClip clip, bool loop = false)
    {
        creatureSFX.loop = loop;
        creatureSFX.clip = clip;
        creatureSFX.Play();
    }

    /// <summary>
    /// Every caller hides the model once HP is gone, but only the server spawns the scrap item and
    /// despawns the network object 0.8 s later.
    /// </summary>
    public void spawnCrabScrap()
    {
        if (enemyHP <= 0) HideEnemyGameObject();

        if (!(IsServer && enemyHP <= 0)) return;
        SolidLibUtils.Instance.SpawnItem("Bell Crab Scrap", transform.position, newscrap => { });
        StartCoroutine(delayDestroy());
    }

    public void HideEnemyGameObject()
    {
        transform.Find("BellCrab").gameObject.SetActive(false);
    }

    public IEnumerator delayDestroy()
    {
        yield return new WaitForSeconds(0.8f);
        LogIfDebugBuild("Destoyed");
        NetworkObject.Despawn();
    }


    /// <summary>
    /// The base hit sound plays only when more than 1 HP remains before this hit. With 2 HP and
    /// force 1, the sound plays, HP drops to 1, and the crab runs with a fresh cooldown. With 1 HP,
    /// there is no sound, HP drops to 0, and the Death path follows.
    /// </summary>
    public override void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false,
        int hitID = -1)
    {
        LogIfDebugBuild($"I hit you");
        if (enemyHP > 1) base.HitEnemy(force, playerWhoHit, true, hitID);
        else base.HitEnemy(force, playerWhoHit, false, hitID);
        enemyHP -= force;
        Interact_Script.interactable = false;
        if (playerWhoHit != null)
        {
            LogIfDebugBuild("1");
            HUDManager.Instance.AttemptScanNewCreature(creatureID);
        }

        // Only the owner broadcasts the drop of a carried crab.
        if (isAttached && playerHoldingCrab != null && IsOwner)
        {
            LogIfDebugBuild("2");

            DropCrabClientRpc(Array.IndexOf(StartOfRound.Instance.allPlayerScripts, playerHoldingCrab));
        }

        if (enemyHP > 0)
        {
            LogIfDebugBuild("3");
            if (currentBehaviourStateIndex == (int)State.Idle) creatureAnimator.SetTrigger("PopOut");
            SwitchToBehaviourStateOnLocalClient((int)State.Running);
            creatureAnimator.SetInteger("State", (int)State.Running);
            // Restarting the cooldown means the one-second block counts from the latest hit.
            if (recentlyDamagedCoroutine != null) StopCoroutine(recentlyDamagedCoroutine);
            recentlyDamagedCoroutine = StartCoroutine(RecentlyDamagedCooldown());
        }
        else
        {
            // A grabbed crab dies through DropCrabDelay, because DropCrabOnLocalClient sees HP of
            // 0 or below and picks Death after releasing the holder.
            if (currentBehaviourStateIndex == (int)State.Grabbed)
            {
                LogIfDebugBuild("4");
                StartCoroutine(DropCrabDelay(
                    Array.IndexOf(StartOfRound.Instance.allPlayerScripts, playerHoldingCrab)));
            }
            else
            {
                LogIfDebugBuild("5");
                agent.enabled = false;
                SwitchToBehaviourStateOnLocalClient((int)State.Death);
                creatureAnimator.SetTrigger("Death");
                creatureAnimator.SetInteger("State", (int)State.Death);
            }
        }
    }

    public IEnumerator RecentlyDamagedCooldown()
    {
        LogIfDebugBuild("started timer");
        recentlyDamaged = true;
        yield return new WaitForSeconds(1f);
        LogIfDebugBuild("ended timer");
        recentlyDamaged = false;
    }

    /// <summary>
    /// Treats any near-zero speed as arrival, so an agent that is blocked also counts as having
    /// arrived.
    /// </summary>
    private bool HasReachedDestination()
    {
        if (agent.velocity.magnitude <= 0.01)
        {
            LogIfDebugBuild("reached");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Because of Conditional, calls to this method and the evaluation of their arguments are
    /// removed unless DEBUG is defined.
    /// </summary>
    [Conditional("DEBUG")]
    private void LogIfDebugBuild(string text)
    {
        Plugin.Logger.LogInfo(text);
    }

    public void AnimationEventCanRun()
    {
        LogIfDebugBuild("Starting to move");
        agent.speed = BellCrabRunSpeed;
    }

    /// <summary>
    /// In Grabbed with no holder known, the nearest spawned, controlled, living player becomes the
    /// holder, or null if there is none; otherwise the holder link and isAttached are set again.
    /// The rest of the method is skipped once the enemy is dead.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (currentBehaviourStateIndex == (int)State.Grabbed && playerHoldingCrab == null)
            playerHoldingCrab = StartOfRound.Instance.allPlayerScripts.Where(x =>
                    x.IsSpawned && x.isPlayerControlled && !x.isPlayerDead)
                .Select(player => new
                {
                    Player = player,
                    Distance = Vector3.Distance(player.transform.position, transform.position)
                })
                .OrderBy(x => x.Distance)
                .FirstOrDefault()?.Player;
        else if (currentBehaviourStateIndex == (int)State.Grabbed)
            if (playerHoldingCrab.inAnimationWithEnemy != this || !isAttached)
            {
                playerHoldingCrab.inAnimationWithEnemy = this;
                isAttached = true;
            }

        if (isEnemyDead) return;
        if (playerHoldingCrab != null)
        {
            // As long as there is a holder, the state is set to Grabbed every frame.
            SwitchToBehaviourStateOnLocalClient((int)State.Grabbed);
            creatureAnimator.SetInteger("State", (int)State.Grabbed);
            // Only the host sends the drop when the holder dies, and only once until the drop
            // clears the holder.
            if (playerHoldingCrab.isPlayerDead && IsHost && !dropSent)
            {
                dropSent = true;
                DropCrabServerRpc(Array.IndexOf(StartOfRound.Instance.allPlayerScripts, playerHoldingCrab));
            }
        }

        // LookRotation of (own position minus player position) turns the crab away from the
        // nearest player within 20 units while it runs free.
        if (!isAttached && currentBehaviourStateIndex == (int)State.Running)
        {
            var closestPlayer = FindClosestPlayer(20f);
            if (closestPlayer != null)
                transform.rotation = Quaternion.LookRotation(
                    Vector3.Normalize(transform.position - closestPlayer.transform.position),
                    Vector3.up);
        }

        // Holds the crab 0.7 units in front of the holder's bodyParts[5] and matches the holder's
        // rotation, but only while the holder has health left.
        if (playerHoldingCrab != null && isAttached && playerHoldingCrab.health > 0)
        {
            playerHoldingCrab.playerBodyAnimator.SetLayerWeight(
                playerHoldingCrab.playerBodyAnimator.GetLayerIndex("HoldingItemsBothHands"),
                1f);
            var leftArmTransform = playerHoldingCrab.bodyParts[5].transform;
            transform.position = leftArmTransform.position;
            transform.position += transform.forward * 0.7f;
            transform.rotation = playerHoldingCrab.transform.rotation;
        }
    }


    /// <summary>
    /// Same two-phase pattern with no arguments; the server passes the request on to every client.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void HandleGoingFromRunningToIdleServerRpc()
    {
        var networkManager = NetworkManager;
        if (networkManager is not { IsListening: true }) return;
        if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
        {
            var bufferWriter = __beginSendServerRpc(789925258U, default, RpcDelivery.Reliable);
            __endSendServerRpc(ref bufferWriter, 789925258U, default, RpcDelivery.Reliable);
        }

        if (__rpc_exec_stage != __RpcExecStage.Server || !networkManager.IsServer && !networkManager.IsHost) return;
        HandleGoingFromRunningToIdleClientRpc();
    }

    /// <summary>
    /// Resets the rotation, plays PopIn, makes the box grabbable again, sets -1 as the scan node's
    /// creature ID again, and picks the next destination for when the crab runs again.
    /// </summary>
    [ClientRpc]
    public void HandleGoingFromRunningToIdleClientRpc()
    {
        var networkManager = NetworkManager;
        if (networkManager is not { IsListening: true }) return;
        if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
        {
            var bufferWriter = __beginSendClientRpc(2496658613U, default, RpcDelivery.Reliable);
            __endSendClientRpc(ref bufferWriter, 2496658613U, default, RpcDelivery.Reliable);
        }

        if (__rpc_exec_stage != __RpcExecStage.Client || !networkManager.IsClient && !networkManager.IsHost) return;
        LogIfDebugBuild("Handled returning to idle state");
        transform.rotation = Quaternion.identity;
        creatureAnimator.SetTrigger("PopIn");
        Interact_Script.interactable = true;
        Interact_Script.hoverTip = "Grab : [E]";
        SwitchToBehaviourStateOnLocalClient((int)State.Idle);
        ScanNode.creatureScanID = -1;
        creatureAnimator.SetInteger("State", (int)State.Idle);
        FindNextWanderPoint();
    }

    /// <summary>
    /// Only the host makes AI decisions. A Running crab that has stopped and was not hit within the
    /// last second asks the server to send it to Idle.
    /// </summary>
    public override void DoAIInterval()
    {
        if (testBuild)
            StartCoroutine(DrawPath(line, agent));

        base.DoAIInterval();
        if (isEnemyDead || !IsHost) return;
        switch (currentBehaviourStateIndex)
        {
            case (int)State.Idle:
                break;
            case (int)State.Running:
                if (HasReachedDestination())
                    if (!recentlyDamaged)
                        HandleGoingFromRunningToIdleServerRpc();
                break;
            case (int)State.Grabbed:
                break;
        }
    }

    /// <summary>
    /// Called only on test builds. After the frame ends, it draws the agent's path corners, with
    /// point 0 replaced by the agent's current position; a disabled agent draws nothing.
    /// </summary>
    public static IEnumerator DrawPath(LineRenderer line, NavMeshAgent agent)
    {
        if (!agent.enabled) yield break;
        yield return new WaitForEndOfFrame();
        line.SetPosition(0, agent.transform.position);
        line.positionCount = agent.path.corners.Length;
        for (var i = 1; i < agent.path.corners.Length; i++)
            line.SetPosition(i, agent.path.corners[i]);
    }

    /// <summary>
    /// A linear scan over every entry in allPlayerScripts, with no check for alive or controlled
    /// players. A player counts only if strictly closer than the best so far and within
    /// maxDistance, so ties keep the earlier index and null means nobody was in range.
    /// </summary>
    public PlayerControllerB FindClosestPlayer(float maxDistance = 10f)
    {
        PlayerControllerB closestPlayer = null;
        var minDistance = float.MaxValue;
        for (var i = 0; i < StartOfRound.Instance.allPlayerScripts.Length; i++)
        {
            var otherPlayer = StartOfRound.Instance.allPlayerScripts[i];
            var distance = Vector3.Distance(transform.position, otherPlayer.transform.position);
            if (!(distance < minDistance) || !(distance <= maxDistance)) continue;
            minDistance = distance;
            closestPlayer = otherPlayer;
        }

        return closestPlayer;
    }

    /// <summary>
    /// Writes a bool flag followed by the string only when it is not null, so the handler can
    /// rebuild a null name.
    /// </summary>
    [ClientRpc]
    public void DoAnimationClientRpc(string animationName)
    {
        var networkManager = NetworkManager;
        if (networkManager is not { IsListening: true }) return;
        if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
        {
            var bufferWriter = __beginSendClientRpc(4015559398U, default, RpcDelivery.Reliable);
            var hasName = animationName != null;
            bufferWriter.WriteValueSafe(hasName, default);
            if (hasName)
                bufferWriter.WriteValueSafe(animationName);
            __endSendClientRpc(ref bufferWriter, 4015559398U, default, RpcDelivery.Reliable);
        }

        if (__rpc_exec_stage != __RpcExecStage.Client || !networkManager.IsClient && !networkManager.IsHost) return;
        creatureAnimator.SetTrigger(animationName);
    }

    /// <summary>
    /// Runs at load and maps each RPC ID to its handler; each ID must match the one the stub sends,
    /// or the message reaches the wrong method or none.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    internal static void InitializeRPCS_BellCrabAI()
    {
        NetworkManager.__rpc_func_table.Add(487414722u, __rpc_handler_487414722);
        NetworkManager.__rpc_func_table.Add(1614733662u, __rpc_handler_1614733662);
        NetworkManager.__rpc_func_table.Add(510543919u, __rpc_handler_510543919);
        NetworkManager.__rpc_func_table.Add(887584623u, __rpc_handler_887584623);
        NetworkManager.__rpc_func_table.Add(789925258u, __rpc_handler_789925258);
        NetworkManager.__rpc_func_table.Add(2496658613u, __rpc_handler_2496658613);
        NetworkManager.__rpc_func_table.Add(4015559398u, __rpc_handler_4015559398);
    }

    /// <summary>
    /// Reads the arguments in the order the stub wrote them, then sets the stage to Server so the
    /// stub runs its body instead of sending again; the stage goes back to None afterwards.
    /// </summary>
    static void __rpc_handler_487414722(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        var networkManager = target.NetworkManager;
        if ((object)networkManager != null && networkManager.IsListening)
        {
            ByteUnpacker.ReadValueBitPacked(reader, out int playerID);
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((BellCrabAI)target).PickupCrabServerRpc(playerID);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// Mirrors the server handler but sets the stage to Client.
    /// </summary>
    static void __rpc_handler_1614733662(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        var networkManager = target.NetworkManager;
        if ((object)networkManager != null && networkManager.IsListening)
        {
            ByteUnpacker.ReadValueBitPacked(reader, out int playerID);
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((BellCrabAI)target).PickupCrabClientRpc(playerID);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// Handler for the drop request sent to the server.
    /// </summary>
    static void __rpc_handler_510543919(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        var networkManager = target.NetworkManager;
        if ((object)networkManager != null && networkManager.IsListening)
        {
            ByteUnpacker.ReadValueBitPacked(reader, out int playerID);
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((BellCrabAI)target).DropCrabServerRpc(playerID);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// Handler for the drop broadcast to clients.
    /// </summary>
    static void __rpc_handler_887584623(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        var networkManager = target.NetworkManager;
        if ((object)networkManager != null && networkManager.IsListening)
        {
            ByteUnpacker.ReadValueBitPacked(reader, out int playerID);
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((BellCrabAI)target).DropCrabClientRpc(playerID);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// No payload to read; it only sets the stage and calls the stub.
    /// </summary>
    static void __rpc_handler_789925258(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        var networkManager = target.NetworkManager;
        if ((object)networkManager != null && networkManager.IsListening)
        {
            target.__rpc_exec_stage = __RpcExecStage.Server;
            ((BellCrabAI)target).HandleGoingFromRunningToIdleServerRpc();
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// No payload to read; the client side of the return to Idle.
    /// </summary>
    static void __rpc_handler_2496658613(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        var networkManager = target.NetworkManager;
        if ((object)networkManager != null && networkManager.IsListening)
        {
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((BellCrabAI)target).HandleGoingFromRunningToIdleClientRpc();
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }

    /// <summary>
    /// Reads the flag first and the string only when the flag is set, matching the order the stub
    /// writes them.
    /// </summary>
    static void __rpc_handler_4015559398(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
    {
        var networkManager = target.NetworkManager;
        if ((object)networkManager != null && networkManager.IsListening)
        {
            reader.ReadValueSafe(out bool hasName, default);
            string animationName = null;
            if (hasName) reader.ReadValueSafe(out animationName, false);
            target.__rpc_exec_stage = __RpcExecStage.Client;
            ((BellCrabAI)target).DoAnimationClientRpc(animationName);
            target.__rpc_exec_stage = __RpcExecStage.None;
        }
    }
}
