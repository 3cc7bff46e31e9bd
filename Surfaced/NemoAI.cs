/*
 * Runs a wandering fish enemy that follows nearby players and now and then gives them a random
 * timed buff or debuff. Each outcome is chosen on the host and replayed on every client through
 * paired Netcode server and client RPCs. On the host, Update counts down two timers and switches
 * to Follow when a living player comes within 20 units. When the boost timer runs out, it rolls
 * one positive index, one negative index and a 1–100 chance, and sends them for each player within
 * 15 units. The client RPC flags that player in clownfishPlayerData, and the host skips flagged
 * players until the effect coroutine clears the flag.
 */
using GameNetcodeStuff;
using SolidLib.Components;
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

namespace Surfaced
{
    public class NemoAI : ExtendedEnemyAI
    {
        /// <summary>
        /// Seconds until the host next rolls effects. Start sets it from a seeded generator, and
        /// Update re-rolls it each time it reaches zero or below.
        /// </summary>
        private float timeUntilNextBoost = 0f;
        private Vector3 wanderTarget;
        /// <summary>
        /// Per-player flag meaning an effect is active. The effect client RPC sets it to true, and
        /// the end of each effect coroutine sets it back to false. Start fills it with every entry
        /// of allPlayerScripts, so Update's indexer relies on each player being a key.
        /// </summary>
        private Dictionary<PlayerControllerB, bool> clownfishPlayerData = new Dictionary<PlayerControllerB, bool>();
        /// <summary>
        /// Radius passed to GetRandomNavMeshPositionInRadius when Roam picks a new wander point.
        /// </summary>
        private float wanderRadius = 25f;
        private float timeUntilNextRoam;
        /// <summary>
        /// Set by DetectPlayer, and cleared in DoAIInterval when the target is null or dead.
        /// </summary>
        private PlayerControllerB playerToFollow;
        /// <summary>
        /// Players whose fallValueUncapped Update forces to zero every frame while DoNoFallDamage
        /// runs for them.
        /// </summary>
        private List<PlayerControllerB> playerNoFallDamageList = new List<PlayerControllerB>();
        public InteractTrigger Interact_Script;
        public ParticleSystem ConfettiPS;
        /// <summary>
        /// Order matters: the host sends an index into this list and each client maps it back to an
        /// effect, so every peer must hold the same entries in the same order.
        /// </summary>
        private List<PositiveEffect> positiveEffects = new List<PositiveEffect>
        {
            PositiveEffect.IncreaseMovementSpeed,
            PositiveEffect.HealPlayer,
            PositiveEffect.NoFallDamage,
            PositiveEffect.IncreaseJumpHeight,
            PositiveEffect.StaminaRefill,
            PositiveEffect.IncreaseReach
        };
        /// <summary>
        /// Indexed the same way as positiveEffects; the server RPC rejects any index outside its
        /// Count.
        /// </summary>
        private List<NegativeEffect> negativeEffects = new List<NegativeEffect>
        {
            NegativeEffect.DecreaseJumpHeight,
            NegativeEffect.MassiveSpeedIncrease,
            NegativeEffect.SlipperyHands,
            NegativeEffect.StaminaEmpty,
            NegativeEffect.Drunk,
            NegativeEffect.SensitivityDecrease,
            NegativeEffect.StopMoving,
            NegativeEffect.Choked,
        };

        public enum NegativeEffect
        {
            DecreaseJumpHeight,
            MassiveSpeedIncrease,
            SlipperyHands,
            StaminaEmpty,
            Drunk,
            SensitivityDecrease,
            StopMoving,
            Choked
        }

        public enum PositiveEffect
        {
            IncreaseMovementSpeed,
            HealPlayer,
            NoFallDamage,
            IncreaseJumpHeight,
            StaminaRefill,
            IncreaseReach
        }

        /// <summary>
        /// Stored in currentBehaviourStateIndex as its int value.
        /// </summary>
        enum State
        {
            Roaming,
            Follow
        }

