/*
 * Drives a growing, splitting surface enemy built on ExtendedEnemyAI. Every peer grows the
 * urchin's scale each frame toward its own size limit, drawn from a generator seeded by the map
 * seed and enemy index. The host alone runs the move and idle cycle in DoAIInterval and picks
 * wander targets near players or around the urchin, keeping them out of the padded ship bounds.
 * Splitting happens once a second when the limit is reached, or when a lethal hit lands on an
 * urchin wider than 3; both are capped by a static live count that Start raises and OnDestroy
 * lowers. Touching a player deals damage based on scale and relays a stab animation to all clients
 * through a server RPC, and the Death state shrinks the model along a curve before the server
 * despawns it.
 */
using GameNetcodeStuff;
using SolidLib.Components;
using Surfaced;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

namespace Surfaced
{
    /// <summary>
    /// Start and the stab animation index slots 0 to 2 of both the inherited meshRenderers array
    /// and the urchin array, so each needs at least three entries.
    /// </summary>
    internal class UrchinAI : ExtendedEnemyAI
    {
        //Config
        static int currentUrchinCount = 0;
        /// <summary>
        /// Radius for wander points picked around the urchin and, raised to at least the ship
        /// padding plus 5, around a chosen player. It is also how far a point near a player may be
        /// snapped onto the NavMesh.
        /// </summary>
        int wanderRadius = 25;
        /// <summary>
        /// Minimum seconds between footsteps. Footsteps are only tried on each 0.2-second AI
        /// interval, so with this value a step at 0 is followed by one at 0.4, not 0.3.
        /// </summary>
        float footstepPlayInterval = 0.3f;
        /// <summary>
        /// Length in seconds of one stab animation. The curve is evaluated at elapsed time divided
        /// by this, so its input runs from 0 to about 1.
        /// </summary>
        float animationDuration = 0.5f;

        /// <summary>
        /// Config values are read once per instance when it is constructed: the growth limits and
        /// the scale gained per second before random jitter.
        /// </summary>
        float maxGrowth = Plugin.BoundConfig.UrchinMaxGrowth.Value;
        float minGrowth = Plugin.BoundConfig.UrchinMinGrowth.Value;
        float growthrate = Plugin.BoundConfig.UrchinGrowthRate.Value;

        //Logic
        float nextPlayTime;
        /// <summary>
        /// Seconds since this urchin last pricked a player on this machine; contact damage waits
        /// until it passes 1.
        /// </summary>
        float timeSinceHittingLocalPlayer;
        /// <summary>
        /// Seconds spent in NoMove; the host wanders once it exceeds 25.
        /// </summary>
        float timeSinceIdle;
        /// <summary>
        /// Seconds spent in Move; reset only when the host switches back to NoMove after 30
        /// seconds.
        /// </summary>
        float timeSinceMoving;

        /// <summary>
        /// Last NavMesh point chosen by Wander.
        /// </summary>
        Vector3 wanderTarget;

        /// <summary>
        /// Scale the urchin starts at and returns to after a timed split; the lethal-hit split uses
        /// a literal scale of 2 instead.
        /// </summary>
        Vector3 initialSpawnScale = new(2, 2, 2);
        /// <summary>
        /// Start replaces this 6 with a value between the configured min and max growth. With a min
        /// of 3, a max of 6 and a draw of 0.5, the limit is 4.5. Because the seed is the map seed
        /// plus the enemy index, peers with the same values get the same limit.
        /// </summary>
        float MaxGrowthSize = 6;
        /// <summary>
        /// Flags keyed by fifths of growth progress. Update sets them as progress crosses 0, 0.2,
        /// 0.4, 0.6 and 0.8, and a lethal-hit split clears all of them.
        /// </summary>
        Dictionary<int, bool> upgradesByHealth = new()
        {
           { 0, false },
           { 1, false },
           { 2, false },
           { 3, false },
           { 4, false },
        };

