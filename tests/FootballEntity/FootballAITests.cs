/*
 * Tests the football entity's AI with a Haunt fixture that puts one entity on player 0 at a far
 * point. Haunt resets the player, deactivates other enemies and existing outside nodes, places
 * eight outside AI nodes on a ring, spawns the entity 30 m away and steps one frame. It gives
 * reflection access to the AI's private fields and methods. Dispose removes the entity and the
 * ring, reactivates what it set aside, and puts the players and ship flags back. The tests cover
 * target choice and ownership, weighted draws, stalking until seen, chasing and giving up, and the
 * mouth material following the voice level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alnolin.FootballEntity;
using Alnolin.FootballEntity.Language;
using Alnolin.FootballEntity.SimonSays;
using BepInEx.Configuration;
using GameNetcodeStuff;
using Host;
using UnityEngine;
using Xunit;

namespace Tests.FootballEntityPart
{
    /// <summary>One football entity haunting the local player far from the rest of the world, on a ring of outside AI nodes.</summary>
    internal sealed class Haunt : IDisposable
    {
        /// <summary>
        /// The shared round. Every haunt uses the same players, ship and spawning.
        /// </summary>
        public readonly Round Round = GameFixture.Round;
        public readonly PlayerControllerB Player;
        public readonly FootballAI AI;
        /// <summary>
        /// Far from the origin, where Dispose lines the players up at clientId × 2 along x.
        /// </summary>
        public readonly Vector3 Center = new Vector3(600f, 0f, 600f);
        private readonly List<GameObject> nodes = new List<GameObject>();
        /// <summary>
        /// Objects deactivated for the haunt. Dispose reactivates the ones that still exist.
        /// </summary>
        private readonly List<GameObject> setAside = new List<GameObject>();
        /// <summary>
        /// The ship's phase and landed flags as they were before, written back in Dispose.
        /// </summary>
        private readonly bool inShipPhase, landed;

        /// <summary>
        /// spawnedBy defaults to player 0. Each index in alsoControlled is marked controlled and
        /// placed 2 m per index along x from the centre, so index 2 stands at Center + (4, 0, 0).
        /// </summary>
        public Haunt(PlayerControllerB spawnedBy = null, params int[] alsoControlled)
        {
            // Clears earlier entities first, so the one spawned below is the only one.
            Football.Clear();
            Player = Round.Players[0];
            // The haunted player must be a living, controlled target when the entity picks one, whatever an earlier test left.
            Player.isPlayerDead = false;
            Player.inAnimationWithEnemy = null;
            Player.isPlayerControlled = true;
            Player.health = 100;
            Player.isInsideFactory = false;
            Round.Ship.allPlayersDead = false;
            // Other parts' enemies (which follow, touch or grab the player) and AI nodes left in the scene are set aside while the entity haunts.
            foreach (var e in UnityEngine.Object.FindObjectsOfType<EnemyAI>()) setAside.Add(e.gameObject);
            // Existing outside nodes are set aside, so the entity can use only the ring built
            // below.
            setAside.AddRange(GameObject.FindGameObjectsWithTag("OutsideAINode"));
            foreach (var g in setAside) g.SetActive(false);
            foreach (var i in alsoControlled) { Round.Players[i].isPlayerControlled = true; Round.Players[i].transform.position = Center + new Vector3(i * 2f, 0f, 0f); }
            Player.transform.position = Center;
            Player.transform.rotation = Quaternion.identity;
            Player.gameplayCamera.localRotation = Quaternion.identity;
            // Eight nodes 45° apart at 25 m from the centre. For i = 2 the rotation is 90°, which
            // turns (0,0,25) into (25,0,0).
            for (int i = 0; i < 8; i++)
            {
                var node = new GameObject("OutsideAINode") { tag = "OutsideAINode" };
                node.transform.position = Center + Quaternion.Euler(0f, i * 45f, 0f) * new Vector3(0f, 0f, 25f);
                nodes.Add(node);
            }
            (inShipPhase, landed) = (Round.Ship.inShipPhase, Round.Ship.shipHasLanded);
            // Ship phase is switched off for the haunt and restored from the saved value in
            // Dispose.
            Round.Ship.inShipPhase = false;
            // Spawned 30 m along −z from the centre, which is 30 m from the player.
            var reference = Round.Rounds.SpawnEnemyGameObject(Center + new Vector3(0f, 0f, -30f), 0f, -1, Plugin.EnemyDef);
            reference.TryGet(out var spawned);
            AI = spawned.GetComponent<FootballAI>();
            // Set after the spawn and before the first frame. The targeting test asserts it is
            // cleared once the entity has chosen.
            AI.PlayerSpawnedBy = spawnedBy ?? Player;
            // One frame lets the entity choose its target and take ownership before any test
            // looks.
            FrameClock.Step();
        }

        /// <summary>
        /// Get searches public and non-public fields. Set and Call search only non-public members,
        /// so naming a public one there makes GetField or GetMethod return null and the call
        /// throws.
        /// </summary>
        public T Get<T>(string field) => (T)typeof(FootballAI).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(AI);
        public void Set(string field, object value) => typeof(FootballAI).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AI, value);
        public object Call(string method, params object[] args) => typeof(FootballAI).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(AI, args);
        /// <summary>
        /// The AI's behaviour index. The tests use 0 before it is seen, 1 after it gives up, 2
        /// while it chases and 3 once the game starts.
        /// </summary>
        public int State => AI.currentBehaviourStateIndex;
        public float Distance => Vector3.Distance(AI.transform.position, Player.transform.position);
        /// <summary>
        /// LookRotation turns the whole player body toward the point, pitch included, not just the
        /// camera.
        /// </summary>
        public void Look(Vector3 at) => Player.transform.rotation = Quaternion.LookRotation(at - Player.transform.position);

        /// <summary>
        /// Runs in using blocks, so state is put back even when an assertion fails.
        /// </summary>
        public void Dispose()
        {
            Football.Clear();
            foreach (var n in nodes) UnityEngine.Object.Destroy(n);
            foreach (var g in setAside) if (g) g.SetActive(true);
            (Round.Ship.inShipPhase, Round.Ship.shipHasLanded) = (inShipPhase, landed);
            foreach (var p in Round.Players)
            {
                p.isPlayerDead = p.isCrouching = false;
                // Afterwards only player 0 stays controlled, whatever alsoControlled set.
                p.isPlayerControlled = p == Player;
                p.health = 100;
                p.transform.position = new Vector3(p.playerClientId * 2f, 0f, 0f);
                p.transform.rotation = Quaternion.identity;
            }
            // One frame lets the reset take effect before the next test.
            FrameClock.Step();
        }
    }

    public class FootballAITests
    {
        [Fact]
        public void TargetsTheSummonerAndRetargetsWhenItDies()
        {
            // Summoned by player 1 with players 1 and 2 controlled. The entity targets the
            // summoner, hands ownership to client 1 and clears PlayerSpawnedBy.
            using var h = new Haunt(GameFixture.Round.Players[1], 1, 2);
            Assert.Same(h.Round.Players[1], h.AI.hauntingPlayer);
            Assert.Equal(1UL, h.AI.OwnerClientId);
            Assert.Null(h.AI.PlayerSpawnedBy);

            // After the target dies, 10.5 s is allowed for retargeting. The new target must be
            // alive and controlled, and ownership follows it.
            h.Round.Players[1].KillPlayer(Vector3.zero);
            FrameClock.Run(10.5f);
            Assert.True(h.AI.hauntingPlayer.isPlayerControlled && !h.AI.hauntingPlayer.isPlayerDead);
            Assert.NotSame(h.Round.Players[1], h.AI.hauntingPlayer);
            Assert.Equal(h.AI.hauntingPlayer.actualClientId, h.AI.OwnerClientId);
        }

        /// <summary>
        /// Each row has exactly one non-zero weight, so every draw must return that index. For
        /// example, {0,0,4,0} always gives 2.
        /// </summary>
        [Theory]
        [InlineData(new[] { 0, 5 }, 1)]
        [InlineData(new[] { 3, 0, 0 }, 0)]
        [InlineData(new[] { 0, 0, 4, 0 }, 2)]
        public void WeightedPicksNeverDrawAZeroWeight(int[] weights, int only)
        {
            using var h = new Haunt();
            var list = weights.Select((w, i) => new FootballAI.WeightedInfo { weight = w, index = i }).ToList();
            // The static array overload is reached by reflection and checked with the same weights
            // as the list overload.
            var array = typeof(FootballAI).GetMethod("GetRandomIndexFromWeights", BindingFlags.Static | BindingFlags.NonPublic);
            // 200 draws per row, each on both overloads.
            for (int i = 0; i < 200; i++)
            {
                Assert.Equal(only, h.AI.GetWeightIndex(list));
                Assert.Equal(only, (int)array.Invoke(null, new object[] { weights }));
            }
            // A list that holds only a zero weight returns -1.
            Assert.Equal(-1, h.AI.GetWeightIndex(new List<FootballAI.WeightedInfo> { new FootballAI.WeightedInfo() }));
        }

        [Fact]
        public void StalksUnseenReactsWhenSeenAndMovesOn()
        {
            // The lights flicker on a roll: the test rolls from its own seed, whatever ran before it.
            UnityEngine.Random.InitState(2);
            using var h = new Haunt();
            Assert.Same(h.Player, h.AI.hauntingPlayer);
            Assert.True(h.AI.IsOwner);
            Assert.Equal(0, h.State);
            // An extra light animator is registered so a flicker trigger can be observed. It is
            // removed in the finally block.
            var light = new GameObject("Light").AddComponent<Animator>();
            h.Round.Rounds.allPoweredLightsAnimators.Add(light);
            // Fear starts at 0, so the rises checked below come from the sightings.
            h.Round.Ship.fearLevel = 0f;
            try
            {
                int sightings = 0;
                // Each pass waits up to 30 s for the entity to appear, which is when stateBusy is
                // set. It checks the entity is visible but outside the player's sight, then makes
                // the player look at it. At most 12 passes are made, so a chase that never starts
                // fails instead of looping.
                while (h.State < 2 && sightings < 12)
                {
                    Assert.True(FrameClock.RunUntil(() => h.Get<bool>("stateBusy") || h.State >= 2, 30f));
                    if (h.State >= 2) break;
                    Assert.True(h.AI.MainRenderer.enabled);
                    Assert.False(h.Player.HasLineOfSightToPosition(h.AI.eye.position, 60f, 100, 1f));
                    h.Look(h.AI.eye.position);
                    FrameClock.Step();
                    Assert.True(h.Get<bool>("seenByPlayer"));
                    Assert.True(h.Round.Ship.fearLevel >= 0.3f);
                    sightings++;
                    // Moves the player 3 m from the entity, on the side toward the centre, then
                    // puts them back once the appearance ends.
                    h.Player.transform.position = h.AI.transform.position + (h.Center - h.AI.transform.position).normalized * 3f;
                    FrameClock.RunUntil(() => !h.Get<bool>("stateBusy"), 2f);
                    h.Player.transform.position = h.Center;
                    h.Player.transform.rotation = Quaternion.identity;
                }
                Assert.Equal(2, h.State);
                // The chase state is reached after 3 to 7 sightings, with fear at its maximum, a
                // vanish sound played and the lights flickered.
                Assert.InRange(sightings, 3, 7);
                Assert.Equal(1f, h.Round.Ship.fearLevel);
                Assert.Contains(h.AI.AudioSFX.played, c => c.name.StartsWith("Vanish"));
                Assert.Contains("Flicker", light.triggers);
            }
            finally { h.Round.Rounds.allPoweredLightsAnimators.Remove(light); UnityEngine.Object.Destroy(light.gameObject); }
        }

        [Fact]
        public void ChasesWarpsGivesUpAndStartsTheGameOnTouch()
        {
            using var h = new Haunt();
            // Forces the chase with a 0 delay. The entity must be shown and scannable, and in one
            // second it must close 4 to 7 m of the distance.
            h.Call("SwitchState", 2, 0f);
            Assert.True(h.AI.MainRenderer.enabled);
            Assert.True(h.AI.ScanNodeHitbox.enabled);
            float before = h.Distance;
            FrameClock.Run(1f);
            Assert.InRange(h.Distance, before - 7f, before - 4f);

            h.Call("SwitchState", 2, 0f);
            // Warped 80 m away along −z. Within 6.5 s it must be under 30 m away, walking and
            // still chasing.
            h.AI.agent.Warp(h.Center + new Vector3(0f, 0f, -80f));
            Assert.True(FrameClock.RunUntil(() => h.Distance < 30f, 6.5f));
            Assert.True(h.AI.creatureAnimator.GetBool("Walk"));
            Assert.Equal(2, h.State);

            // With the player 150 m away, the entity gives up to state 1 within one frame.
            h.Player.transform.position = h.AI.transform.position + new Vector3(0f, 0f, 150f);
            FrameClock.Step();
            Assert.Equal(1, h.State);

            h.Player.transform.position = h.Center;
            h.Call("SwitchState", 2, 0f);
            // A zeroed action timer also makes it give up on the next frame.
            h.Set("stateActionTimer", 0f);
            FrameClock.Step();
            Assert.Equal(1, h.State);

            h.Call("SwitchState", 2, 0f);
            // Left to chase, it must reach the player, come within 1.5 m and enter state 3 within
            // 15 s, and the Simon Says coroutine must be running.
            Assert.True(FrameClock.RunUntil(() => h.State == 3, 15f));
            Assert.True(h.Distance < 1.5f);
            Assert.NotNull(typeof(FootballAI).GetField("SimonSaysCoroutine", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(h.AI));
        }

        [Fact]
        public void MouthTalksWhileTheVoiceClipIsLoud()
        {
            using var h = new Haunt();
            // A one-second mono clip at 44100 Hz. The first 22050 samples, half a second, are set
            // to 0.5, and the rest are left as created.
            var voice = AudioClip.Create("Voice", 44100, 1, 44100, false);
            voice.SetData(Enumerable.Repeat(0.5f, 22050).ToArray(), 0);
            h.Call("SwitchState", 3, 0f);
            h.Call("PlayAudioAndWait", voice, 0f, null);
            // At 0.2 s the clip is in its loud half, so the talk material shows. At 0.7 s it is in
            // the quiet half, so the idle material shows while the voice still plays.
            FrameClock.Run(0.2f);
            Assert.Same(h.AI.TalkMaterial, h.AI.MainRenderer.sharedMaterial);
            FrameClock.Run(0.5f);
            Assert.True(h.AI.creatureVoice.isPlaying);
            Assert.Same(h.AI.IdleMaterial, h.AI.MainRenderer.sharedMaterial);
        }
    }
}