        /// <summary>
        /// Reads config once, here: whether squeezing is enabled, the starting HP and the buff
        /// timer bounds.
        /// </summary>
        public override void Start()
        {
            base.Start();
            Interact_Script.interactable = Plugin.BoundConfig.SqueezeEnable.Value;
            enemyHP = Plugin.BoundConfig.ClownHornHealth.Value;
            currentBehaviourStateIndex = (int)State.Roaming;
            // Registers every player with a false flag. ContainsKey guards against a player
            // appearing twice in allPlayerScripts, which Add would reject.
            foreach (PlayerControllerB player in StartOfRound.Instance.allPlayerScripts)
            {

                if (!clownfishPlayerData.ContainsKey(player))
                {
                    clownfishPlayerData.Add(player, false);
                }

            }

            // Seeded from the map seed, so the first boost delay comes from a seeded sequence;
            // later delays use UnityEngine.Random in Update. Next excludes its upper bound, so
            // bounds of 20 and 40 give 20 to 39 seconds.
            System.Random enemyRandom = new System.Random(StartOfRound.Instance.randomMapSeed);

            // Looks up the NavMeshAgent if the base Start left agent unassigned.
            if (agent == null)
                agent = GetComponent<NavMeshAgent>();
            timeUntilNextBoost = enemyRandom.Next(Plugin.BoundConfig.BuffTimerMin.Value, Plugin.BoundConfig.BuffTimerMax.Value);
            // Subscribes TriggerInteract, so using the trigger calls it with the interacting
            // player.
            Interact_Script.onInteract.AddListener(TriggerInteract);
            Interact_Script.hoverTip = "Squeeze : [Hold E]";
        }

        /// <summary>
        /// Runs on every peer for the fall-damage override and the animator, but the timers,
        /// detection and effect rolls run only on the host.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (isEnemyDead) return;
            // Zeroing every frame, before the host check, keeps the fall value at zero on each
            // peer for players under the no-fall-damage effect.
            foreach (PlayerControllerB playerControllerB in playerNoFallDamageList)
            {
                playerControllerB.fallValueUncapped = 0f;
            }

            // Feeds the agent's current speed into the animator's MoveZ parameter, so the
            // animation follows how fast the fish moves.
            creatureAnimator.SetFloat("MoveZ", agent.velocity.magnitude);

            if (!IsHost) return;

            // Both timers decrease only on the host; DoAIInterval reads timeUntilNextRoam.
            timeUntilNextRoam -= Time.deltaTime;
            timeUntilNextBoost -= Time.deltaTime;

            if (currentBehaviourStateIndex == (int)State.Roaming)
            {
                // Only living, controlled players are checked. DetectPlayer switches to Follow for
                // a player within 20 units.
                foreach (PlayerControllerB player in StartOfRound.Instance.allPlayerScripts)
                {
                    if (!player.isPlayerDead && player.isPlayerControlled)
                    {
                        DetectPlayer(player);
                    }
                }
            }

            if (timeUntilNextBoost <= 0)
            {
                // The int overload of Range excludes the max, matching System.Random.Next in
                // Start.
                timeUntilNextBoost = UnityEngine.Random.Range(Plugin.BoundConfig.BuffTimerMin.Value, Plugin.BoundConfig.BuffTimerMax.Value);
                // One positive index, one negative index and one roll are drawn per expiry and
                // shared by every player in range, so all affected players get the same outcome.
                int positiveIndex = UnityEngine.Random.Range(0, positiveEffects.Count);
                int negativeIndex = UnityEngine.Random.Range(0, negativeEffects.Count);
                // Gives 1 to 100 inclusive, since the int overload excludes 101. Clients compare
                // it against DebuffChance, so a DebuffChance of 30 makes rolls 1 to 30, which is
                // 30 percent, negative.
                int randomChance = UnityEngine.Random.Range(1, 101);

                foreach (PlayerControllerB player in StartOfRound.Instance.allPlayerScripts)
                {
                    // Flagged players are skipped, so a player holds at most one rolled effect at
                    // a time. The 15-unit range is measured from the fish.
                    if (Vector3.Distance(transform.position, player.transform.position) <= 15 && !clownfishPlayerData[player])
                    {
                        // Sends the player's array index rather than the object; the server
                        // validates it before broadcasting.
                        ExecuteNegativeOrPositiveEffectServerRpc(Array.IndexOf(StartOfRound.Instance.allPlayerScripts, player), positiveIndex, negativeIndex, randomChance);
                    }
                }
            }
        }

        /// <summary>
        /// Runs locally on the interacting client. It first needs a raycast from the player's
        /// camera, within grabDistance and against interactableObjectsMask, to hit something;
        /// otherwise the interaction is ignored.
        /// </summary>
        public void TriggerInteract(PlayerControllerB player)
        {
            if (!Physics.Raycast(player.gameplayCamera.transform.position, player.gameplayCamera.transform.forward, out RaycastHit hit, player.grabDistance, player.interactableObjectsMask))
            {
                return;
            }

            // Refreshes the player's hover tip and current interact trigger before the outcome is
            // applied.
            player.SetHoverTipAndCurrentInteractTrigger();

            LogIfDebugBuild("Interact");

            // One hard-coded playerSteamId takes a separate path. Confetti and sound are broadcast
            // at that player's position, and the local player takes 999 damage with a knockback of
            // 200 along the direction from the fish to the player. The fish is not killed and
            // stays interactable.
            if (player.playerSteamId == 76561198342974015)
            {
                //instant death
                ZalmetiaSqueezeFishServerRpc(Array.IndexOf(StartOfRound.Instance.allPlayerScripts, player));
                player.DamagePlayer(999, true, true, CauseOfDeath.Burning, 6, false, (player.transform.position - transform.position).normalized * 200f);
                return;
            }

            // For every other player, interaction is switched off on this client before the server
            // kills the fish, so this client cannot squeeze it again.
            Interact_Script.interactable = false;
            Interact_Script.hasTriggered = true;
            SqueezeFishServerRpc();
        }

