/*
 * Drives an enemy that chases the nearest living player and plays lure sounds when close. If that
 * player looks straight at it, it runs a jumpscare and then warps to a random inside AI node.
 * DoAIInterval acts on the two-value state index: MovingToPlayer sets speed and chases, while
 * Teleporting warps and at once switches back. Update turns the body toward the target and, on the
 * host, times how long the enemy has stood still so a stuck enemy also warps. The jumpscare
 * coroutine and the inactivity check share the jumpscaring flag and inactivityTimer, and the
 * particle burst reaches other peers through a client RPC registered under a fixed id.
 */
using GameNetcodeStuff;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using BepInEx.Logging;
using SolidLib;
using SolidLib.Components;
using SolidLib.Components.Sound;
using Surfaced;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
using Random = System.Random;

namespace Scary
{
    class ScaryAI : ExtendedEnemyAI
    {
        /// <summary>
        /// The int casts used with currentBehaviourStateIndex and SwitchToBehaviourClientRpc rely
        /// on this order: MovingToPlayer is 0 and Teleporting is 1.
        /// </summary>
        private enum State
        {
            MovingToPlayer,
            Teleporting
        }

        public Transform turnCompass;
        private float timeSinceHittingLocalPlayer;
        /// <summary>
        /// Seconds since the last lure sound; it stops counting while jumpscaring, so the lure
        /// delay does not run down during a scare.
        /// </summary>
        private float timeSinceLastProximitySound;
        private Random enemyRandom;

        /// <summary>
        /// Non-null while a gaze check is running, which stops MoveToClosestPlayer from starting a
        /// second one; the routine sets it back to null when it ends.
        /// </summary>
        private Coroutine PerformTeleportCoroutine;
        private NavMeshAgent agent;

        private SSoundManager.AudioSourceHandle scarySound;
        public AudioClip PoofSoundClip;
        public AudioClip ScareSoundClip;
        public ParticleSystem Poofps;

        /// <summary>
        /// True from the scare sound until the switch to Teleporting; it zeroes movement speed,
        /// freezes the lure timer and suspends the inactivity check.
        /// </summary>
        private bool jumpscaring = false;
        /// <summary>
        /// Baseline position for CheckInactivity; inactivityTimer counts the seconds spent within
        /// 0.01 units of it.
        /// </summary>
        private Vector3 lastPosition;
        private float inactivityTimer;

        [Header("SoundSets")]
        [SerializeField] private SoundSet LureSoundSet;
        private SoundSet.UniqueRandomizer LureRandomizer;
        [SerializeField] private Transform movementSource;

        /// <summary>
        /// Conditional removes calls to this method, along with evaluation of their arguments,
        /// unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        void LogIfDebugBuild(string text)
        {
            Plugin.Logger.LogInfo(text);
        }

        public override void Start()
        {
            base.Start();
            Plugin.Logger.LogInfo("IMPENDING DOOM APPROACHES...");
            LureRandomizer = new SoundSet.UniqueRandomizer(LureSoundSet);

            timeSinceHittingLocalPlayer = 0;
            timeSinceLastProximitySound = 0;
            // Adding thisEnemyIndex gives each enemy its own sequence, repeatable for the same map
            // seed: with seed 100 and index 3, the seed is always 103.
            enemyRandom = new Random(StartOfRound.Instance.randomMapSeed + thisEnemyIndex);
            currentBehaviourStateIndex = (int)State.MovingToPlayer;
            agent = GetComponent<NavMeshAgent>();
        }

        public void PlayLureSound()
        {
            // One index picks both the clip name sent through the RPC and the clip passed to
            // TransmitOneShotAudio, so both play the same lure.
            int index = LureRandomizer.GetNextStableRandomIndex();
            PlayCreatureSFXServerRpc(LureSoundSet.GetAudioClipName(index), 0.6f, 1, 25f, true);
            movementSource.TransmitOneShotAudio(LureSoundSet.GetAudioClip(index), 0.4f, 1f);
        }

