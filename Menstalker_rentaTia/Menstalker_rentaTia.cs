/*
 * Drives a hostile enemy on top of the game's EnemyAI through five behaviour states. Each frame,
 * Update advances the timers that belong to the current state, sets animator flags through
 * animationManager, and turns the body while stalking or rushing. DoAIInterval reads the closest
 * player, with and without line of sight, and uses the distances and those shared timers to move
 * the agent and switch state through SwitchToBehaviourClientRpc. Damage comes from touching a
 * player during RUSH. Being hit stuns the enemy briefly and forces RUSH. Its two client RPCs are
 * sent under fixed ids and received by static handlers registered under the same ids.
 */
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Animations;
using System.Diagnostics;

namespace Menstalker_rentaTia
{
    /// <summary>
    /// The distance thresholds in DoAIInterval are multiples of longDistance (14): 0.8x is 11.2, 2x
    /// is 28, 2.25x is 31.5, 2.75x is 38.5 and 4x is 56.
    /// </summary>
    class Menstalker_rentaTia : EnemyAI
    {
        /// <summary>
        /// Behaviour state indices; the order matters because they are the indices of the
        /// enemyBehaviourStates set on the prefab.
        /// </summary>
        private enum State
        {
            IDLE,
            STALK,
            PRERUSH,
            RUSH,
            ROAM
        }

        /// <summary>
        /// Helper transform aimed with LookAt in Update; only its yaw is copied onto the body.
        /// </summary>
        public Transform turnCompass;
        /// <summary>
        /// Its position is the centre of the OverlapBox in SwingAttackHitClientRpc, and its
        /// localScale is passed as the box's half extents.
        /// </summary>
        public Transform attackArea;
        /// <summary>
        /// Latches on the first dead frame, so the death sound plays only once.
        /// </summary>
        private bool isDeadAnimationDone;

        /// <summary>
        /// Recorded in Start and used as the centre of the roaming search that IDLE starts.
        /// </summary>
        public Vector3 spawnPosition;
        /// <summary>
        /// Replaced by a new routine each time IDLE starts a search, and stopped when IDLE switches
        /// to STALK.
        /// </summary>
        public AISearchRoutine roamMap;
        /// <summary>
        /// Set in Start to randomMapSeed % 6 + roamTimeout. For a non-negative seed that gives 10
        /// to 15 seconds; seed 1234 gives 4 + 10 = 14.
        /// </summary>
        private float targetLostTime;
        /// <summary>
        /// True while STALK has lost its player. Update then counts targetLostCooldown down and
        /// makes stalkingCooldown grow at three times real time.
        /// </summary>
        public bool targetLost;
        public float targetLostCooldown = 0f;

        /// <summary>
        /// Assigned when IDLE enters STALK because of a close player who is not sprinting.
        /// </summary>
        private const int stalkingCooldownScared = 60;
        /// <summary>
        /// Assigned when IDLE enters STALK because of a sprinting or visible player, and again
        /// whenever STALK gives up to ROAM.
        /// </summary>
        private const int stalkingCooldownDetected = 40;
        /// <summary>
        /// Once it drops below zero, STALK changes from keeping its distance to closing in and
        /// counting toward PRERUSH.
        /// </summary>
        public float stalkingCooldown = 40f;

        /// <summary>
        /// Serves two purposes: it is the stalkLOS_timer total that moves STALK to PRERUSH, and the
        /// number of seconds of TimeTick after which PRERUSH moves to RUSH.
        /// </summary>
        private const float stalkLOS_cooldown = 15f;
        /// <summary>
        /// Grows by 0.2 on each counting AI interval, not by elapsed time, so 75 such intervals
        /// reach 15.
        /// </summary>
        public float stalkLOS_timer = 0f;

        /// <summary>
        /// Damage dealt per contact hit in OnCollideWithPlayer.
        /// </summary>
        public int clawDamage = 20;

        /// <summary>
        /// Set in Start to 20 + randomMapSeed % 11, which is 20 to 30 seconds for a non-negative
        /// seed; seed 1234 gives 20 + 2 = 22.
        /// </summary>
        private int chaseDuration;
        public float currentChase = 0f;
        private const float longDistance = 14f;

