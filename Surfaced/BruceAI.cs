/*
 * Drives a networked enemy that roams, tracks injured players by health-based "smell" and bites
 * them. DoAIInterval runs only on the host and switches among Roaming, Chasing and Biting through
 * behaviour-state RPCs. While roaming it first tries to smell a player, then heads for the nearest
 * player holding a pickle-on-stick item, and otherwise wanders to random NavMesh points outside a
 * padded ship box. A bite overlaps the attack collider for a short window. A hit goes through a
 * server RPC to client RPCs that kill the player, hold the body in the jaw, then drop it and
 * return to Roaming.
 */
using GameNetcodeStuff;
using System.Collections;
using System.Linq;
using SolidLib.Components;
using SolidLib.Components.Sound;
using SolidLib;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Audio;
using static SolidLib.Components.Sound.SoundSet;
using System;

namespace Surfaced
{
    public class BruceAI : ExtendedEnemyAI
    {
        /// <summary>
        /// Values are cast to int for currentBehaviourStateIndex and sent over RPC, so their order
        /// must stay fixed.
        /// </summary>
        private enum State
        {
            Roaming,
            Chasing,
            Biting,
        }

        /// <summary>
        /// Declaration order is the priority: TargetClosestPlayerThatSmells compares levels with
        /// "&gt;", so BIG beats Medium, Medium beats Small, and None is never targeted.
        /// </summary>
        private enum Detection
        {
            None,
            Small,
            Medium,
            BIG,
        }


        public Transform attackArea;
        Vector3 StalkPos;

        /// <summary>
        /// Seeded in Start from the map seed plus this enemy's index, so every client builds the
        /// same sequence.
        /// </summary>
        public System.Random enemyRandom;

        private bool isDeadAnimationDone;

        [SerializeField]
        private Transform jawTransform;

        private DeadBodyInfo carryingBody;

        private Vector3 wanderTarget;
        /// <summary>
        /// Players inside this box are never smelled; Start builds it from the ship bounds, made
        /// taller and shifted upward.
        /// </summary>
        private Bounds SmellTargetShipBounds;
        /// <summary>
        /// Roaming and lure destinations inside this box are rejected by
        /// SetDestinationNotAllowedInShip.
        /// </summary>
        private Bounds WanderPaddedShipBounds;
        [SerializeField]
        private Collider bruceSaddleCollider;
        /// <summary>
        /// Measured from attackArea, not from the body's centre.
        /// </summary>
        private float biteDistance = 9f;
        /// <summary>
        /// Set when a kill starts and cleared when the body is dropped or never appears, so the
        /// server runs only one kill at a time.
        /// </summary>
        private bool inKillAnimation;
        private float wanderRadius = 25f;


        /// <summary>
        /// Together with roamingCooldown, this limits Roaming to picking a new wander target at
        /// most once every 10 seconds.
        /// </summary>
        private float lastRoamingTime;
        private float roamingCooldown = 10f;

        [SerializeField]
        [Header("SoundSets")]
        private SoundSet swimSet;
        [SerializeField]
        private SoundSet biteSet;

        private UniqueRandomizer swimRandomizer;
        private UniqueRandomizer biteRandomizer;

        [SerializeField]
        private Material bruceMaterial;
        [SerializeField]
        private Material blahajMaterial;