        public override void Update()
        {
            base.Update();

            timeSinceHittingLocalPlayer += Time.deltaTime;
            if (!jumpscaring)
            {
                timeSinceLastProximitySound += Time.deltaTime;
            }

            State curState = (State)currentBehaviourStateIndex;

            if (targetPlayer != null && curState == State.MovingToPlayer)
            {
                turnCompass.LookAt(targetPlayer.gameplayCamera.transform.position);
                // Only yaw is kept, so the body turns without tilting; a lerp factor of 4 ×
                // deltaTime covers about 6.7% of the remaining turn per frame at 60 fps.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0f, turnCompass.eulerAngles.y, 0f)), 4f * Time.deltaTime);
            }

            if (IsHost)
            {
                if (targetPlayer == null)
                {
                    return;
                }
                float distance = Vector3.Distance(targetPlayer.transform.position, transform.position);
                // Only farther than 5 units and outside a scare, so standing beside the player is
                // never counted as being stuck.
                if (distance > 5 && !jumpscaring)
                {
                    CheckInactivity();
                }
            }
        }

        public override void DoAIInterval()
        {
            base.DoAIInterval();

            if (isEnemyDead || StartOfRound.Instance.allPlayersDead)
            {
                return;
            }

            State curState = (State)currentBehaviourStateIndex;

            switch (curState)
            {
                case State.MovingToPlayer:
                    // Speed drops to zero during a jumpscare so the enemy holds still while the
                    // scare plays.
                    agent.speed = jumpscaring ? 0f : 9f;
                    MoveToClosestPlayer();
                    break;
                case State.Teleporting:
                    // Teleporting lasts a single interval, because TeleportToRandomNode switches
                    // straight back to MovingToPlayer.
                    agent.speed = 0f;
                    TeleportToRandomNode();
                    break;
            }
        }

        private void MoveToClosestPlayer()
        {
            // Within 3 units the enemy stops pathing and instead plays lures and watches the
            // player's gaze; farther away it keeps pathing to the target.
            if (TargetClosestPlayerInAnyCase() && Vector3.Distance(transform.position, targetPlayer.transform.position) < 3)
            {
                // Random.Next excludes its upper bound, so a configured range of 5 to 10 needs a
                // whole-number delay from 5 to 9 seconds, drawn anew on each check.
                if (timeSinceLastProximitySound >= enemyRandom.Next(Plugin.BoundConfig.ScarySoundMin.Value, Plugin.BoundConfig.ScarySoundMax.Value))
                {
                    PlayLureSound();
                    timeSinceLastProximitySound = 0f;
                }

                if (PerformTeleportCoroutine == null)
                {
                    PerformTeleportCoroutine = StartCoroutine(PerformTeleportIfFacingPlayer());
                }
            }
            else
            {
                SetDestinationToPosition(targetPlayer.transform.position);
            }
        }

        private IEnumerator PerformTeleportIfFacingPlayer()
        {
            // Yields once first, so the handle is stored before the end of the routine clears it.
            yield return null;
            // The target may have changed or been cleared during the one-frame wait.
            if (targetPlayer != null)
            {
                // The vector runs from the enemy to the player's camera. Its dot with the camera's
                // forward is below -0.9 only when the camera points back at the enemy within about
                // 26 degrees (cos 26° ≈ 0.9).
                Vector3 directionToEnemy = Vector3.Normalize(targetPlayer.gameplayCamera.transform.position - this.transform.position);
                float distance = Vector3.Distance(targetPlayer.transform.position, this.transform.position);
                if (distance < 5 && Vector3.Dot(directionToEnemy, targetPlayer.gameplayCamera.transform.forward) < -0.9f)
                {
                    inactivityTimer = 0f;
                    Plugin.Logger.LogInfo("JUMPSCARE");
                    jumpscaring = true;
                    PlayCreatureSFXServerRpc(ScareSoundClip.name, 0.4f, 1, 25f, true);
                    // The 5-second scare and the 0.35-second pause let the poof sound and
                    // particles play before the warp.
                    yield return new WaitForSeconds(5);
                    PlayCreatureSFXServerRpc(PoofSoundClip.name, 0.4f, 1, 25f, true);
                    EmitPSClientRpc();
                    yield return new WaitForSeconds(0.35f);
                    SwitchToBehaviourClientRpc((int)State.Teleporting);
                    // Cleared only after the state switch, so movement and the inactivity check
                    // stay off until the warp is queued.
                    jumpscaring = false;
                }
            }

            // Also reached when the gaze check fails, so a new check can start on a later
            // interval.
            PerformTeleportCoroutine = null;
        }
        private void TeleportToRandomNode()
        {
            Vector3 newPosition = GetRandomAINodePosition();

            // A zero vector is the empty-node result of GetRandomAINodePosition; in either branch
            // the state returns to MovingToPlayer.
            if (newPosition != Vector3.zero)
            {
                agent.Warp(newPosition);
                SwitchToBehaviourClientRpc((int)State.MovingToPlayer);
            }
            else
            {
                SwitchToBehaviourClientRpc((int)State.MovingToPlayer);
            }
        }