        /// <summary>
        /// Shader property ID for the base color, looked up once for all instances.
        /// </summary>
        private static readonly int ColorProperty = Shader.PropertyToID("_BaseColor");
        /// <summary>
        /// Created on the host by the first urchin that starts, then shared by every later urchin
        /// in the process. Each urchin therefore takes the next value of one sequence seeded by the
        /// map seed.
        /// </summary>
        private static System.Random UrchinColorRandom = null;

        //Refs
        public Material Material;
        public AnimationCurve StabCurve;
        public AnimationCurve DeathCurve;
        /// <summary>
        /// Renderers whose materials get per-urchin copies in Start and are driven by the stab
        /// animation.
        /// </summary>
        public MeshRenderer[] urchin;
        /// <summary>
        /// Sampled with a value from 0 to 1: at 0 in Start, then at the value the host sends.
        /// </summary>
        public Gradient UrchinColorGradient = new();

        //Enemy ID
        System.Random enemyRandom;

        //Bounds Check
        Bounds PaddedShipBounds;

        //Private enum State for controlling animations
        private enum State
        {
            /// <summary>
            /// Host-driven slow walk toward the wander target, with footsteps, for 30 seconds.
            /// </summary>
            Move,
            /// <summary>
            /// Host-driven standstill for 25 seconds before the next wander.
            /// </summary>
            NoMove,
            /// <summary>
            /// Growth stops, contact damage is off, the agent speed is held at 0, and Update starts
            /// the shrink once.
            /// </summary>
            Death,
        }

        //GrowthLogistic Magic
        float progressToMaxGrowth;

        //Coroutines
        Coroutine deathAnimationCoroutine;

        //Body Logic
        List<DeadBodyInfo> deadBodiesAttached;

        /// <summary>
        /// The mitosis, death and prick clips are passed to the creature SFX calls by their names.
        /// Footsteps and the host's timed split sound play directly on creatureSFX.
        /// </summary>
        [Header("Other shiat")]
        public AudioClip FootstepSoundClip;
        public AudioClip PrickSoundClip;
        public AudioClip MitosisSoundClip;
        public AudioClip DeathSoundClip;