        public override void Start()
        {
            base.Start();
            //Set Material
            skinnedMeshRenderers[0].material = Plugin.BoundConfig.BruceBlahaj.Value ? blahajMaterial : bruceMaterial ;

            //Set Position of Ship Bounds
            WanderPaddedShipBounds = StartOfRound.Instance.shipBounds.bounds;
            // Bounds.Expand adds 10 to the total size, so the box grows by 5 units on each side.
            WanderPaddedShipBounds.Expand(10);

            SmellTargetShipBounds = StartOfRound.Instance.shipBounds.bounds;
            var ext = SmellTargetShipBounds.extents;
            // Extents y grows by 6 and the centre by 2, so the box reaches 8 higher and 4 lower.
            // For example, a centre of 0 with extent 3 spans -3..3 and becomes -7..11.
            SmellTargetShipBounds.extents = new Vector3(ext.x, ext.y + 6, ext.z);
            var center = SmellTargetShipBounds.center;
            SmellTargetShipBounds.center = new Vector3(center.x, center.y + 2, center.z);

            // Limits the agent to the NavMesh areas whose bits are set in this mask.
            agent.areaMask = 877;


            swimRandomizer = new UniqueRandomizer(swimSet);
            biteRandomizer = new UniqueRandomizer(biteSet);


            LogIfDebugBuild("Who fished with a Truffle worm!?");
            enemyRandom = new System.Random(StartOfRound.Instance.randomMapSeed + thisEnemyIndex);
            isDeadAnimationDone = false;
            // Always starts in Roaming, so the host picks the first destination on its next
            // interval.
            currentBehaviourStateIndex = (int)State.Roaming;

        }

        public void PlaySwimSound()
        {
            // The same index feeds both the networked sound and the walkie-talkie transmission, so
            // both play the same clip.
            var nextSound = swimRandomizer.GetNextStableRandomIndex();

            // The clip is sent by name at volume 0.4 with a random pitch between 0.9 and 1.1.
            PlayMovementAudioServerRpc(swimSet.GetAudioClipName(nextSound),0.4f, UnityEngine.Random.Range(0.9f, 1.1f), 30);

            WalkieTalkie.TransmitOneShotAudio(creatureSFX, swimSet.GetAudioClip(nextSound), 0.4f);
        }

        /// <summary>
        /// Runs from an animation event, so swim sounds follow the animation's timing rather than
        /// the AI interval.
        /// </summary>
        public override void AnimationEventA()
        {
            base.AnimationEventA();

            PlaySwimSound();

        }

        public override void Update()
        {
            base.Update();
            // Drives the animator's Speed parameter from the agent's actual velocity, so it is 0
            // when the agent is stopped.
            creatureAnimator.SetFloat("Speed", agent.velocity.magnitude);
            LogIfDebugBuild(stunNormalizedTimer.ToString());
            // While stunned, every frame zeroes speed and forces Roaming, so after a stun the AI
            // picks its behaviour from scratch; DoAIInterval also returns early during the stun.
            if (stunNormalizedTimer > 0)
            {
                agent.speed = 0;
                SwitchToBehaviourClientRpc((int)State.Roaming);
                LogIfDebugBuild("You goofy ahh");
                return;
            }
        }

        #region AIInterval 'n' Decision Making
        public override void DoAIInterval()
        {
            base.DoAIInterval();
            // Only the host makes decisions; other clients follow through the behaviour-state
            // RPCs.
            if (!IsHost)
            {

                return;
            };
            if (isEnemyDead || StartOfRound.Instance.allPlayersDead)
            {
                return;
            }
            if (stunNormalizedTimer > 0)
            {
                return;
            }

            switch (currentBehaviourStateIndex)
            {
                // Checks run in order: a smelled player beats a pickle lure, and a lure beats
                // wandering.
                case (int)State.Roaming:
                    agent.speed = 4;
                    agent.angularSpeed = 300;
                    agent.acceleration = 6;
                    if (TargetClosestPlayerThatSmells())
                    {
                        LogIfDebugBuild("Dun Dun...");
                        // Stops any running search routine so it does not fight the chase for the
                        // destination.
                        StopSearch(currentSearch);
                        SwitchToBehaviourClientRpc((int)State.Chasing);
                        break;
                    }

                    if(IsThereAPlayerHoldingPickleStick(out PickleOnStickItem pickleStick))
                    {
                        if(pickleStick == null) { break; }
                        // Aims one unit below the pickle, snapped to the NavMesh; if that point is
                        // inside the padded ship box, the destination is left unchanged.
                        SetDestinationNotAllowedInShip(
                            RoundManager.Instance.GetNavMeshPosition(pickleStick.pickleTransform.position + Vector3.down));
                        break;
                    }

                    if (Time.time - lastRoamingTime > roamingCooldown)
                    {
                        Wander();
                        lastRoamingTime = Time.time;
                    }
                    break;
                case (int)State.Chasing:
                    agent.speed = 5;
                    agent.angularSpeed = 50;
                    agent.acceleration = 10;


                    // Re-targets every interval. With no smellable player left, it goes back to
                    // Roaming and picks a wander point at once instead of waiting for the
                    // cooldown.
                    if (!TargetClosestPlayerThatSmells())
                    {
                        LogIfDebugBuild("Lost smell of player");
                        SwitchToBehaviourClientRpc((int)State.Roaming);
                        Wander();
                        break;
                    }
                    PositionAroundPlayer();
                    break;
                // Keeps following the target during a bite; PositionAroundPlayer will not start a
                // second bite because the state is already Biting.
                case (int)State.Biting:
                    agent.speed = 5.3f;
                    PositionAroundPlayer();
                    break;
                default:
                    LogIfDebugBuild("This Behavior State doesn't exist!");
                    break;
            }
        }