        /// <summary>
        /// Latches on the first interval in RUSH that has a player in line of sight. Until then
        /// currentChase is held at 0, so RUSH cannot time out.
        /// </summary>
        private bool playerSeenInRush = false;
        /// <summary>
        /// Shared by PRERUSH and ROAM, and advanced in Update while either is active. It is reset
        /// only on PRERUSH to RUSH and on ROAM to IDLE.
        /// </summary>
        private float TimeTick = 0f;
        /// <summary>
        /// Reset to 0 by a hit. Update advances it only during RUSH and only while it is at or
        /// below 0.75, so it stops just past 0.75 until the next hit.
        /// </summary>
        public float timeSinceHittingLocalPlayer;
        private const int preRushTimeout = 15;
        private const int roamTimeout = 10;

        /// <summary>
        /// Set to stunTime by a hit that does not kill, and counted down in Update. While positive
        /// it blocks further hits and contact damage and zeroes the agent velocity.
        /// </summary>
        public float stunCooldown = 0f;
        private const float stunTime = 1f;

        /// <summary>
        /// Read by animationManager during STALK only: 0 walks forward, 1 walks backward, 2 stands
        /// still.
        /// </summary>
        public int subState = 0;

        public Vector3 mainEntrancePos;

        /// <summary>
        /// Because of the Conditional attribute, calls to this method and the building of their
        /// arguments are left out unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")]
        void LogIfDebugBuild(string text)
        {
            Plugin.Logger.LogInfo(text);
        }

        // Start is called before the first frame update
        public override void Start()
        {
            base.Start();
            this.targetPlayer = null;
            spawnPosition = transform.position;
            targetLost = true;

            // Both durations come from the round's map seed, so the same map seed gives the same
            // values.
            chaseDuration = 20 + (StartOfRound.Instance.randomMapSeed % 11);
            targetLostTime = StartOfRound.Instance.randomMapSeed % 6 + roamTimeout;
            // The lost-target countdown starts full.
            targetLostCooldown = targetLostTime;

            LogIfDebugBuild("Man-stalker spawned");
            
            timeSinceHittingLocalPlayer = 0f;
            isDeadAnimationDone = false;
            currentBehaviourStateIndex = (int)State.IDLE;

            // Reference point for the no-player branch of DoAIInterval.
            this.mainEntrancePos = RoundManager.FindMainEntrancePosition();
        }

        public override void Update()
        {
            base.Update();
            if (base.isEnemyDead)
            {
                if (!isDeadAnimationDone)
                {
                    this.isDeadAnimationDone = true;
                    // Stops any current voice line before the death sound.
                    this.creatureVoice.Stop();
                    this.creatureVoice.PlayOneShot(base.dieSFX);
                }
                this.creatureAnimator.ResetTrigger("slash");
                this.creatureAnimator.SetBool("isAngry", false);
            }
            else
            {
                // Decrements only while positive, so it stops at the first value at or below zero.
                if (stunCooldown > 0)
                {
                    stunCooldown -= Time.deltaTime;
                }

                // Holds the agent still while the base stun timer runs.
                if (stunNormalizedTimer > 0)
                {
                    agent.speed = 0f;
                }

                switch (currentBehaviourStateIndex)
                {
                    case (int)State.STALK:
                        // While the target is lost, the lost-target countdown runs and
                        // stalkingCooldown grows; for example, 10 seconds lost adds 30. Otherwise
                        // stalkingCooldown falls at real time.
                        if (targetLost)
                        {
                            targetLostCooldown -= Time.deltaTime;
                            stalkingCooldown += Time.deltaTime * 3;
                        }
                        else stalkingCooldown -= Time.deltaTime;
                        break;
                    case (int)State.PRERUSH:
                        TimeTick += Time.deltaTime;
                        break;
                    case (int)State.RUSH:
                        currentChase += Time.deltaTime;
                        // More than 0.75 seconds after the last hit, the angry pose comes back and
                        // any pending slash trigger is cleared; before that the timer keeps
                        // advancing.
                        if (timeSinceHittingLocalPlayer > 0.75f)
                        {
                            this.creatureAnimator.SetBool("isAngry", true);
                            this.creatureAnimator.ResetTrigger("slash");
                        }
                        else timeSinceHittingLocalPlayer += Time.deltaTime;

                        // Once the stun countdown has gone below zero, the angry pose returns and
                        // the stunned trigger is cleared.
                        if (stunCooldown < 0)
                        {
                            this.creatureAnimator.SetBool("isAngry", true);
                            this.creatureAnimator.ResetTrigger("stunned");
                        }
                        break;
                    case (int)State.ROAM:
                        TimeTick += Time.deltaTime;
                        break;
                    case (int)State.IDLE:
                        break;
                }

                int lastAState = currentBehaviourStateIndex;
                this.animationManager();

                if (targetPlayer != null && (lastAState == (int)State.STALK || lastAState == (int)State.RUSH))
                {
                    // Mirrors the player's position through the enemy, so the compass faces
                    // directly away from the player. With the enemy at the origin and the player
                    // at (3,0,4), it looks at (-3,0,-4).
                    Vector3 pos = transform.position - (targetPlayer.transform.position - transform.position);
                    turnCompass.LookAt(pos);
                    // A Lerp factor of 1 returns the target rotation unchanged, so the yaw is
                    // applied in full in a single frame.
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0f, turnCompass.eulerAngles.y, 0f)), 1f);
                }

