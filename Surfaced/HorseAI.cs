/*
 * Drives a creature enemy that wanders, flees nearby players, can be shoved by players and flings
 * the local player who touches it. DoAIInterval picks the movement for the current state, while
 * Update does per-frame ground tilt, walk-animation speed, push movement and launch forces. A push
 * goes from the interacting client through a server RPC to a client RPC, which sets pushDirection
 * and isPushing; Update then starts a coroutine that slides the transform. A launch starts locally
 * in OnCollideWithPlayer, is recorded in SurfacedPatches.playersBeingLaunched under this enemy,
 * and is applied by HandleLaunch each frame. Being hit cycles the launch strength and recolors the
 * tail to match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using GameNetcodeStuff;
using System;
using SolidLib.Components;
using Surfaced.Patches;

namespace Surfaced
{
    public class HorseAI : ExtendedEnemyAI
    {
        private float timeSinceNewRandPos;
        private Vector3 wanderTarget;
        /// <summary>
        /// Index into launchForcesPerLevel and launchColors. HitEnemy wraps it through 0, 1, 2, 0,
        /// so launchColors needs at least as many entries as launchForcesPerLevel.
        /// </summary>
        public int launchForceIndex = 0;

        /// <summary>
        /// NonSerialized, so the inspector cannot override these levels and the initializer values
        /// are used.
        /// </summary>
        [NonSerialized]
        public float[] launchForcesPerLevel = { 20, 30, 40 };

        // Velocity stuff for animations.
        [Header("Velocity Stuff")]
        private Vector3 agentLocalVelocity;
        /// <summary>
        /// Last frame's position; Update uses the difference from it as the movement used for the
        /// animator.
        /// </summary>
        private Vector3 previousPosition;
        private float velZ = 0f;

        public Transform animationHolder;

        /// <summary>
        /// Stored as an int in currentBehaviourStateIndex, so the values double as behaviour
        /// indices.
        /// </summary>
        private enum State : int
        {
            Wander,
            RunAway
        }

        [SerializeField]
        Color[] launchColors;

        public InteractTrigger Interact_Script;

        private bool isPushing = false;
        private Vector3 pushDirection;
        private const float pushDuration = 0.5f; // Duration of the push effect in seconds

        // Used for horse launch.
        public bool isLaunching = false;
        public PlayerControllerB launchingPlayerController;
        private float launchPower;
        /// <summary>
        /// HandleLaunch adds force only while this is below launchDuration.
        /// </summary>
        public float launchTimer = 0f;
        private const float launchDuration = 4f;

        private Vector3 flatForwardVector;

        /// <summary>
        /// Shader property ID cached once for all horses instead of looking up the name on every
        /// color change.
        /// </summary>
        private static readonly int colorID = Shader.PropertyToID("_TailColor");

        private Coroutine pushCoroutine;

        public override void Start()
        {
            base.Start();
            // Registers an empty list for this horse so the Add in OnCollideWithPlayer has an
            // entry to append to.
            Patches.SurfacedPatches.playersBeingLaunched[this] = new List<PlayerControllerB>();
            // Material slot 1 holds the tail; its color shows the current launch level.
            this.skinnedMeshRenderers[0].materials[1].SetColor(colorID, launchColors[launchForceIndex]);

            currentBehaviourStateIndex = (int)State.Wander;

            // Cooldown between pushes from the interact trigger.
            Interact_Script.cooldownTime = 0.7f;
            Interact_Script.onInteract.AddListener(TriggerInteract);
            Interact_Script.hoverTip = "Push : [E]";
        }

        public override void Update()
        {
            base.Update();

            if (isEnemyDead) { return; }

            AlignToGround();
            SetPowerBasedOnState();

            // Per-frame displacement clamped to 1 and halved, in the animation holder's local
            // space. A 0.6 unit forward step gives z = 0.3; a 3 unit jump is clamped to 1 and
            // gives 0.5.
            agentLocalVelocity = animationHolder.InverseTransformDirection(Vector3.ClampMagnitude(transform.position - previousPosition, 1f) / 2);

            // Smoothed toward the new value; at 60 fps the factor is about 0.17 per frame, which
            // hides single-frame jitter.
            velZ = Mathf.Lerp(velZ, agentLocalVelocity.z, 10f * Time.deltaTime);
            creatureAnimator.SetFloat("MoveZ", Mathf.Clamp(velZ, 0f, 1f));

            previousPosition = transform.position;

            timeSinceNewRandPos += Time.deltaTime;

            if (isPushing)
            {
                // Only one push coroutine runs at a time. A second push while it runs just
                // replaces pushDirection, which the running loop reads every frame.
                if (pushCoroutine == null)
                {
                    pushCoroutine = StartCoroutine(HandlePush());
                }
            }


            if (isLaunching && launchingPlayerController != null)
            {
                HandleLaunch();
            }

            // Refreshes the flee destination every frame as well as on each AI interval, so it
            // tracks a moving player.
            if ((State)currentBehaviourStateIndex == State.RunAway && targetPlayer != null)
            {
                RunAwayFromPlayer(); // Update the run-away direction every frame
            }
        }

        /// <summary>
        /// Both states currently choose the same level-based power.
        /// </summary>
        private void SetPowerBasedOnState()
        {
            switch ((State)currentBehaviourStateIndex)
            {
                case State.Wander:
                    launchPower = launchForcesPerLevel[launchForceIndex];
                    break;
                case State.RunAway:
                    launchPower = launchForcesPerLevel[launchForceIndex];
                    break;
            }
        }

        ////////////////////////////////////////////////////////////////////////////////////
        ///
        ///     Interaction
        ///
        ////////////////////////////////////////////////////////////////////////////////////

        public void TriggerInteract(PlayerControllerB player)
        {
            // Only the client whose player interacted continues, so the RPCs are sent once per
            // push.
            if (GameNetworkManager.Instance.localPlayerController != player) return;

            LogIfDebugBuild("Interact");
            PlayCreatureSFXServerRpc("HorsePush", 1f, 1f, 25f);
            creatureSFX.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
            // The player is sent as an index into allPlayerScripts; the client RPC looks it up in
            // the same array.
            PushHorseServerRpc(Array.IndexOf(StartOfRound.Instance.allPlayerScripts, player));
        }

        private IEnumerator HandlePush()
        {
            float startTime = Time.time;

            // Runs once per frame for 0.5 seconds at 5 units per second, moving the horse about
            // 2.5 units in total.
            while (Time.time - startTime < pushDuration)
            {
                pushDirection.Normalize();
                transform.position += pushDirection * Time.deltaTime * 5f; // Adjust the multiplier to control push speed
                yield return null;
            }

            isPushing = false;
            pushCoroutine = null;
        }

        [ServerRpc(RequireOwnership = false)]
        private void PushHorseServerRpc(int playerIndex)
        {
            PushHorseClientRpc(playerIndex);
        }

        [ClientRpc]
        private void PushHorseClientRpc(int playerIndex)
        {
            var player = StartOfRound.Instance.allPlayerScripts[playerIndex];
            // Horizontal part of the pusher's camera direction. If the camera looks straight down,
            // this is near zero, normalizes to zero and the horse does not move.
            pushDirection = new Vector3(player.gameplayCamera.transform.forward.x, 0, player.gameplayCamera.transform.forward.z).normalized;
            isPushing = true;
        }

        private void HandleLaunch()
        {
            if (launchTimer < launchDuration)
            {
                LogIfDebugBuild("Horse Launching!!");
                LogIfDebugBuild("Horse Launch Time: " + launchTimer);
                // With a unit flat forward this is (fx, 3, fz): three parts up to one part
                // forward.
                Vector3 launchDirection = (Vector3.up * 3f) + flatForwardVector; // Slightly upwards and forwards
                // Fades linearly to zero over launchDuration. At level 0 (power 20), the force
                // starts at 60 up and 20 forward, is 30 and 10 after 2 seconds, and 0 at 4
                // seconds.
                Vector3 finalLaunchForces = Vector3.Lerp(launchDirection * launchPower, Vector3.zero, launchTimer / launchDuration);
                launchingPlayerController.externalForces += finalLaunchForces;
                launchTimer += Time.deltaTime;
            }            
        }


        private void AlignToGround()
        {
            // Raycast to find the ground normal
            if (Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, 1f))
            {
                // Only ground within 1 unit below the pivot counts; otherwise the holder keeps its
                // last tilt.
                Vector3 groundNormal = hit.normal;
                // Projecting forward onto the ground plane keeps the heading while tilting the
                // body to match the slope.
                Vector3 forwardProjection = Vector3.ProjectOnPlane(transform.forward, groundNormal).normalized;
                Quaternion targetRotation = Quaternion.LookRotation(forwardProjection, groundNormal);

                // Smoothly rotate towards the ground normal
                animationHolder.rotation = Quaternion.Slerp(animationHolder.rotation, targetRotation, Time.deltaTime * 5f);
            }
        }


        public override void AnimationEventFloatA(float value)
        {
            // Animation events set agent speed, so the playing gait clip decides how fast the
            // horse moves.
            agent.speed = value;
        }

        public override void AnimationEventA()
        {
            PlayCreatureSFX("HorseWalk", 0.5f, 1f, 25f);
        }

        public void LaunchAnimationEvent()
        {
            LogIfDebugBuild("LaunchAnim");
        }

        public override void DoAIInterval()
        {
            base.DoAIInterval();
            if (isEnemyDead || StartOfRound.Instance.allPlayersDead) return;

            switch (currentBehaviourStateIndex)
            {
                case (int)State.Wander:
                    Wander();
                    //check for players in range to find a target.
                    if (FoundClosestPlayerInRange(10))
                    {
                        // Switches to fleeing once the targeted player is within 10 units.
                        SwitchToBehaviourClientRpc((int)State.RunAway);
                    }
                    break;

                case (int)State.RunAway:
                    RunAwayFromPlayer();
                    break;

                default:
                    LogIfDebugBuild("This Behavior State doesn't exist!");
                    break;
            }
        }

        private void Wander()
        {
            // Picks a new wander point only after more than 2 seconds, even though the AI interval
            // may run more often.
            if (timeSinceNewRandPos > 2)
            {
                timeSinceNewRandPos = 0;
                // Offset of up to about 10 units on x and z from the current position, with no
                // vertical component.
                wanderTarget = new Vector3(enemyRandom.Next(-10, 10), 0f, enemyRandom.Next(-10, 10));
                SetDestinationToPosition(transform.position + wanderTarget, false);
            }
        }

        private void RunAwayFromPlayer()
        {
            if (targetPlayer != null)
            {
                // Move directly away from the target player
                Vector3 awayDirection = (transform.position - targetPlayer.transform.position).normalized;
                // Aims 10 units away along the line from the player through the horse.
                Vector3 runPos = transform.position + awayDirection * 10;
                SetDestinationToPosition(runPos);
            }
        }

        private bool FoundClosestPlayerInRange(float range)
        {
            TargetClosestPlayer(range, true, 70);
            // Requires a target and also checks the distance, so a target that was set but is out
            // of range does not count.
            return targetPlayer != null && Vector3.Distance(transform.position, targetPlayer.transform.position) < range;
        }

        public override void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
        {
            // Each hit raises the level and wraps at the array length: with three levels, index 2
            // goes back to 0.
            launchForceIndex = (launchForceIndex + 1) % launchForcesPerLevel.Length;
            creatureAnimator.SetTrigger("HitEnemy");
            PlayCreatureSFX("HorseHit", 0.9f, 1f, 25f);
            this.skinnedMeshRenderers[0].materials[1].SetColor(colorID, launchColors[launchForceIndex]);
        }

        public override void OnCollideWithPlayer(Collider other)
        {
            PlayerControllerB player = other.gameObject.GetComponent<PlayerControllerB>();
            // Only the local player's own client reacts, and only within 2 units and when no
            // launch is already running on this horse.
            if (player != null && player == GameNetworkManager.Instance.localPlayerController && Vector3.Distance(transform.position, player.transform.position) <= 2f && !isLaunching)
            {
                LogIfDebugBuild("Player qualified for launch, telling host...");

                PlayCreatureSFX("HorseLaunch", 1f, 1f, 25f);
                launchingPlayerController = player;
                SurfacedPatches.playersBeingLaunched[this].Add(player);
                isLaunching = true;

                // Flat forward is captured at launch time, so the horse turning later does not
                // change the fling direction.
                flatForwardVector = new Vector3(transform.forward.x, 0, transform.forward.z).normalized;
            }
        }
    }
}