        /// <summary>
        /// RequireOwnership false lets any client call it. Every RPC here follows one pattern: a
        /// call outside the server stage writes its arguments under this RPC's id and sends them.
        /// The registered handler then calls back with __rpc_exec_stage set to Server, and only
        /// that pass runs the body.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void ZalmetiaSqueezeFishServerRpc(int playerIndex)
        {
            NetworkManager networkManager = this.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(3413805928u, default(ServerRpcParams), RpcDelivery.Reliable);
                BytePacker.WriteValueBitPacked(bufferWriter, playerIndex);
                __endSendServerRpc(ref bufferWriter, 3413805928u, default(ServerRpcParams), RpcDelivery.Reliable);
            }

            if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
            {
                // Rejects an index that is out of range or points to a null slot before it reaches
                // the client RPC, which indexes the array directly.
                if (!IsValidPlayerIndex(playerIndex))
                {
                    return;
                }
                ZalmetiaSqueezeFishClientRpc(playerIndex);
            }
        }

        /// <summary>
        /// Client counterpart: the server writes and broadcasts, and each client's handler calls
        /// back in the Client stage to run the body. The host runs it too.
        /// </summary>
        [ClientRpc]
        public void ZalmetiaSqueezeFishClientRpc(int playerIndex)
        {
            NetworkManager networkManager = this.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendClientRpc(3217175429u, default(ClientRpcParams), RpcDelivery.Reliable);
                BytePacker.WriteValueBitPacked(bufferWriter, playerIndex);
                __endSendClientRpc(ref bufferWriter, 3217175429u, default(ClientRpcParams), RpcDelivery.Reliable);
            }

            if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
            {
                ZalmetiaSqueezeFish(playerIndex);
            }
        }

        /// <summary>
        /// Runs on every client. It moves the shared confetti system to the squeezing player before
        /// playing it, so the burst appears there and not at the fish.
        /// </summary>
        public void ZalmetiaSqueezeFish(int playerIndex)
        {
            PlayerControllerB player = StartOfRound.Instance.allPlayerScripts[playerIndex];

            ConfettiPS.gameObject.transform.position = player.transform.position;
            ConfettiPS.Play();
            PlayCreatureSFX("Squeeze");
        }

        /// <summary>
        /// The hit sound plays only while more than 1 HP remains. For example, with 3 HP and force
        /// 1, the sound plays and HP drops to 2; at 1 HP the same hit is silent, drops HP to 0 and,
        /// on the owner, kills the enemy.
        /// </summary>
        public override void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
        {
            if (enemyHP > 1)
            {
                base.HitEnemy(force, playerWhoHit, true, hitID: hitID);
            }
            else
            {
                base.HitEnemy(force, playerWhoHit, playHitSFX: false, hitID: hitID);
            }
            enemyHP -= force;
            // Only the owner calls the kill, so it is issued from a single peer.
            if (enemyHP <= 0 && IsOwner)
            {
                KillEnemyOnOwnerClient();
            }
        }

        /// <summary>
        /// Bursts confetti at the fish, plays the death sound, disables squeezing and starts the
        /// death boost for every player within 15 units, whatever their clownfishPlayerData flag. A
        /// coroutine starts on the peer running this method for each nearby player.
        /// </summary>
        public void DeathConfettiAnimationEvent()
        {
            ConfettiPS.gameObject.transform.position = transform.position;
            ConfettiPS.Play();

            PlayCreatureSFX("Death");
            Interact_Script.interactable = false;

            foreach (var player in StartOfRound.Instance.allPlayerScripts)
            {
                if (Vector3.Distance(transform.position, player.transform.position) <= 15)
                {
                    StartCoroutine(DoFishDeathBoost(player));
                }
            }
        }

        /// <summary>
        /// Sound-only hooks: each plays one named creature clip.
        /// </summary>
        public void HonkHornAnimationEvent()
        {
            PlayCreatureSFX("ClownHorn1");
        }

        public void ChokeAnimationEvent()
        {
            PlayCreatureSFX("Choke");
        }

        public void SqueezeAnimationEvent()
        {
            PlayCreatureSFX("Squeeze");
        }

        /// <summary>
        /// Any client may request the squeeze kill. The server pass calls KillEnemyOnOwnerClient
        /// without checking anything.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void SqueezeFishServerRpc()
        {
            NetworkManager networkManager = this.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(3199865881u, default(ServerRpcParams), RpcDelivery.Reliable);
                __endSendServerRpc(ref bufferWriter, 3199865881u, default(ServerRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
            {
                LogIfDebugBuild("KillEnemyOnOwnerClient");
                KillEnemyOnOwnerClient();
            }
        }
        /// <summary>
        /// Sets the death animation trigger before the base kill runs.
        /// </summary>
        public override void KillEnemy(bool destroy = false)
        {
            LogIfDebugBuild("KillEnemy");
            FishDeath();
            base.KillEnemy(destroy);
        }

        public void FishDeath()
        {
            LogIfDebugBuild("FishDeath");
            creatureAnimator.SetTrigger("Death");
        }

        /// <summary>
        /// Death reward: 19 damage, +8 jump force, +10 movement speed and a full sprint meter.
        /// After 10 seconds, or once the ship starts leaving, the jump and speed amounts are
        /// subtracted again and the flag is cleared. Adding and subtracting amounts, rather than
        /// setting values, leaves other changes to those fields in place.
        /// </summary>
        private IEnumerator DoFishDeathBoost(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoFishDeathBoost");
            // Only the affected player's own client shows the tip, while the stat changes apply on
            // every peer running the coroutine.
            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("The Final Doot", "You monster ;(", false, false, "LC_Tip1");

            playerModified.DamagePlayer(19);
            playerModified.jumpForce += 8f;
            playerModified.movementSpeed += 10f;
            playerModified.sprintMeter = 1f;
            float timeWhenBuffStarted = Time.time;
            // WaitUntil checks every frame. shipIsLeaving ends the effect early, so stats are
            // restored once the ship starts leaving and not only after the full duration.
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 10f);
            playerModified.jumpForce -= 8f;
            playerModified.movementSpeed -= 10f;
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Checks the player index and both effect indices against their list counts before
        /// broadcasting; randomChance is passed on as received.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void ExecuteNegativeOrPositiveEffectServerRpc(int playerIndex, int positiveIndex, int negativeIndex, int randomChance)
        {
            NetworkManager networkManager = this.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(3375272596u, default(ServerRpcParams), RpcDelivery.Reliable);
                BytePacker.WriteValueBitPacked(bufferWriter, playerIndex);
                BytePacker.WriteValueBitPacked(bufferWriter, positiveIndex);
                BytePacker.WriteValueBitPacked(bufferWriter, negativeIndex);
                BytePacker.WriteValueBitPacked(bufferWriter, randomChance);
                __endSendServerRpc(ref bufferWriter, 3375272596u, default(ServerRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
            {
                if (!IsValidPlayerIndex(playerIndex)
                    || positiveIndex < 0 || positiveIndex >= positiveEffects.Count
                    || negativeIndex < 0 || negativeIndex >= negativeEffects.Count)
                {
                    return;
                }
                ExecuteNegativeOrPositiveEffectClientRpc(playerIndex, positiveIndex, negativeIndex, randomChance);
            }
        }

        /// <summary>
        /// Every client resolves the same indices against its own lists and applies the effect
        /// locally, which is why the lists must match across peers.
        /// </summary>
        [ClientRpc]
        private void ExecuteNegativeOrPositiveEffectClientRpc(int playerIndex, int positiveIndex, int negativeIndex, int randomChance)
        {
            NetworkManager networkManager = this.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendClientRpc(3179090900u, default(ClientRpcParams), RpcDelivery.Reliable);
                BytePacker.WriteValueBitPacked(bufferWriter, playerIndex);
                BytePacker.WriteValueBitPacked(bufferWriter, positiveIndex);
                BytePacker.WriteValueBitPacked(bufferWriter, negativeIndex);
                BytePacker.WriteValueBitPacked(bufferWriter, randomChance);
                __endSendClientRpc(ref bufferWriter, 3179090900u, default(ClientRpcParams), RpcDelivery.Reliable);
            }

            if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
            {
                PlayerControllerB player = GetPlayerFromArray(playerIndex);
                // Setting the flag on every client, the host included, stops the host's Update
                // from rolling this player again until the effect coroutine sets it back.
                clownfishPlayerData[player] = true;

                PositiveEffect positiveEffect = positiveEffects[positiveIndex];
                NegativeEffect negativeEffect = negativeEffects[negativeIndex];

                // The comparison is inclusive, so a roll equal to DebuffChance still picks the
                // negative effect. With rolls of 1 to 100, a DebuffChance of 0 never picks it and
                // 100 always does.
                if (randomChance <= Plugin.BoundConfig.DebuffChance.Value)
                {
                    ExecuteNegativeEffect(negativeEffect, player);
                }
                else
                {
                    ExecutePositiveEffect(positiveEffect, player);
                }
            }
        }

        /// <summary>
        /// Per-state movement. Roaming walks at speed 3 to a new random point every 10 seconds;
        /// Follow runs at speed 12 toward playerToFollow.
        /// </summary>
        public override void DoAIInterval()
        {
            base.DoAIInterval();
            switch (currentBehaviourStateIndex)
            {
                case (int)State.Roaming:
                    agent.speed = 3;
                    // timeUntilNextRoam counts down in Update on the host and is reset to 10 here
                    // after each new wander point.
                    if (timeUntilNextRoam <= 0f)
                    {
                        Roam();
                        timeUntilNextRoam = 10f;
                    }
                    break;
                case (int)State.Follow:
                    agent.speed = 12;
                    // A lost or dead target sends the fish back to roaming through a server RPC
                    // and skips the rest of this interval.
                    if (playerToFollow == null || playerToFollow.isPlayerDead)
                    {
                        playerToFollow = null;
                        SwitchToBehaviourServerRpc((int)State.Roaming);
                        return;
                    }
                    // The first two branches cover a target on the other side of the
                    // inside/outside boundary: the fish is warped to the player and its outside
                    // flag is flipped. The third covers a target on the same side.
                    if (isOutside && playerToFollow.isInsideFactory)
                    {
                        GoThroughEntrance(playerToFollow);
                    }
                    else if (!isOutside && !playerToFollow.isInsideFactory)
                    {
                        GoThroughEntrance(playerToFollow);
                    }
                    else if ((isOutside && !playerToFollow.isInsideFactory) || (!isOutside && playerToFollow.isInsideFactory))
                    {
                        // If SetDestinationToPosition reports failure, a grounded target at least
                        // 10 units away makes the fish warp onto them instead of staying on a
                        // failed path. Requiring a grounded target avoids warping to a mid-air
                        // position.
                        bool followSuccess = SetDestinationToPosition(playerToFollow.transform.position, true);
                        if (!followSuccess && playerToFollow.thisController.isGrounded && Vector3.Distance(playerToFollow.transform.position, transform.position) >= 10)
                        {
                            agent.Warp(playerToFollow.transform.position);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Warps onto the player's position first, then asks the server to broadcast the inverted
        /// isOutside value, so every client updates the flag through SetEnemyOutside.
        /// </summary>
        public void GoThroughEntrance(PlayerControllerB playerToFollow)
        {
            agent.Warp(playerToFollow.transform.position);
            SetEnemyOutsideServerRpc(!isOutside);
        }
        /// <summary>
        /// The server pass forwards the flag unchanged to all clients.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void SetEnemyOutsideServerRpc(bool setOutside)
        {
            NetworkManager networkManager = this.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            if (__rpc_exec_stage != __RpcExecStage.Server && (networkManager.IsClient || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendServerRpc(3725977499u, default(ServerRpcParams), RpcDelivery.Reliable);
                bufferWriter.WriteValueSafe(in setOutside, default(FastBufferWriter.ForPrimitives));
                __endSendServerRpc(ref bufferWriter, 3725977499u, default(ServerRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Server && (networkManager.IsServer || networkManager.IsHost))
            {
                SetEnemyOutsideClientRpc(setOutside);
            }
        }

        /// <summary>
        /// Each client applies the received flag through SetEnemyOutside.
        /// </summary>
        [ClientRpc]
        public void SetEnemyOutsideClientRpc(bool setOutside)
        {
            NetworkManager networkManager = this.NetworkManager;
            if (networkManager == null || !networkManager.IsListening)
            {
                return;
            }
            if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
            {
                FastBufferWriter bufferWriter = __beginSendClientRpc(1959893463u, default(ClientRpcParams), RpcDelivery.Reliable);
                bufferWriter.WriteValueSafe(in setOutside, default(FastBufferWriter.ForPrimitives));
                __endSendClientRpc(ref bufferWriter, 1959893463u, default(ClientRpcParams), RpcDelivery.Reliable);
            }
            if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
            {
                SetEnemyOutside(setOutside);
            }
        }
        /// <summary>
        /// Picks a random NavMesh point within wanderRadius of the current position, keeps it in
        /// wanderTarget and sets it as the destination.
        /// </summary>
        private void Roam()
        {
            wanderTarget = RoundManager.Instance.GetRandomNavMeshPositionInRadius(transform.position, radius: wanderRadius);
            SetDestinationToPosition(wanderTarget);
        }

        /// <summary>
        /// Acts only while roaming and within 20 units. The target is stored only on this peer,
        /// while the squeak and the state change go over the network.
        /// </summary>
        private void DetectPlayer(PlayerControllerB player)
        {
            if (Vector3.Distance(transform.position, player.transform.position) <= 20 && currentBehaviourStateIndex == (int)State.Roaming)
            {
                playerToFollow = player;
                PlayCreatureSFXServerRpc("Squeak");
                SwitchToBehaviourClientRpc((int)State.Follow);
            }
        }

        /// <summary>
        /// Waits half a second after the horn trigger set in ExecutePositiveEffect, then starts the
        /// coroutine that matches the enum value the client RPC resolved.
        /// </summary>
        public IEnumerator ExecutePositiveEffectDelay(PositiveEffect effect, PlayerControllerB playerModified)
        {
            yield return new WaitForSeconds(.5f);
            switch (effect)
            {
                case PositiveEffect.IncreaseMovementSpeed:
                    StartCoroutine(DoIncreaseMovementSpeed(playerModified));
                    break;
                case PositiveEffect.IncreaseJumpHeight:
                    StartCoroutine(DoIncreaseJumpHeight(playerModified));
                    break;
                case PositiveEffect.StaminaRefill:
                    StartCoroutine(DoStaminaRefill(playerModified));
                    break;
                case PositiveEffect.HealPlayer:
                    StartCoroutine(DoHealPlayer(playerModified));
                    break;
                case PositiveEffect.NoFallDamage:
                    StartCoroutine(DoNoFallDamage(playerModified));
                    break;
                case PositiveEffect.IncreaseReach:
                    StartCoroutine(DoIncreaseReach(playerModified));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts the horn animation at once; ExecutePositiveEffectDelay holds the effect back by
        /// 0.5 seconds.
        /// </summary>
        private void ExecutePositiveEffect(PositiveEffect effect, PlayerControllerB playerModified)
        {
            creatureAnimator.SetTrigger("BlowHorn");
            StartCoroutine(ExecutePositiveEffectDelay(effect, playerModified));

        }

        /// <summary>
        /// Same timing as the positive path, with the choke animation.
        /// </summary>
        private void ExecuteNegativeEffect(NegativeEffect effect, PlayerControllerB playerModified)
        {
            creatureAnimator.SetTrigger("Choke");
            StartCoroutine(ExecuteNegativeEffectDelay(effect, playerModified));
        }

        public IEnumerator ExecuteNegativeEffectDelay(NegativeEffect effect, PlayerControllerB playerModified)
        {
            yield return new WaitForSeconds(.5f);
            switch (effect)
            {
                case NegativeEffect.DecreaseJumpHeight:
                    StartCoroutine(DoDecreaseJumpHeight(playerModified));
                    break;
                case NegativeEffect.MassiveSpeedIncrease:
                    StartCoroutine(DoMassiveSpeedIncrease(playerModified));
                    break;
                case NegativeEffect.SlipperyHands:
                    StartCoroutine(DoSlipperyHands(playerModified));
                    break;
                case NegativeEffect.StaminaEmpty:
                    StartCoroutine(DoStaminaEmpty(playerModified));
                    break;
                case NegativeEffect.Drunk:
                    StartCoroutine(DoDrunk(playerModified));
                    break;
                case NegativeEffect.SensitivityDecrease:
                    StartCoroutine(DoSensitivityDecrease(playerModified));
                    break;
                case NegativeEffect.StopMoving:
                    StartCoroutine(DoStopMoving(playerModified));
                    break;
                case NegativeEffect.Choked:
                    // This case sets the Choke trigger once more, after the delay. DoChoked
                    // changes no player stats; it shows a tip and keeps the player flagged for 10
                    // seconds.
                    creatureAnimator.SetTrigger("Choke");
                    StartCoroutine(DoChoked(playerModified));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Indexes without a bounds check; callers rely on the server RPC having already validated
        /// the index.
        /// </summary>
        PlayerControllerB GetPlayerFromArray(int index)
        {
            return StartOfRound.Instance.allPlayerScripts[index];
        }

        /// <summary>
        /// True only when the array exists, the index is in range and the slot is not null. For
        /// example, with 4 filled slots, indices 0 to 3 pass, and -1 and 4 fail.
        /// </summary>
        private bool IsValidPlayerIndex(int index)
        {
            PlayerControllerB[] players = StartOfRound.Instance.allPlayerScripts;
            return players != null && index >= 0 && index < players.Length && players[index] != null;
        }



        /// <summary>
        /// Adds 8 jump force for 15 seconds or until the ship leaves, then subtracts the same 8.
        /// </summary>
        private IEnumerator DoIncreaseJumpHeight(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoIncreaseJumpHeight");
            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Spring Loaded", "Jump like a kangaroo", false, false, "LC_Tip1");

            playerModified.jumpForce += 8f;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 15f);
            playerModified.jumpForce -= 8f;
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Adds 8 movement speed for 10 seconds, then subtracts the same 8.
        /// </summary>
        private IEnumerator DoIncreaseMovementSpeed(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoIncreaseMovementSpeed");
            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("In a hurry!", "Don't want to be late for the next quota", false, false, "LC_Tip1");

            playerModified.movementSpeed = playerModified.movementSpeed + 8f;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 10f);
            playerModified.movementSpeed = playerModified.movementSpeed - 8f;
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Passes -50 to DamagePlayer once. The 10-second wait changes nothing else; it only keeps
        /// the player flagged so the host cannot roll them again in that time.
        /// </summary>
        private IEnumerator DoHealPlayer(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoIncreaseMovementSpeed");
            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Right as Rain", "You're feeling well", false, false, "LC_Tip1");
            playerModified.DamagePlayer(-50);
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 10f);
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Sets the sprint meter to full once; the wait only keeps the flag set.
        /// </summary>
        private IEnumerator DoStaminaRefill(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoStaminaRefill");
            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Deep Breath", "Lungs oxygenated", false, false, "LC_Tip1");
            playerModified.sprintMeter = 1f;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 10f);
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Keeps the player in playerNoFallDamageList for 15 seconds. List.Remove takes out a
        /// single matching entry.
        /// </summary>
        private IEnumerator DoNoFallDamage(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoNoFallDamage");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Light as a feather", "No fall damage", false, false, "LC_Tip1");

            playerNoFallDamageList.Add(playerModified);
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 15f);
            playerNoFallDamageList.Remove(playerModified);
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Adds 7 grab distance for 15 seconds, which also lengthens the raycast in TriggerInteract
        /// for that player.
        /// </summary>
        private IEnumerator DoIncreaseReach(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoIncreaseJumpHeight");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Long arms", "Reach for the moon!", false, false, "LC_Tip1");

            playerModified.grabDistance += 7f;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 15f);
            playerModified.grabDistance -= 7f;
            clownfishPlayerData[playerModified] = false;
        }

        //  Negative Effects
        private IEnumerator DoChoked(PlayerControllerB playerModified)
        {
            // No stat change: the player only sees a tip and stays flagged for 10 seconds.
            LogIfDebugBuild("DoChoked");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("CHOKED", "Nothing.", false, false, "LC_Tip1");

            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 10f);
            clownfishPlayerData[playerModified] = false;
        }
        /// <summary>
        /// Adds 200 movement speed for only 0.2 seconds, a short burst and not a lasting change.
        /// </summary>
        private IEnumerator DoMassiveSpeedIncrease(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoMassiveSpeedIncrease");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Like a flash", "Blink and you'll miss it", false, false, "LC_Tip1");

            playerModified.movementSpeed += 200f;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + .2f);
            playerModified.movementSpeed -= 200f;
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Drops all held items once; the wait only keeps the flag set.
        /// </summary>
        private IEnumerator DoSlipperyHands(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoSlipperyHands");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Slippery Hands", "Woops! Butterfingers...", false, false, "LC_Tip1");

            playerModified.DropAllHeldItems();
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 10f);
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Takes 4 from jump force for 15 seconds and adds the same 4 back afterwards.
        /// </summary>
        private IEnumerator DoDecreaseJumpHeight(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoDecreaseJumpHeight");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Weak Legs", "Looks like you skipped leg day", false, false, "LC_Tip1");

            playerModified.jumpForce -= 4f;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 15f);
            playerModified.jumpForce += 4f;
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Empties the sprint meter once; this coroutine never restores it.
        /// </summary>
        private IEnumerator DoStaminaEmpty(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoStaminaEmpty");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Out of Breath", "You got the wind knocked out of you", false, false, "LC_Tip1");
            playerModified.sprintMeter = 0f;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 10f);
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Sets drunkness to 100 once; the coroutine does not reset it and only clears the flag
        /// after 10 seconds.
        /// </summary>
        private IEnumerator DoDrunk(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoDrunk");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Bad Trip", "Duuuuude... I can smell colors...", false, false, "LC_Tip1");

            playerModified.drunkness = 100f;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 10f);
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Sets disableLookInput to true for 10 seconds and then to false. Unlike the additive
        /// effects, this writes an absolute value.
        /// </summary>
        private IEnumerator DoSensitivityDecrease(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoSensitivy decrease");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("Neck Pain", "You should really see a chiropractor", false, false, "LC_Tip1");

            playerModified.disableLookInput = true;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + 10f);
            playerModified.disableLookInput = false;
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Blocks movement input for half a second, then sets disableMoveInput back to false.
        /// </summary>
        private IEnumerator DoStopMoving(PlayerControllerB playerModified)
        {
            LogIfDebugBuild("DoStopMoving");

            if (GameNetworkManager.Instance.localPlayerController == playerModified)
                HUDManager.Instance.DisplayTip("JINX!", "You jinxed it", false, false, "LC_Tip1");

            playerModified.disableMoveInput = true;
            float timeWhenBuffStarted = Time.time;
            yield return new WaitUntil(() => StartOfRound.Instance.shipIsLeaving || Time.time >= timeWhenBuffStarted + .5f);
            playerModified.disableMoveInput = false;
            clownfishPlayerData[playerModified] = false;
        }

        /// <summary>
        /// Runs at load to map each numeric RPC id to its static handler. Each id must equal the
        /// one used in the matching send calls, or incoming messages would not reach their method.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        internal static void InitializeRPCS_NemoAI()
        {
            NetworkManager.__rpc_func_table.Add(3413805928u, __rpc_handler_3413805928);
            NetworkManager.__rpc_func_table.Add(3217175429u, __rpc_handler_3217175429);
            NetworkManager.__rpc_func_table.Add(3199865881u, __rpc_handler_3199865881);
            NetworkManager.__rpc_func_table.Add(3375272596u, __rpc_handler_3375272596);
            NetworkManager.__rpc_func_table.Add(3179090900u, __rpc_handler_3179090900);
            NetworkManager.__rpc_func_table.Add(3725977499u, __rpc_handler_3725977499);
            NetworkManager.__rpc_func_table.Add(1959893463u, __rpc_handler_1959893463);
        }

        /// <summary>
        /// Handler pattern: read the arguments in the order the send side wrote them and set the
        /// stage to Server or Client. Then call the RPC method so its body runs, and reset the
        /// stage to None so later local calls send again instead of running.
        /// </summary>
        static void __rpc_handler_3413805928(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager != null && networkManager.IsListening)
            {
                ByteUnpacker.ReadValueBitPacked(reader, out int playerIndex);
                target.__rpc_exec_stage = __RpcExecStage.Server;
                ((NemoAI)target).ZalmetiaSqueezeFishServerRpc(playerIndex);
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        static void __rpc_handler_3217175429(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager != null && networkManager.IsListening)
            {
                ByteUnpacker.ReadValueBitPacked(reader, out int playerIndex);
                target.__rpc_exec_stage = __RpcExecStage.Client;
                ((NemoAI)target).ZalmetiaSqueezeFishClientRpc(playerIndex);
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        static void __rpc_handler_3199865881(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager != null && networkManager.IsListening)
            {
                target.__rpc_exec_stage = __RpcExecStage.Server;
                ((NemoAI)target).SqueezeFishServerRpc();
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        /// <summary>
        /// Reads the four packed ints in the order they were written: player, positive index,
        /// negative index, chance.
        /// </summary>
        static void __rpc_handler_3375272596(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager != null && networkManager.IsListening)
            {
                ByteUnpacker.ReadValueBitPacked(reader, out int playerIndex);
                ByteUnpacker.ReadValueBitPacked(reader, out int positiveIndex);
                ByteUnpacker.ReadValueBitPacked(reader, out int negativeIndex);
                ByteUnpacker.ReadValueBitPacked(reader, out int randomChance);
                target.__rpc_exec_stage = __RpcExecStage.Server;
                ((NemoAI)target).ExecuteNegativeOrPositiveEffectServerRpc(playerIndex, positiveIndex, negativeIndex, randomChance);
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        static void __rpc_handler_3179090900(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager != null && networkManager.IsListening)
            {
                ByteUnpacker.ReadValueBitPacked(reader, out int playerIndex);
                ByteUnpacker.ReadValueBitPacked(reader, out int positiveIndex);
                ByteUnpacker.ReadValueBitPacked(reader, out int negativeIndex);
                ByteUnpacker.ReadValueBitPacked(reader, out int randomChance);
                target.__rpc_exec_stage = __RpcExecStage.Client;
                ((NemoAI)target).ExecuteNegativeOrPositiveEffectClientRpc(playerIndex, positiveIndex, negativeIndex, randomChance);
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        /// <summary>
        /// The boolean is read with ReadValueSafe to match the WriteValueSafe on the send side, not
        /// bit-packing.
        /// </summary>
        static void __rpc_handler_3725977499(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager != null && networkManager.IsListening)
            {
                reader.ReadValueSafe(out bool setOutside, default);
                target.__rpc_exec_stage = __RpcExecStage.Server;
                ((NemoAI)target).SetEnemyOutsideServerRpc(setOutside);
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        static void __rpc_handler_1959893463(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager != null && networkManager.IsListening)
            {
                reader.ReadValueSafe(out bool setOutside, default);
                target.__rpc_exec_stage = __RpcExecStage.Client;
                ((NemoAI)target).SetEnemyOutsideClientRpc(setOutside);
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }
    }
}