                if (stunNormalizedTimer > 0)
                {
                    agent.speed = 0f;
                }
            } 
        }

        void animationManager()
        {
            // avoid animation bug
            if (currentBehaviourStateIndex != (int)State.RUSH)
            {
                this.creatureAnimator.SetBool("isAngry", false);
            }

            switch (currentBehaviourStateIndex)
            {
                case (int)State.RUSH:
                    // The angry pose waits until 0.75 seconds after a hit and until the stun
                    // countdown has ended.
                    if (timeSinceHittingLocalPlayer < 0.75f)
                    {
                        break;
                    }

                    if (stunCooldown > 0)
                    {
                        break;
                    }

                    creatureAnimator.speed = 1f;
                    this.creatureAnimator.SetBool("isAngry", true);
                    break;

                case (int)State.STALK:
                    creatureAnimator.speed = 1f;
                    this.creatureAnimator.SetBool("isAngry", false);
                    if (this.subState == 2)
                    {
                        // idle
                        creatureAnimator.SetBool("forwardWalk", false);
                        creatureAnimator.SetBool("backwardWalk", false);
                    }
                    else if (this.subState == 0)
                    {
                        // forward
                        creatureAnimator.SetBool("forwardWalk", true);
                        creatureAnimator.SetBool("backwardWalk", false);
                    }
                    else if (this.subState == 1)
                    {
                        // backward
                        creatureAnimator.SetBool("forwardWalk", false);
                        creatureAnimator.SetBool("backwardWalk", true);
                    }
                    break;

                case (int)State.PRERUSH:
                case (int)State.ROAM:
                    creatureAnimator.SetBool("forwardWalk", true);
                    creatureAnimator.SetBool("backwardWalk", false);
                    // PRERUSH and ROAM play the forward walk at double animator speed. Only the
                    // RUSH and STALK branches set the speed back to 1.
                    creatureAnimator.speed = 2f;
                    break;

                case (int)State.IDLE:
                    creatureAnimator.SetBool("forwardWalk", false);
                    creatureAnimator.SetBool("backwardWalk", false);
                    break;
            }
        }

        public override void DoAIInterval()
        {
            base.DoAIInterval();
            
            // Dead, or all players dead: only the angry flag is cleared, and no movement or state
            // logic runs.
            if (base.isEnemyDead || StartOfRound.Instance.allPlayersDead)
            {
                this.creatureAnimator.SetBool("isAngry", false);
            }
            else
            {
                if (stunCooldown > 0f || stunNormalizedTimer > 0f)
                {
                    agent.velocity = new Vector3(0f, 0f, 0f);
                }

                // The first lookup passes false as its first argument and is used as the closest
                // player whatever the line of sight.
                PlayerControllerB closestPlayer = base.GetClosestPlayer(false, false, false);
                // Passes true as its first argument and is treated below as the player in line of
                // sight. It can be null while closestPlayer is not.
                PlayerControllerB closestPlayerLOS = base.GetClosestPlayer(true, false, false);
                float distLOS = 0f;
                float dist;

                // With no player at all, every state except STALK resets its rush and chase data
                // and returns to IDLE. STALK is left to handle a missing player in its own
                // lost-target branch.
                if (closestPlayer == null && currentBehaviourStateIndex != (int)State.STALK)
                {
                    this.creatureAnimator.ResetTrigger("slash");
                    this.creatureVoice.Stop();
                    this.playerSeenInRush = false;
                    currentChase = 0f;
                    this.agent.speed = 10f;
                    targetLost = true;

                    // Within 42 units of the main entrance, the agent moves at speed 10 toward the
                    // node farthest from the entrance. At 42 units or more, it is held still.
                    if (Vector3.Distance(transform.position, mainEntrancePos) >= 42)
                    {
                        this.agent.speed = 0f;
                        this.agent.velocity = new Vector3(0, 0, 0);
                    }

                    this.SetDestinationToPosition(ChooseFarthestNodeFromPosition(mainEntrancePos).transform.position);

                    base.SwitchToBehaviourClientRpc((int)State.IDLE);
                }
                else
                {
                    // dist and distLOS stay 0 when their player is null. In STALK with no player,
                    // dist is 0, and the close-range branch then calls AvoidClosestPlayer, which
                    // returns at once on null.
                    dist = 0f;
                    if (closestPlayer != null)
                        dist = Vector3.Distance(closestPlayer.transform.position, base.transform.position);
                    if (closestPlayerLOS != null)
                    {
                        distLOS = Vector3.Distance(closestPlayerLOS.transform.position, base.transform.position);
                    }


                    switch (currentBehaviourStateIndex)
                    {
                        case (int)State.IDLE:
                            this.creatureVoice.Stop();
                            openDoorSpeedMultiplier = 1f;
                            agent.speed = 1.5f;
                            PlayerControllerB closest = base.GetClosestPlayer();
                            targetPlayer = null;
                            // The test amounts to "crouching or not sprinting". Such a player
                            // within 14 units starts STALK with the longer 60-second cooldown.
                            if ((closest.isCrouching || (!closest.isSprinting && !closest.isCrouching))
                                && Vector3.Distance(transform.position, closest.transform.position) <= longDistance)
                            {
                                SwitchToBehaviourClientRpc((int)State.STALK);
                                stalkingCooldown = stalkingCooldownScared;
                                if (roamMap.inProgress)
                                {
                                    StopSearch(roamMap);
                                }
                                return;
                            }

                            // A sprinting player within 31.5 units, or a visible player on the
                            // same level number as the closest player, starts STALK with the
                            // 40-second cooldown.
                            if ((closest.isSprinting 
                                && Vector3.Distance(transform.position, closest.transform.position) <= longDistance * 2.25) ||
                                (closestPlayerLOS != null && closestPlayerLOS.playerLevelNumber == closest.playerLevelNumber)) // players within linecast sight
                            {
                                SwitchToBehaviourClientRpc((int)State.STALK);
                                stalkingCooldown = stalkingCooldownDetected;
                                if (roamMap.inProgress)
                                {
                                    StopSearch(roamMap);
                                }
                                return;
                            }

                            // Within 56 units, the enemy walks slowly toward the player. If the
                            // agent has not started moving, the player's position is set as an
                            // explicit destination.
                            if (Vector3.Distance(transform.position, closest.transform.position) <= longDistance * 4)
                            {
                                this.agent.speed = 2f;
                                SetMovingTowardsTargetPlayer(closest);
                                if (this.agent.velocity == new Vector3(0f, 0f, 0f))
                                {
                                    if (this.SetDestinationToPosition(closest.transform.position))
                                    {

                                    }
                                }
                                return;
                            }

                            // With no player within 56 units and the agent stopped, a new search
                            // around the spawn point begins.
                            if (targetPlayer == null && this.targetPlayer == null && agent.velocity == new Vector3(0, 0, 0))
                            {
                                this.roamMap = new AISearchRoutine();
                                StartSearch(spawnPosition, roamMap);
                            }

                            break;

                        case (int)State.STALK:
                            // Backward walk is the default pose for each interval; the branches
                            // below may change it.
                            subState = 1;
                            this.openDoorSpeedMultiplier = 1f;
                            // Cooldown expired: the enemy closes in and counts line-of-sight time
                            // toward PRERUSH.
                            if (this.stalkingCooldown < 0f)
                            {
                                if (this.stalkLOS_timer >= stalkLOS_cooldown)
                                {
                                    this.stalkLOS_timer = 0f;
                                    base.SwitchToBehaviourClientRpc((int)State.PRERUSH);
                                    break;
                                }
                                // Closer than 11.2 units: it backs off at speed 8 toward a far
                                // node without checking line of sight, and the count still grows.
                                if (dist < longDistance * 0.8)
                                {
                                    this.agent.speed = 8f;
                                    stalkLOS_timer += 0.2f;
                                    this.AvoidClosestPlayer(11.48f, false, closestPlayer);
                                    break;
                                }
                                // Farther than 14 units and out of sight: it approaches at speed
                                // 5.
                                if (dist > longDistance && closestPlayerLOS == null)
                                {
                                    agent.speed = 5f;

                                    if (closestPlayer == null) break;

                                    this.SetMovingTowardsTargetPlayer(closestPlayer);

                                    if (this.agent.velocity == new Vector3(0f, 0f, 0f))
                                    {
                                        if (this.SetDestinationToPosition(targetPlayer.transform.position))
                                        {
                                            LogIfDebugBuild("Necesarry !");
                                        }
                                    }
                                    break;
                                }
                                // Reached only between 11.2 and 14 units, or with a visible
                                // player. It holds still and keeps counting; for example, dist 12
                                // with no visible player holds.
                                if (closestPlayerLOS != null || dist > longDistance * 0.8)
                                {
                                    this.subState = 2;
                                    this.stalkLOS_timer += 0.2f;
                                    this.agent.speed = 0f;
                                    break;
                                }
                            }
                            else
                            {
                                // Cooldown still running: the enemy keeps its distance. The target
                                // counts as lost beyond 38.5 units out of sight, or when no player
                                // exists.
                                if (((dist > longDistance * 2.75) && closestPlayerLOS == null) || closestPlayer == null)
                                {
                                    // Once the lost countdown (10 to 15 seconds, advanced only
                                    // while targetLost is set) runs out, it gives up and roams,
                                    // with the countdowns refilled for the next stalk.
                                    if (targetLostCooldown < 0)
                                    {
                                        base.SwitchToBehaviourClientRpc((int)State.ROAM);
                                        targetLostCooldown = targetLostTime;
                                        targetLost = true;
                                        stalkingCooldown = stalkingCooldownDetected;
                                        break;
                                    }

                                    // Lost but still inside the countdown: it walks forward after
                                    // the player at speed 4.
                                    this.subState = 0;
                                    this.agent.speed = 4f;
                                    targetLost = true;

                                    if (closestPlayer == null) break;

                                    this.SetMovingTowardsTargetPlayer(closestPlayer);

                                    if (this.agent.velocity == new Vector3(0f, 0f, 0f))
                                    {
                                        if (this.SetDestinationToPosition(targetPlayer.transform.position))
                                        {

                                        }
                                    }
                                    break;
                                }
                                // The player is back in range, so the lost countdown is refilled.
                                targetLost = false;
                                targetLostCooldown = targetLostTime;
                                // A player within 2 units triggers an immediate rush, even though
                                // the cooldown has not expired.
                                if (dist <= 2f)
                                {
                                    base.SwitchToBehaviourClientRpc((int)State.RUSH);
                                    break;
                                }
                                // A visible player within 28 units makes it flee fast to a hidden
                                // node more than 28 units away, and the line-of-sight count grows.
                                if (closestPlayerLOS != null && distLOS < 28f)
                                {
                                    stalkLOS_timer += 0.2f;
                                    this.agent.speed = 12f;
                                    this.AvoidClosestPlayer(longDistance * 2, true, closestPlayer);
                                    break;
                                }
                                // Out of sight but within 14 units, it retreats at speed 11;
                                // between 14 and 21 units it retreats at speed 5. Both retreats
                                // use hidden nodes.
                                if (dist < longDistance)
                                {
                                    this.agent.speed = 11f;
                                    this.AvoidClosestPlayer(longDistance, true, closestPlayer);
                                    break;
                                }
                                if (dist < 21f)
                                {
                                    this.agent.speed = 5f;
                                    this.AvoidClosestPlayer(longDistance, true, closestPlayer);
                                    break;
                                }

                                // At 21 units or more with no player visible within 28, it stands
                                // still and drops both movement flags.
                                this.subState = 2; // stays still
                                this.agent.speed = 0f;
                                if (closestPlayerLOS != null) stalkLOS_timer += 0.2f;
                                this.moveTowardsDestination = false;
                                this.movingTowardsTargetPlayer = false;
                            }
                            break;

                        case (int)State.PRERUSH:
                            this.openDoorSpeedMultiplier = 1f;
                            agent.speed = 8f;
                            // TimeTick counts real seconds in Update, so PRERUSH lasts at most
                            // about 15 seconds.
                            if (TimeTick > stalkLOS_cooldown)
                            {
                                TimeTick = 0f;
                                base.SwitchToBehaviourClientRpc((int)State.RUSH);
                                break;
                            }
                            // A player within 2 units starts RUSH at once. There is no break, so
                            // the retreat call below still runs in this interval.
                            if (dist < 2f)
                            {
                                TimeTick = 0f;
                                base.SwitchToBehaviourClientRpc((int)State.RUSH);
                            }
                            if (dist < longDistance)
                            {
                                AvoidClosestPlayer(longDistance, true, closestPlayer);
                            }
                            break;

                        case (int)State.RUSH:
                            agent.speed = 9.5f;
                            this.scareLocalPlayer();
                            this.openDoorSpeedMultiplier = 0.15f;
                            // Door opening is slow during a rush, but much faster once HP is 2 or
                            // less.
                            if (enemyHP <= 2) this.openDoorSpeedMultiplier = 2f;

                            this.SetMovingTowardsTargetPlayer(closestPlayer);

                            if (this.agent.velocity == new Vector3(0f, 0f, 0f))
                            {
                                if (this.SetDestinationToPosition(targetPlayer.transform.position))
                                {
                                    
                                }
                            }

                            // Until a player has been seen during this rush, the chase clock is
                            // held at zero.
                            if (!playerSeenInRush && closestPlayerLOS == null)
                            {
                                currentChase = 0f;
                                break;
                            }
                            else
                            {
                                playerSeenInRush = true;
                                // The rush ends after chaseDuration seconds, only while no player
                                // is visible and the closest one is beyond 14 units; seed 1234
                                // gives 22 seconds.
                                if (currentChase > chaseDuration && closestPlayerLOS == null && dist > longDistance)
                                {
                                    base.SwitchToBehaviourClientRpc((int)State.ROAM);
                                    playerSeenInRush = false;
                                    currentChase = 0f;
                                }
                            }

                            break;

                        case (int)State.ROAM:
                            creatureVoice.Stop();
                            // Contact range during ROAM starts a rush. The rest of the case still
                            // runs in this interval.
                            if (dist < 1.5f)
                            {
                                this.SwitchToBehaviourClientRpc((int)State.RUSH);
                            }
                            agent.speed = 10f;

                            AvoidClosestPlayer(longDistance, true, closestPlayer);
                            // It returns to IDLE only after more than 10 seconds of ROAM, with the
                            // closest player beyond 28 units and none visible.
                            if (dist > longDistance * 2 && closestPlayerLOS == null && this.TimeTick > roamTimeout)
                            {
                                TimeTick = 0f;
                                base.SwitchToBehaviourClientRpc((int)State.IDLE);
                            }
                            break;
                        default:
                            LogIfDebugBuild("Error : invalid behavior index");
                            break;
                    }
                }
            }     
        }

        /// <summary>
        /// Moves only if a farthest node was found, the base field mostOptimalDistance exceeds
        /// optimalDistance, and a linecast from that node to the player's camera hits a collider on
        /// the collider/room mask, meaning the node's view of the camera is blocked. Otherwise the
        /// current destination is kept.
        /// </summary>
        public void AvoidClosestPlayer(float optimalDistance, bool avoidLOS, PlayerControllerB closestPlayer)
        {
            if (closestPlayer == null) return;
            Transform farthestNode = base.ChooseFarthestNodeFromPosition(closestPlayer.transform.position, avoidLOS, 0, false, 50, false);
            if (farthestNode != null && this.mostOptimalDistance > optimalDistance
                && Physics.Linecast(farthestNode.position, closestPlayer.gameplayCamera.transform.position,
                    StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore))
            {
                this.targetNode = farthestNode;
                SetDestinationToPosition(this.targetNode.position);
            }
        }
        
        public void scareLocalPlayer()
        {
            // Measures against this machine's own local player, not the target player.
            float dist = Vector3.Distance(transform.position, GameNetworkManager.Instance.localPlayerController.transform.position);
            if (dist < longDistance)
            {
                GameNetworkManager.Instance.localPlayerController.JumpToFearLevel(1f);
            }
        }

        public override void OnCollideWithPlayer(Collider other)
        {
            if (base.isEnemyDead)
            {
                return;
            }

            // Contact only damages during RUSH, at most once per 0.75 seconds of RUSH time, and
            // never while stunned.
            if (currentBehaviourStateIndex != (int)State.RUSH) return;

            if (this.timeSinceHittingLocalPlayer < 0.75f || stunCooldown > 0f)
            {
                return;
            }

            PlayerControllerB playerControllerB = base.MeetsStandardPlayerCollisionConditions(other, false, false);
            if (playerControllerB != null)
            {
                this.creatureAnimator.SetBool("isAngry", false);
                // The slash trigger is applied through the client RPC. The sound comes from the
                // clip of the current behaviour state.
                this.DoAnimationClientRpc("slash");
                this.creatureSFX.PlayOneShot(currentBehaviourState.SFXClip);

                LogIfDebugBuild("Player " + playerControllerB.playerUsername + " hit by dust stalker");
                this.timeSinceHittingLocalPlayer = 0f;

                playerControllerB.DamagePlayer(this.clawDamage, true, true, CauseOfDeath.Unknown, 0, false, default);
            }
        }

        public override void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
        {
            // Hits are ignored during the stun window, so one stun absorbs follow-up hits for
            // stunTime seconds.
            if (base.isEnemyDead || stunCooldown > 0f)
            {
                return;
            }
            base.HitEnemy(force, playerWhoHit, playHitSFX, hitID: -1);
            // HP is reduced on whichever machine runs this, but only the owner decides between
            // death and stun.
            base.enemyHP -= force;
            if (base.IsOwner)
            {
                if (base.enemyHP <= 0 && !base.isEnemyDead)
                {
                    base.KillEnemyOnOwnerClient(false);
                }
                else
                {
                    this.creatureAnimator.SetBool("isAngry", false);
                    // The stun refills stunCooldown to 1 second and forces RUSH, so hitting the
                    // enemy always makes it rush.
                    DoAnimationClientRpc("stunned");
                    this.stunCooldown = stunTime;
                    this.creatureVoice.PlayOneShot(dieSFX);
                    SwitchToBehaviourClientRpc((int)State.RUSH);
                }
            }
            return;
        }

        [ClientRpc]
        public void DoAnimationClientRpc(string animationName)
        {
            NetworkManager networkManager = base.NetworkManager;
            if (networkManager != null && networkManager.IsListening)
            {
                // On the calling side, when running as server or host, the name is written as a
                // presence flag followed by the string, and sent reliably under the same id the
                // static handler is registered with. A call from a plain client takes neither
                // path.
                if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
                {
                    ClientRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter = __beginSendClientRpc(3719444039u, rpcParams, RpcDelivery.Reliable);
                    bool hasAnimationName = animationName != null;
                    bufferWriter.WriteValueSafe(in hasAnimationName, default);
                    if (hasAnimationName)
                        bufferWriter.WriteValueSafe(animationName, false);
                    __endSendClientRpc(ref bufferWriter, 3719444039u, rpcParams, RpcDelivery.Reliable);
                }

                // The trigger is applied only when the handler re-enters with the stage set to
                // Client, never on the sending call itself.
                if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
                {
                    LogIfDebugBuild("Animation: " + animationName);
                    this.creatureAnimator.SetTrigger(animationName);
                }
            }
        }

        [ClientRpc]
        public void  SwingAttackHitClientRpc()
        {
            NetworkManager networkManager = base.NetworkManager;
            if (networkManager != null && networkManager.IsListening)
            {
                if (__rpc_exec_stage != __RpcExecStage.Client && (networkManager.IsServer || networkManager.IsHost))
                {
                    ClientRpcParams rpcParams = default;
                    // Sends no payload; only the id identifies the call.
                    FastBufferWriter bufferWriter = __beginSendClientRpc(121933789u, rpcParams, RpcDelivery.Reliable);
                    __endSendClientRpc(ref bufferWriter, 121933789u, rpcParams, RpcDelivery.Reliable);
                }

                if (__rpc_exec_stage == __RpcExecStage.Client && (networkManager.IsClient || networkManager.IsHost))
                {
                    LogIfDebugBuild("SwingAttackHitClientRPC");
                    int localPlayerMask = 8;
                    // Physics.OverlapBox takes half extents, so a localScale of (1,1,1) tests a
                    // 2x2x2 box. The box is axis-aligned because of Quaternion.identity, and
                    // filtered by the layer mask in localPlayerMask.
                    Collider[] hitColliders = Physics.OverlapBox(this.attackArea.position, this.attackArea.localScale, Quaternion.identity, localPlayerMask); // Player mask 8
                    if (hitColliders.Length != 0)
                    {
                        foreach (Collider collider in hitColliders)
                        {
                            PlayerControllerB playerControllerB = base.MeetsStandardPlayerCollisionConditions(collider, false, false);
                            if (playerControllerB != null)
                            {
                                LogIfDebugBuild("Swing attack hit player!");
                                this.timeSinceHittingLocalPlayer = 0f;
                                // Each valid player in the box takes a fixed 40 damage, and the
                                // hit timer is reset.
                                playerControllerB.DamagePlayer(40, true, true, CauseOfDeath.Unknown, 0, false, default);
                            }
                        }
                    }
                }
            }
        }

        protected override void __initializeVariables()
        {
            base.__initializeVariables();
        }

        /// <summary>
        /// Found and invoked by Plugin.InitializeNetworkBehaviours. The ids must match the ones
        /// passed to __beginSendClientRpc and __endSendClientRpc above.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        internal static void InitializeRPCS_Menstalker_rentaTia()
        {
            NetworkManager.__rpc_func_table.Add(3719444039u, __rpc_handler_3719444039);
            NetworkManager.__rpc_func_table.Add(121933789u, __rpc_handler_121933789);
        }

        private static void __rpc_handler_3719444039(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            NetworkManager networkManager = target.NetworkManager;
            if (networkManager != null && networkManager.IsListening)
            {
                // Reads the flag and then the optional string, in the same order
                // DoAnimationClientRpc wrote them.
                reader.ReadValueSafe(out bool hasAnimationName, default);
                string animationName = null;
                if (hasAnimationName)
                    reader.ReadValueSafe(out animationName, false);
                // Setting the stage to Client makes the RPC method take its receive path; the
                // stage is restored to None afterwards.
                target.__rpc_exec_stage = __RpcExecStage.Client;
                ((Menstalker_rentaTia)target).DoAnimationClientRpc(animationName);
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        private static void __rpc_handler_121933789(NetworkBehaviour target, FastBufferReader reader, __RpcParams rpcParams)
        {
            NetworkManager networkManager = target.NetworkManager;
            if (networkManager != null && networkManager.IsListening)
            {
                target.__rpc_exec_stage = __RpcExecStage.Client;
                ((Menstalker_rentaTia)target).SwingAttackHitClientRpc();
                target.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        /// <summary>
        /// Returns the type name as a fixed string.
        /// </summary>
        protected internal override string __getTypeName()
        {
            return "Menstalker_rentaTia";
        }
    }
}