        /// <summary>
        /// Runs on every peer. It gives the body renderers the gradient's starting color until the
        /// host's color RPC arrives, then sets navigation, timers, scale and the size limit.
        /// </summary>
        public override void Start()
        {
            //Basics
            base.Start();

            //Set The Material

            meshRenderers[0].materials[0].SetColor(ColorProperty, UrchinColorGradient.Evaluate(0f));
            meshRenderers[1].materials[0].SetColor(ColorProperty, UrchinColorGradient.Evaluate(0f));
            meshRenderers[2].materials[0].SetColor(ColorProperty, UrchinColorGradient.Evaluate(0f));

            // The ship bounds are copied and grown by the configured padding, so wander targets
            // and split spawn points keep a margin from the ship. Bounds.Expand adds the amount to
            // the full size, so a padding of 5 moves each face out by 2.5.
            PaddedShipBounds = StartOfRound.Instance.shipBounds.bounds;
            PaddedShipBounds.Expand(Plugin.BoundConfig.UrchinShipPadding.Value);
            //Apply Normal Meshes
            agent.areaMask = 1 << 0 | 1 << 2 | 1 << 3 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 9;

            // DoAIInterval runs every 0.2 seconds, which paces the state-timer checks and the
            // footstep attempts.
            AIIntervalTime = 0.2f;

            // Points the agent at its own position until the first wander picks a target.
            SetDestinationToPosition(transform.position, false);

            // Assign Urchins Material
            for (int i = 0; i < urchin.Length; i++)
            {
                // Each urchin gets its own copy of the shared material, so _StabbingScale changes
                // on one urchin don't show on the others.
                urchin[i].material = new Material(Material);
            }

            //Set Timers
            timeSinceHittingLocalPlayer = 0;
            // Starting at the idle threshold makes the host wander on almost its first AI interval
            // instead of waiting a full idle period.
            timeSinceIdle = 25;

            //Set Enemy ID
            enemyRandom = new System.Random(StartOfRound.Instance.randomMapSeed + thisEnemyIndex);

            //Behaviour

            SwitchToBehaviourState((int)State.NoMove);

            //Set Scale
            transform.localScale = initialSpawnScale;

            //Pick a random value between the defaultMaxGrowth and MinGrowth, this is the largest this specific urchin will get
            MaxGrowthSize = (float)enemyRandom.NextDouble() * (maxGrowth - minGrowth) + minGrowth;

            // Counts this urchin toward the split cap on every peer, host included; OnDestroy
            // subtracts it again.
            currentUrchinCount++;

            // Only the host starts the split loop and picks colors, so one generator decides the
            // color order and clients only apply the value sent.
            if (IsHost)
            {
                if (UrchinColorRandom == null)
                {
                    UrchinColorRandom = new System.Random(StartOfRound.Instance.randomMapSeed);
                }

                StartCoroutine(CheckScaleToSpawnBabies());
                // Takes the next value of the shared color sequence and sends it to all clients.
                UrchinColorSyncClientRpc((float)UrchinColorRandom.NextDouble());
            }
        }
        /// <summary>
        /// Runs on every client, host included. It replaces the starting color on the first
        /// material of the three body renderers with the gradient color at the host's value.
        /// </summary>
        [ClientRpc]
        public void UrchinColorSyncClientRpc(float urchinColor)
        {
            meshRenderers[0].materials[0].SetColor(ColorProperty, UrchinColorGradient.Evaluate(urchinColor));
            meshRenderers[1].materials[0].SetColor(ColorProperty, UrchinColorGradient.Evaluate(urchinColor));
            meshRenderers[2].materials[0].SetColor(ColorProperty, UrchinColorGradient.Evaluate(urchinColor));
        }
        #region Update
        /// <summary>
        /// Runs on every peer, so growth is simulated on each machine and only brought back in line
        /// when the host sends a scale after a split.
        /// </summary>
        public override void Update()
        {
            base.Update();

            timeSinceHittingLocalPlayer += Time.deltaTime;
            //Grow Behavior

            if (transform.localScale.x < MaxGrowthSize)
            {
                // The scale check happens before adding growth, so the last growing frame can
                // overshoot MaxGrowthSize by up to one frame's growth.
                if (currentBehaviourStateIndex != (int)State.Death)
                {
                    // Growth per frame is the rate times frame time, scaled by a random factor
                    // between 0.85 and 1.15. A rate of 0.1 at 60 frames per second adds about
                    // 0.0017 per frame before jitter.
                    float growthAdd = growthrate * Time.deltaTime;
                    growthAdd *= ((float)enemyRandom.NextDouble() * (1.15f - 0.85f) + 0.85f);

                    transform.localScale += new Vector3(growthAdd, growthAdd, growthAdd);

                    // Maps scale 1 to 0 and MaxGrowthSize to 1, so an urchin starting at scale 2
                    // with a limit of 6 already sits at 0.2.
                    progressToMaxGrowth = (transform.localScale.x - 1f) / (MaxGrowthSize - 1f); // 0 at small, 1 at max

                    //Always map from 0f -> 20% (depends on what closest 20% multiple we're at) no matter what, gets progressively stronger
                    float progress = (progressToMaxGrowth);

                    // Branches run from the highest threshold down, so only the band holding the
                    // current progress is marked. At 0.8 or more, the flag is set only while
                    // progress is still below 1.
                    if (progress >= 0.8f)
                    {
                        if (progress < 1f && !upgradesByHealth[4])
                            upgradesByHealth[4] = true;
                    }
                    else if (progress >= 0.6f)
                    {
                        if (!upgradesByHealth[3])
                            upgradesByHealth[3] = true;
                    }
                    else if (progress >= 0.4f)
                    {
                        if (!upgradesByHealth[2])
                            upgradesByHealth[2] = true;
                    }
                    else if (progress >= 0.2f)
                    {
                        if (!upgradesByHealth[1])
                            upgradesByHealth[1] = true;
                    }
                    else if (progress >= 0f)
                    {
                        if (!upgradesByHealth[0])
                            upgradesByHealth[0] = true;
                    }

                }
            }

            // Each state advances only its own timer; the host reads and resets these in
            // DoAIInterval.
            switch (currentBehaviourStateIndex)
            {
                case (int)State.Move:
                    {
                        timeSinceMoving += Time.deltaTime;
                        break;
                    }
                case (int)State.NoMove:
                    {
                        timeSinceIdle += Time.deltaTime;
                        break;
                    }
                case (int)State.Death:
                    {
                        // The null check starts the shrink coroutine only once, even though Update
                        // sees the Death state every frame.
                        if (deathAnimationCoroutine == null)
                        {
                            deathAnimationCoroutine = StartCoroutine(AnimateDeath());

                            // When its own shrink starts, the host sends the Death state to
                            // clients once more.
                            if (IsHost)
                            {
                                SwitchToBehaviourClientRpc((int)State.Death);
                            }
                        }
                        break;
                    }
            }
        }
        #endregion Update