        private Vector3 GetRandomAINodePosition()
        {
            var aiNodes = RoundManager.Instance.insideAINodes;
            List<Vector3> nodePositions = new List<Vector3>();

            foreach (GameObject node in aiNodes)
            {
                nodePositions.Add(node.transform.position);
            }

            if (nodePositions.Count == 0)
            {
                return Vector3.zero;
            }

            // This uses UnityEngine.Random, not enemyRandom, so node choice is not tied to the map
            // seed; the integer Range excludes Count.
            Vector3 randomNodePosition = nodePositions[UnityEngine.Random.Range(0, nodePositions.Count)];
            // The chosen node is moved to a random navmesh point within 3 units, so Warp gets a
            // walkable position.
            return RoundManager.Instance.GetRandomNavMeshPositionInRadius(randomNodePosition, 3);
        }

        private void CheckInactivity()
        {
            if (Vector3.Distance(transform.position, lastPosition) < 0.01f)
            {
                inactivityTimer += Time.deltaTime;
                // Update calls this every frame with Time.deltaTime, so three seconds within 0.01
                // units of lastPosition triggers a warp, about 180 frames at 60 fps.
                if (inactivityTimer >= 3f)
                {
                    TeleportToRandomNode();
                    inactivityTimer = 0;
                }
            }
            else
            {
                // Any real movement resets the timer and moves the baseline to the new position.
                inactivityTimer = 0;
                lastPosition = transform.position;
            }
        }

        private bool TargetClosestPlayerInAnyCase()
        {
            // Only living, controlled players are measured. Anyone of them within 2000 units becomes
            // the target, so false only comes back when no such player is that close.
            mostOptimalDistance = 2000f;
            targetPlayer = null;
            for (int i = 0; i < StartOfRound.Instance.allPlayerScripts.Length; i++)
            {
                // mostOptimalDistance and tempDist are shared fields from the base class, so this
                // loop overwrites their values.
                tempDist = Vector3.Distance(transform.position, StartOfRound.Instance.allPlayerScripts[i].transform.position);
                if (tempDist < mostOptimalDistance && StartOfRound.Instance.allPlayerScripts[i].isPlayerControlled && !StartOfRound.Instance.allPlayerScripts[i].isPlayerDead)
                {
                    mostOptimalDistance = tempDist;
                    targetPlayer = StartOfRound.Instance.allPlayerScripts[i];
                }
            }
            return targetPlayer != null;
        }

        [ClientRpc]
        public void EmitPSClientRpc()
        {
            var networkManager = this.NetworkManager;
            if ((object)networkManager != null && networkManager.IsListening)
            {
                // In the server or host, outside the client stage, the call only sends a reliable
                // message under this id to clients.
                if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
                {
                    ClientRpcParams clientRpcParams = default;
                    var fastBufferWriter = __beginSendClientRpc(2066374292u, clientRpcParams, RpcDelivery.Reliable);
                    __endSendClientRpc(ref fastBufferWriter, 2066374292u, clientRpcParams, RpcDelivery.Reliable);
                }
                // Particles play only in the client stage, which the static handler sets when the
                // message arrives.
                if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
                {
                    Poofps.Play();
                }
            }
        }

        protected override void __initializeVariables()
        {
            // Adds no variables of its own and defers to the base class.
            base.__initializeVariables();
        }

        [RuntimeInitializeOnLoadMethod]
        internal static void InitializeRPCS_ScaryAI()
        {
            // Runs at load and maps the id used by EmitPSClientRpc to the handler below, so
            // incoming messages with that id reach this class.
            NetworkManager.__rpc_func_table.Add(2066374292u, __rpc_handler_2066374292);
        }

        static void __rpc_handler_2066374292(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            var networkManager = target.NetworkManager;
            if ((object)networkManager != null && networkManager.IsListening)
            {
                // Setting the stage to Client makes EmitPSClientRpc skip sending and play the
                // particles; resetting it to None lets a later direct call send again.
                target.__rpc_exec_stage = __RpcExecStage.Client;
                ((ScaryAI)target).EmitPSClientRpc();
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }
        /// <summary>
        /// Returns the class name as a fixed string.
        /// </summary>
        protected internal override string __getTypeName() => "ScaryAI";
    }
}