        /// <summary>
        /// Picks the pickle item of the closest player within BrucePickleRange. Distance is
        /// measured to the player, not the item. Returns false with a null item when no player
        /// qualifies.
        /// </summary>
        private bool IsThereAPlayerHoldingPickleStick(out PickleOnStickItem pickleStick)
        {
            PlayerControllerB[] playerControllerBs = StartOfRound.Instance.allPlayerScripts;
            float playerDistance = float.MaxValue;
            PickleOnStickItem currentHeldPickleItem = null;
            for (int i = 0; i < playerControllerBs.Length; i++)
            {
                var heldItem = playerControllerBs[i].currentlyHeldObjectServer;
                
                if (heldItem is PickleOnStickItem heldPickleStick)
                {
                    if(heldPickleStick != null)
                    {
                        var distance = Vector3.Distance(transform.position , playerControllerBs[i].transform.position);
                        if(distance < playerDistance && distance < Plugin.BoundConfig.BrucePickleRange.Value)
                        {
                            playerDistance = distance;
                            currentHeldPickleItem = heldPickleStick;
                        }
                    }
                }
            }
            pickleStick = currentHeldPickleItem;
            return pickleStick != null;
        }

        /// <summary>
        /// Each player is rated by GetDetectionLevel and kept only if targetable, outside the smell
        /// box, within that level's radius, and reachable by a complete path to a NavMesh point
        /// within 3.5 units. A higher level wins regardless of distance; at equal levels the closer
        /// player wins. Sets targetPlayer and returns whether one was found.
        /// </summary>
        public bool TargetClosestPlayerThatSmells(float bufferDistance = 1.5f)
        {
            // Start value for the distance tie-break; any qualifying player closer than 2000 can
            // win at the current level.
            mostOptimalDistance = 2000f;
            var oldTarget = targetPlayer;
            targetPlayer = null;
            Detection detectionLevel = Detection.None;
            PlayerControllerB[] allPlayerScripts = StartOfRound.Instance.allPlayerScripts;
            for (int i = 0; i < allPlayerScripts.Length; i++)
            {
                var targetHealthValue = allPlayerScripts[i].health;
                var targetDetection = GetDetectionLevel(targetHealthValue);
                if (targetDetection != Detection.None 
                    && PlayerIsTargetable(allPlayerScripts[i])
                    && !SmellTargetShipBounds.Contains(allPlayerScripts[i].transform.position))
                {
                    var detectionRadius = GetDetectionRadius(targetDetection);
                    tempDist = Vector3.Distance(base.transform.position, allPlayerScripts[i].transform.position);
                    if (tempDist <= detectionRadius)
                    {
                        //prioritize higher detection level (more injured)
                        if (targetDetection > detectionLevel ||
                        //or prioritize a player has less detection & is closer.
                            (targetDetection == detectionLevel && tempDist < mostOptimalDistance))
                        {
                            // The path check runs only for players who would beat the current
                            // best, which avoids pathing to every player in range.
                            NavMeshPath navMeshPath = new NavMeshPath();
                            var hasNavmesh = NavMesh.SamplePosition(allPlayerScripts[i].transform.position, out var hit, 3.5f, NavMesh.AllAreas);
                            if (hasNavmesh)
                            {
                                agent.CalculatePath(hit.position, navMeshPath);
                                if (navMeshPath.status == NavMeshPathStatus.PathComplete)
                                {
                                    mostOptimalDistance = tempDist;
                                    targetPlayer = allPlayerScripts[i];
                                    detectionLevel = targetDetection;
                                }
                            }
                        }
                    }
                }
            }
            //Buffer to keep target stable
            if (targetPlayer != null && bufferDistance > 0
                && oldTarget != null
                && Mathf.Abs(mostOptimalDistance - Vector3.Distance(transform.position, oldTarget.transform.position)) < bufferDistance)
            {
                // Keeps the previous target when its distance is within bufferDistance of the new
                // best, for example a best of 10.0 against 11.2 (difference 1.2 < 1.5). This stops
                // the target flipping between players at similar range.
                targetPlayer = oldTarget;
            }
            return targetPlayer != null;
        }