        #region Dead Logic
        /// <summary>
        /// Reacts only to colliders carrying DeadBodyInfo, and skips bodies already in
        /// deadBodiesAttached.
        /// </summary>
        public void OnTriggerStay(Collider other)
        {
            LogIfDebugBuild("TRYING TO STICK BODY #1");
            DeadBodyInfo body = other.gameObject.GetComponent<DeadBodyInfo>();
            if (body != null)
            {
                if (deadBodiesAttached == null || !deadBodiesAttached.Contains(body))
                {
                    StickBodyToSpikes(body);
                    LogIfDebugBuild("TRYING TO STICK BODY #2");
                }
            }
            return;
        }
        private void StickBodyToSpikes(DeadBodyInfo body)
        {
            if (deadBodiesAttached == null)
                deadBodiesAttached = new List<DeadBodyInfo>();

            return;
        }
        #endregion Dead Logic

        #region AI INTERVAL STUFF 

        /// <summary>
        /// Host-only state logic paced by AIIntervalTime. Clients return after the base call and
        /// follow state changes through SwitchToBehaviourClientRpc.
        /// </summary>
        public override void DoAIInterval() //AI BEHAVIOR LOGIC
        {
            base.DoAIInterval();
            if (!IsHost) { return; };

            // No decisions are made for a dead urchin or once every player is dead.
            if (isEnemyDead || StartOfRound.Instance.allPlayersDead)
            {
                return;
            };

            switch (currentBehaviourStateIndex)
            {
                //Move To Player Behavior\/
                case (int)State.Move:
                    {
                        PlayFootstepSound();
                        // Walking speed is set on every interval because NoMove and Death hold it
                        // at 0.
                        agent.speed = 0.7f;

                        // After 30 seconds of moving the urchin stops, whether or not it reached
                        // its target.
                        if (timeSinceMoving > 30f)
                        {
                            timeSinceMoving = 0;
                            SwitchToBehaviourClientRpc((int)State.NoMove);
                        }

                        break;
                    }

                //Not Moving Attempt Behavior\/
                case (int)State.NoMove:
                    {
                        agent.speed = 0;
                        // Wander sets the destination before the switch to Move, so a target
                        // exists when speed is raised on the next interval.
                        if (timeSinceIdle > 25f)
                        {
                            timeSinceIdle = 0;
                            Wander();

                            SwitchToBehaviourClientRpc((int)State.Move);
                        }

                        break;
                    }
                case (int)State.Death:
                    {
                        agent.speed = 0;
                        break;
                    }
                // Reached only when the state index holds a value outside the three State members.
                default:
                    LogIfDebugBuild("This Behavior State doesn't exist!");
                    break;
            }
        }
        /// <summary>
        /// Calls closer together than footstepPlayInterval are ignored. Each step plays at 0.1
        /// volume, and the source pitch is set to a random value between 0.9 and 1.1.
        /// </summary>
        private void PlayFootstepSound()
        {
            if (Time.time >= nextPlayTime)
            {
                creatureSFX.PlayOneShot(FootstepSoundClip, 0.1f);
                creatureSFX.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                nextPlayTime = Time.time + footstepPlayInterval;
            }
        }
        /// <summary>
        /// Tries players from nearest to farthest, and each non-null player gets its own roll: 75%
        /// with the aggressive config, 25% without. A player who passes the roll, is outside the
        /// factory and is targetable gets up to five tries at a nearby point. The first point off
        /// the padded ship area that SetDestinationToPosition accepts ends the search. Otherwise up
        /// to eleven random points around the urchin are tried.
        /// </summary>
        private void Wander()
        {
            bool foundPath;
            System.Random random = new System.Random();
            // Sorting is by straight-line distance, so the first player tried is the nearest
            // regardless of walls or the NavMesh.
            var orderedPlayers = StartOfRound.Instance.allPlayerScripts.OrderBy(x => Vector3.Distance(this.transform.position, x.transform.position)).ToArray();

            for (var i = 0; i < orderedPlayers.Length; i++)
            {
                if (orderedPlayers[i] != null)
                {
                    var findPlayer = false;

                    if (Plugin.BoundConfig.UrchinAggressive.Value)
                    {
                        /// 75% chance to look for the player when aggressive config is on
                        findPlayer = UnityEngine.Random.Range(0f, 1f) <= 0.75f;
                    }
                    else
                    {
                        //25% chance to look for the player when config idle
                        findPlayer = UnityEngine.Random.Range(0f, 1f) <= 0.25f;
                    }

                    if (!orderedPlayers[i].isInsideFactory && PlayerIsTargetable(orderedPlayers[i]) && findPlayer)
                    {
                        for (var j = 0; j <= 4; j++)
                        {
                            // The radius around the player is at least the ship padding plus 5.
                            // With a padding of 30, points are picked within 35 of the player,
                            // then snapped to the NavMesh within 25.
                            foundPath = NavMesh.SamplePosition(RoundManager.Instance.GetRandomNavMeshPositionInRadius(orderedPlayers[i].transform.position, math.max(wanderRadius, Plugin.BoundConfig.UrchinShipPadding.Value + 5), default(NavMeshHit)), out NavMeshHit hit, wanderRadius, NavMesh.AllAreas);
                            if (foundPath)
                            {
                                wanderTarget = hit.position;
                                // A point inside the padded ship bounds uses up one of this
                                // player's five tries.
                                if (PaddedShipBounds.Contains(wanderTarget))
                                {
                                    continue;
                                }
                                else
                                {
                                    if (SetDestinationToPosition(wanderTarget, true))
                                    {
                                        LogIfDebugBuild("FoundPlayer" + orderedPlayers[i].gameObject.name);
                                        return;
                                    }
                                    else
                                    {
                                        // A rejected destination moves on to the next try with the
                                        // same player.
                                        LogIfDebugBuild("SetDestinationFailed");
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached when no player gave a destination. The inclusive bound of 10 gives eleven
            // tries; if every point falls inside the ship area, the previous destination stays in
            // place.
            for (int i = 0; i <= 10; i++)
            {
                foundPath = NavMesh.SamplePosition(RoundManager.Instance.GetRandomNavMeshPositionInRadius(transform.position, wanderRadius, default(NavMeshHit)), out NavMeshHit hit, wanderRadius * 5, NavMesh.AllAreas);
                if (foundPath)
                {
                    wanderTarget = hit.position;

                    //Dont go to ship!!!
                    if (PaddedShipBounds.Contains(wanderTarget))
                    {
                        continue; // Try another position
                    }
                    // The result of SetDestinationToPosition is not checked here, so the first
                    // point off the ship area ends the search.
                    SetDestinationToPosition(wanderTarget, false);
                    return;
                }
            }
        }

        #endregion

        #region Death
        /// <summary>
        /// Multiplies the scale at death by DeathCurve evaluated at elapsed seconds, not normalized
        /// time, for a little over 2 seconds, so the curve's keys are read in seconds. A curve
        /// value of 0.5 halves the size. Only the server then despawns the network object, which
        /// removes it from every peer.
        /// </summary>
        private IEnumerator AnimateDeath()
        {
            float animationtime = 0;
            Vector3 startscale = transform.localScale;
            float curveValue = 0;
            while (animationtime <= 2)
            {
                animationtime += Time.deltaTime;
                curveValue = DeathCurve.Evaluate(animationtime);
                transform.localScale = startscale * curveValue;
                yield return null;
            }

            if (IsServer)
            {
                NetworkObject.Despawn();
            }
        }
        #endregion Death

        #region Health And Damage
        /// <summary>
        /// The base call plays the hit sound only while HP is above 1 before this blow; otherwise
        /// the split or death sounds below are used.
        /// </summary>
        public override void HitEnemy(int force = 1, PlayerControllerB? playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
        {
            if (enemyHP > 1)
            {
                base.HitEnemy(force, playerWhoHit, playHitSFX: true, hitID);
            }
            else
            {
                base.HitEnemy(force, playerWhoHit, playHitSFX: false, hitID);
            }
            // The lethal check below reads HP after this subtraction; with 2 HP and force 1, the
            // second hit brings it to 0 here.
            enemyHP -= force;
            // The Death check keeps a further lethal hit during the shrink from replaying the
            // death sound or state switch.
            if (enemyHP <= 0 && currentBehaviourStateIndex != (int)State.Death)
            {
                // A lethal hit on an urchin wider than 3 splits it instead of killing it while the
                // local live count is below the configured cap. The host resets the size and
                // spawns a child within a box of 4, and the peer running the hit restores 2 HP and
                // clears the growth flags. Smaller urchins, or any urchin once the cap is reached,
                // die.
                if (transform.localScale.x > 3 && currentUrchinCount < Plugin.BoundConfig.MaxUrchinCount.Value)
                {
                    if (IsHost)
                    {
                        // Reset size
                        transform.localScale = new Vector3(2, 2, 2);

                        // Spawn a child urchin at current position
                        var spawnPos = RoundManager.Instance.GetRandomNavMeshPositionInBoxPredictable(transform.position, 4, default(NavMeshHit), new System.Random());
                        // The child takes the parent's current yaw.
                        RoundManager.Instance.SpawnEnemyGameObject(spawnPos, transform.eulerAngles.y, -1, enemyType);

                        // Clients get the reset scale from the host; otherwise their locally
                        // grown, larger size would remain.
                        SyncTransformScaleClientRpc(transform.localScale);

                        //Reset These
                        PlayCreatureSFXClientRpc(MitosisSoundClip.name, 1f, UnityEngine.Random.Range(0.9f, 1.1f), 25, true);
                    }
                    // Set outside the host block, so the peer running this hit restores HP whether
                    // or not it is the host.
                    enemyHP = 2;

                    upgradesByHealth[0] = false;
                    upgradesByHealth[1] = false;
                    upgradesByHealth[2] = false;
                    upgradesByHealth[3] = false;
                    upgradesByHealth[4] = false;

                    return;
                }

                PlayCreatureSFXClientRpc(DeathSoundClip.name, 0.5f, UnityEngine.Random.Range(0.9f, 1.1f), 25, true);

                // Clients wait for the host's state RPC, after which Update starts the shrink on
                // each peer.
                if (IsHost)
                {
                    SwitchToBehaviourClientRpc((int)State.Death);
                }
            }
        }
        /// <summary>
        /// Pricks at most once per second on this machine. The cooldown and Death checks come
        /// first, then MeetsStandardPlayerCollisionConditions must return a player.
        /// </summary>
        public override void OnCollideWithPlayer(Collider other)
        {
            if (timeSinceHittingLocalPlayer > 1f && currentBehaviourStateIndex != (int)State.Death)
            {
                var player = MeetsStandardPlayerCollisionConditions(other);
                if (player != null)
                {
                    timeSinceHittingLocalPlayer = 0;
                    // Disable continuous damage, instead prick upon collision with players

                    // This is a SERVER ONLY effect to enable rpcs.
                    UrchinAttackServerRpc();

                    //Damage is a Lerp (5, 15) based on the Growth Receieved
                    var scale = transform.localScale.x;
                    // Damage scales linearly from 5 at scale 1 to 15 at scale 5. A scale of 3
                    // gives t = 0.5 and 10 damage, and because Mathf.Lerp clamps t to 0..1, a
                    // scale of 6 still deals 15.
                    var minScale = 1;
                    var maxScale = 5;
                    var minDamage = 5;
                    var maxDamage = 15;

                    float diff = scale - minScale;
                    float range = maxScale - minScale;

                    // Normalize
                    float t = diff / range;

                    // Interpolate
                    float dmg = Mathf.Lerp(minDamage, maxDamage, t);
                    int intDmg = Mathf.RoundToInt(dmg);

                    player.DamagePlayer(intDmg, true, true, CauseOfDeath.Stabbing, 0);
                }
            }
        }
        #endregion Health and Damage

        #region RPCEs
        /// <summary>
        /// Lets any client, not only the owner, start the prick effect; the server only relays it
        /// to all clients.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void UrchinAttackServerRpc() // in this, programmers put what action is to happen when this event is triggered (i.e. boolean is made true / playsound)
        {
            UrchinAttackClientRpc();
        }

        [ClientRpc]
        public void UrchinAttackClientRpc()
        {
            // Returns on a peer that is neither client nor host, such as a server-only instance.
            if (!NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsHost) { return; }

            StartCoroutine(AnimateStabThing());
            LogIfDebugBuild("Pricked LMAO");

            PlayCreatureSFX(PrickSoundClip.name, 1f, UnityEngine.Random.Range(0.9f, 1.1f), 20, true);
        }

        /// <summary>
        /// Each frame lerps _StabbingScale from 0.3 at curve value 0 to -1 at curve value 1 on all
        /// three per-urchin materials; a curve value of 0.5 gives -0.35. Mathf.Lerp clamps, so
        /// curve values outside 0..1 stay in range. The last frame may read the curve slightly past
        /// 1, so the value is set back to 0.3 at the end.
        /// </summary>
        private IEnumerator AnimateStabThing()
        {
            // Stabbing animation
            float elapsedTime = 0f;

            while (elapsedTime < animationDuration)
            {
                elapsedTime += Time.deltaTime;
                // Evaluate the stab curve at the current normalized time
                float curveValue = StabCurve.Evaluate(elapsedTime / animationDuration);
                // From 0.3 to -1
                float stabValue = Mathf.Lerp(0.3f, -1f, curveValue);
                // Apply the curve value to the stabbing scale material property
                urchin[0].material.SetFloat("_StabbingScale", stabValue);
                urchin[1].material.SetFloat("_StabbingScale", stabValue);
                urchin[2].material.SetFloat("_StabbingScale", stabValue);

                yield return null;
            }
            // Ensure the animation ends at the resting position
            urchin[0].material.SetFloat("_StabbingScale", 0.3f);
            urchin[1].material.SetFloat("_StabbingScale", 0.3f);
            urchin[2].material.SetFloat("_StabbingScale", 0.3f);
        }

        //Full Lifetime Ienumerater
        IEnumerator CheckScaleToSpawnBabies()
        {
            // Runs on the host only. Loops once a second while the urchin lives, and splits only
            // while one more urchin still fits under the configured cap.
            while (!isEnemyDead)
            {
                // Update stops growth at MaxGrowthSize, so an urchin held back by the cap waits at
                // full size and splits on the first check after the count drops.
                if (transform.localScale.x >= MaxGrowthSize && currentUrchinCount < Plugin.BoundConfig.MaxUrchinCount.Value)
                {
                    //Reset Scale
                    transform.localScale = initialSpawnScale;

                    //Find A Valid Spot To Spawn The New Urchin
                    RoundManager roundManager = RoundManager.Instance;
                    // Candidate points are drawn in a box of 8 around the urchin, using one
                    // generator for all tries.
                    Vector3 startOfSearch = transform.position;
                    float randomRadius = 8f;
                    System.Random random = new System.Random();
                    Vector3 spawnLocation = roundManager.GetRandomNavMeshPositionInBoxPredictable(startOfSearch, randomRadius, default(NavMeshHit), random);

                    // A spawn point inside the padded ship bounds is sampled again; if the first
                    // three are all inside, the fourth pass spawns there anyway.
                    for (var i = 0; i < 4; i++)
                    {
                        if (!PaddedShipBounds.Contains(spawnLocation) || i == 3)
                        {
                            //Spawn the new one
                            RoundManager.Instance.SpawnEnemyGameObject(spawnLocation, transform.eulerAngles.y, -1, enemyType);

                            //reset my HP
                            ResetEnemyHPServerRpc();

                            SyncTransformScaleClientRpc(transform.localScale);
                            // The split sound plays on the host's own creatureSFX, not through an
                            // RPC.
                            creatureSFX.PlayOneShot(MitosisSoundClip);
                            creatureSFX.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                            break;
                        }
                        spawnLocation = roundManager.GetRandomNavMeshPositionInBoxPredictable(startOfSearch, randomRadius, default(NavMeshHit), random);
                    }
                }

                yield return new WaitForSeconds(1f); // Check every second
            }
        }

        /// <summary>
        /// Server relay for the HP reset; any peer may call it.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        void ResetEnemyHPServerRpc()
        {
            ResetEnemyHPClientRpc();
        }

        [ClientRpc]
        void ResetEnemyHPClientRpc()
        {
            // Every client, host included, sets HP back to 2 after a timed split.
            enemyHP = 2;
        }
        #endregion RPCEs

        /// <summary>
        /// Decrements the static count on every peer that destroys this urchin, which frees a slot
        /// under the split cap.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            currentUrchinCount--;

            LogIfDebugBuild(currentUrchinCount.ToString());
        }

        [ClientRpc]
        void SyncTransformScaleClientRpc(Vector3 scale)
        {
            // Overwrites each client's locally grown scale with the host's value after a split.
            transform.localScale = scale;
        }

        /// <summary>
        /// Scans all EntranceTeleport objects for entranceId 0 and returns the first on the
        /// requested side. With getOutsideEntrance false it returns one whose isEntranceToBuilding
        /// is false; with true, one where it is true. Returns null if none matches.
        /// </summary>
        public EntranceTeleport FindMainEntrance(bool getOutsideEntrance = false)
        {
            EntranceTeleport[] entrances = FindObjectsOfType<EntranceTeleport>();
            for (int i = 0; i < entrances.Length; i++)
            {
                if (entrances[i].entranceId != 0)
                {
                    continue;
                }
                if (!getOutsideEntrance)
                {
                    if (!entrances[i].isEntranceToBuilding)
                    {
                        return entrances[i];
                    }
                }
                else if (entrances[i].isEntranceToBuilding)
                {
                    return entrances[i];
                }
            }
            LogIfDebugBuild("Main entrance position could not be found. Returning origin.");
            return null;
        }
    }
}