        /// <summary>
        /// Thresholds are checked from the lowest health up, so the most injured band wins. With
        /// thresholds of 20, 50 and 80, a player at health 40 gets Medium and one at 90 gets None.
        /// </summary>
        private Detection GetDetectionLevel(int health)
        {
            if (health <= Plugin.BoundConfig.BruceBigRangeHealthThreshold.Value)
            {
                return Detection.BIG;
            }
            if (health <= Plugin.BoundConfig.BruceMediumRangeHealthThreshold.Value)
            {
                return Detection.Medium;
            }
            if (health <= Plugin.BoundConfig.BruceSmallRangeHealthThreshold.Value)
            {
                return Detection.Small;
            }
            return Detection.None;
        }

        /// <summary>
        /// None and any unlisted value give radius 0, so such players are never inside range.
        /// </summary>
        private float GetDetectionRadius(Detection detection)
        {
            switch (detection)
            {
                case Detection.Small:
                    return Plugin.BoundConfig.BruceSmallRange.Value;
                case Detection.Medium:
                    return Plugin.BoundConfig.BruceMediumRange.Value;
                case Detection.BIG:
                    return Plugin.BoundConfig.BruceBigRange.Value;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Owner-only. It tries a direct path first, then a NavMesh point within 3.5 units of the
        /// player, and as a last resort the raw position without a path check.
        /// </summary>
        private void PositionAroundPlayer()
        {
            if (targetPlayer == null || !IsOwner) { return; }


            if (!SetDestinationToPosition(targetPlayer.transform.position))
            {
                var hasNavMesh = NavMesh.SamplePosition(targetPlayer.transform.position, out var navMeshHit, 3.5f, NavMesh.AllAreas);
                if (hasNavMesh)
                {
                    SetDestinationToPosition(navMeshHit.position);
                }
                else
                {
                    SetDestinationToPosition(targetPlayer.transform.position, checkForPath: false);
                }
            }

            var dist = Vector3.Distance(attackArea.position, targetPlayer.transform.position);
            // A dot product below -0.85 means the two forward vectors are more than about 148
            // degrees apart, so a bite starts only when the enemy and the player face roughly
            // head-on.
            if (dist <= biteDistance
                && currentBehaviourStateIndex!=(int)State.Biting
                && Vector3.Dot(transform.forward, targetPlayer.transform.forward) < -0.85)
            {
                SwitchToBehaviourClientRpc((int)State.Biting);
                StartCoroutine(BiteAttackCoroutine());

            }
        }

        /// <summary>
        /// Timeline: plays the sound and animation, waits 0.5 s, checks the attack box every frame
        /// for 0.4 s, then waits 0.8 s and picks the next state. A hit exits early and leaves the
        /// state to KillPlayer.
        /// </summary>
        IEnumerator BiteAttackCoroutine()
        {
            var attackCollider = attackArea.GetComponent<Collider>();
            // Without a collider on attackArea, the coroutine ends at once and does nothing else.
            if (attackCollider == null) { yield break; }

            var nextBite = biteRandomizer.GetNextStableRandomIndex();
            PlayCreatureSFXClientRpc(biteSet.sounds[nextBite].name, 1, 1, 30);
            jawTransform.TransmitOneShotAudio(biteSet.GetAudioClip(nextBite), 1.5f);
            DoAnimationClientRpc(animationName: "Bite");

            yield return new WaitForSeconds(0.5f);

            float biteDuration = 0.4f;  // 400ms window to detect collision
            float startTime = Time.time;

            while (Time.time - startTime < biteDuration)
            {
                //cancel if stunned
                if (stunNormalizedTimer > 0)
                {
                    // A stun cancels the bite; Update already resets the state to Roaming.
                    yield break;
                }

                // Detect if player is within the attack area
                Collider[] hitColliders = Physics.OverlapBox(attackCollider.bounds.center, attackCollider.bounds.extents, attackCollider.transform.rotation);
                bool hitPlayer = false;
                foreach (var hitCollider in hitColliders)
                {
                    PlayerControllerB player = hitCollider.GetComponent<PlayerControllerB>();
                    if (player != null)
                    {
                        hitPlayer = true;
                        // Marks the player as in an animation before the server decides; if a kill
                        // is already running, the server clears this again through
                        // CancelKillAnimationWithPlayerClientRpc.
                        player.inAnimationWithEnemy = this;
                        //Kill Player
                        KillPlayerServerRpc((int)player.playerClientId);
                        targetPlayer = null;
                        break;
                    }
                }

                if (hitPlayer)
                {
                    yield break;  // Exit early if player is hit
                }

                yield return null;  // Continue for the remaining duration of the animation
            }

            yield return new WaitForSeconds(0.8f);
            // Only clearing targetPlayer makes this null. Otherwise the same target is chased
            // again; if null, the enemy re-smells and either chases or roams.
            if (targetPlayer == null)
            {
                if (TargetClosestPlayerThatSmells())
                {
                    SwitchToBehaviourClientRpc((int)State.Chasing);
                }
                else
                {
                    SwitchToBehaviourClientRpc((int)State.Roaming);
                }
            }
            else
            {
                SwitchToBehaviourClientRpc((int)State.Chasing);
            }

            Plugin.Logger.LogInfo("Finish Bite");

        }

        [ClientRpc]
        public void DoAnimationClientRpc(string animationName)
        {
            LogIfDebugBuild("Animation: " + animationName);
            creatureAnimator.SetTrigger(animationName);
        }

        /// <summary>
        /// Attaches body part 5 to the jaw and pins it there exactly until DropCarriedBody.
        /// </summary>
        private void TakeBodyInMouth(DeadBodyInfo body)
        {
            carryingBody = body;
            carryingBody.attachedTo = jawTransform;
            carryingBody.attachedLimb = body.bodyParts[5];
            carryingBody.matchPositionExactly = true;

        }

        /// <summary>
        /// Does nothing when no body is held. It detaches the body and sets speedMultiplier to 12
        /// before clearing the reference.
        /// </summary>
        private void DropCarriedBody()
        {
            if (carryingBody == null)
            {
                return;
            }
            carryingBody.speedMultiplier = 12f;
            carryingBody.attachedTo = null;
            carryingBody.attachedLimb = null;
            carryingBody.matchPositionExactly = false;
            carryingBody = null;
        }

        /// <summary>
        /// Any client may call this. Bad indexes are ignored. The first request starts the kill on
        /// all clients; while a kill is running, later requests only release that player from the
        /// animation.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void KillPlayerServerRpc(int playerId)
        {
            var allPlayerScripts = StartOfRound.Instance.allPlayerScripts;
            if (playerId < 0 || playerId >= allPlayerScripts.Length || allPlayerScripts[playerId] == null)
            {
                return;
            }
            if (!inKillAnimation)
            {
                inKillAnimation = true;
                KillPlayerClientRpc(playerId);
            }
            else
            {
                CancelKillAnimationWithPlayerClientRpc(playerId);
            }
        }
        [ClientRpc]
        public void CancelKillAnimationWithPlayerClientRpc(int playerObjectId)
        {
            StartOfRound.Instance.allPlayerScripts[playerObjectId].inAnimationWithEnemy = null;
        }
        [ClientRpc]
        public void KillPlayerClientRpc(int playerId)
        {
            // Stops any earlier kill routine so only one drives the body and rotation.
            if (killPlayerCoroutine != null)
            {
                StopCoroutine(killPlayerCoroutine);
            }
            killPlayerCoroutine = StartCoroutine(KillPlayer(playerId));
        }

        Coroutine killPlayerCoroutine;
        private IEnumerator KillPlayer(int playerId)
        {
            if (IsOwner)
            {
                // Caps the owner's speed at 12 and keeps it from going negative.
                agent.speed = Mathf.Clamp(agent.speed, 0, 12);
            }
            creatureVoice.pitch = UnityEngine.Random.Range(0.96f, 1.04f);
            PlayerControllerB killPlayer = StartOfRound.Instance.allPlayerScripts[playerId];
            inKillAnimation = true;
            if (!base.isEnemyDead)
            {
                creatureAnimator.SetTrigger("FlingKill");
            }

            // Only the victim's own client calls KillPlayer; the others wait below for the dead
            // body to appear.
            if (GameNetworkManager.Instance.localPlayerController == killPlayer)
            {
                killPlayer.KillPlayer(killPlayer.velocityLastFrame, true, CauseOfDeath.Mauling, 7);
            }

            // Waits up to 2 seconds for the body. On timeout, the kill state is reset and the
            // enemy roams again.
            float startTime = Time.timeSinceLevelLoad;
            yield return new WaitUntil(() => {
                return killPlayer.deadBody != null || Time.timeSinceLevelLoad - startTime > 2;
            });

            if (killPlayer.deadBody == null)
            {
                Plugin.Logger.LogInfo("Bruce: Player body was not spawned or found within 2 seconds.");
                killPlayer.inAnimationWithEnemy = null;
                inKillAnimation = false;
                SwitchToBehaviourStateOnLocalClient((int)State.Roaming);
                yield break;
            }
            TakeBodyInMouth(killPlayer.deadBody);

            startTime = Time.timeSinceLevelLoad;
            // Turns toward the direction farthest from a point 0.6 above the enemy, at 60 degrees
            // per second for 2 seconds, so it turns at most 120 degrees.
            Quaternion rotateTo = Quaternion.Euler(new Vector3(0, RoundManager.Instance.YRotationThatFacesTheFarthestFromPosition((transform.position + Vector3.up * 0.6f), 25), 0));
            Quaternion rotateFrom = transform.rotation;
            while (Time.timeSinceLevelLoad - startTime < 2)
            {
                yield return null;
                if (IsOwner)
                {
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, rotateTo, 60 * Time.deltaTime);
                }
            }

            // The body stays in the jaw for about 4 seconds in total: 2 s of turning plus this 2 s
            // wait.
            yield return new WaitForSeconds(2);
            DropCarriedBody();

            inKillAnimation = false;
            SwitchToBehaviourState((int)State.Roaming);

        }


        #endregion

        #region Roaming
        private void Wander()
        {
            // The loop runs four times (i = 0..3), and each accepted point overwrites the last, so
            // the final accepted point wins. If all four points fall in the padded ship box, the
            // old destination stays.
            for (int i = 0; i <= 3; i++)
            {
                wanderTarget = RoundManager.Instance.GetRandomNavMeshPositionInRadius(transform.position, wanderRadius);
                SetDestinationNotAllowedInShip(wanderTarget);
            }
        }

        private void SetDestinationNotAllowedInShip(Vector3 position)
        {
            if (!WanderPaddedShipBounds.Contains(position))
            {
                LogIfDebugBuild(wanderTarget.ToString());
                // The path check is skipped, so the agent may head for a point it cannot fully
                // reach.
                SetDestinationToPosition(position, false);
            }
        }

        #endregion
    }
}
