/*
 * Tests the Menstalker plug-in: its config file, its registration into every level and the
 * terminal bestiary, and the enemy's five behaviour states. `Reload` builds a second `Plugin`
 * component while the loader's record briefly points at another location, then restores that
 * record. The AI tests leave one controlled player, spawn the enemy through the round manager,
 * clear its nodes, and step `FrameClock` while reading public fields by reflection through
 * `Field`. Every object made goes into `created`, and `Dispose` destroys it after each test and
 * steps one frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using GameNetcodeStuff;
using LethalLib.Modules;
using Menstalker_rentaTia;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.Menstalker
{
    public class MenstalkerTests : IDisposable
    {
        private const string Guid = "wellaLin.menstalker_galrolin";
        /// <summary>
        /// These values match `currentBehaviourStateIndex`.
        /// </summary>
        private const int IDLE = 0, STALK = 1, PRERUSH = 2, RUSH = 3, ROAM = 4;
        private readonly List<GameObject> created = new List<GameObject>();

        public void Dispose()
        {
            foreach (var go in created) UnityEngine.Object.Destroy(go);
            // Destroy takes effect at the end of a frame, so one step removes the objects before
            // the next test.
            FrameClock.Step();
        }

        /// <summary>Creates a new instance of the plug-in as the loader does (from its file, or from another folder).</summary>
        private static Plugin Reload(string location = null)
        {
            var info = Chainloader.PluginInfos[Guid];
            var (instance, oldLocation) = (info.Instance, info.Location);
            // Two entries are taken out of the netcode RPC table before the new component is
            // added, so the plug-in's startup can add them again.
            NetworkManager.__rpc_func_table.Remove(3719444039u);
            NetworkManager.__rpc_func_table.Remove(121933789u);
            typeof(BepInEx.PluginInfo).GetProperty("Location").SetValue(info, location ?? oldLocation);
            try { return Chainloader.ManagerObject.AddComponent<Plugin>(); }
            finally
            {
                // `Location` and `Instance` are restored even if adding the component throws, so
                // the loader's record again points at the first instance.
                typeof(BepInEx.PluginInfo).GetProperty("Location").SetValue(info, oldLocation);
                typeof(BepInEx.PluginInfo).GetProperty("Instance").SetValue(info, instance);
            }
        }

        [Fact]
        public void SpawnWeightIsWrittenReadAndOrphansCleared()
        {
            GameFixture.Load();
            var path = GameFixture.ConfigPath(Guid);
            // The first load writes the section with its default weight of 20.
            Assert.Contains("[Man stalker]", File.ReadAllText(path));
            Assert.Contains("Spawn weight = 20", File.ReadAllText(path));

            // Sets weight 35 and adds an orphan section. The reload must register exactly one more
            // enemy with rarity 35, keep the 35, and drop the orphan key.
            File.WriteAllText(path, "[Man stalker]\nSpawn weight = 35\n\n[Old section]\nGone = 1\n");
            int before = Enemies.spawnableEnemies.Count;
            var plugin = Reload();
            try
            {
                Assert.Equal(before + 1, Enemies.spawnableEnemies.Count);
                Assert.Equal(35, Enemies.spawnableEnemies.Last().rarity);
                Assert.DoesNotContain("Gone", File.ReadAllText(path));
                Assert.Contains("Spawn weight = 35", File.ReadAllText(path));
            }
            finally
            {
                // Removes what the reload added, so later counts start from the same list.
                Enemies.spawnableEnemies.RemoveRange(before, Enemies.spawnableEnemies.Count - before);
                UnityEngine.Object.Destroy(plugin);
            }
        }

        [Fact]
        public void EnemyIsOnEveryLevelAndInTheBestiary()
        {
            // Getting `Round` loads the plug-ins and starts the game as host.
            var round = GameFixture.Round;
            Assert.True(GameFixture.Log.Has("Plugin menstalker_galrolin is loaded!"));
            foreach (var level in round.Ship.levels)
                Assert.Equal(20, Assert.Single(level.Enemies, e => e.enemyType.enemyName == "Men stalker").rarity);
            var node = Assert.Single(round.Terminal.enemyFiles, n => n.creatureName == "Dusk stalker");
            // The bestiary entry's file ID must equal its index in the terminal's list.
            Assert.Equal(round.Terminal.enemyFiles.IndexOf(node), node.creatureFileID);
            Assert.Contains(round.Terminal.terminalNodes.allKeywords, k => k.word == "stalker");
        }

        [Fact]
        public void WithoutTheBundleNothingIsRegistered()
        {
            GameFixture.Load();
            int before = Enemies.spawnableEnemies.Count;
            // No bundle exists at this path, so loading must log a failure and register nothing.
            var plugin = Reload(Path.Combine(Path.GetTempPath(), "no-bundle-here", "menstalker_galrolin.dll"));
            UnityEngine.Object.Destroy(plugin);
            Assert.True(GameFixture.Log.Has("Failed to load custom assets."));
            Assert.Equal(before, Enemies.spawnableEnemies.Count);
        }

        private PlayerControllerB Player(Vector3 at, bool sprinting = false, bool crouching = false)
        {
            var round = GameFixture.Round;
            // Only player 0 stays controlled, so the enemy can notice no one else.
            foreach (var p in round.Players.Skip(1)) p.isPlayerControlled = false;
            var player = round.Players[0];
            player.transform.position = at;
            (player.health, player.isPlayerDead, player.isPlayerControlled, player.isSprinting, player.isCrouching) = (100, false, true, sprinting, crouching);
            return player;
        }

        private EnemyAI Spawn(Vector3 at)
        {
            var round = GameFixture.Round;
            var type = round.Ship.levels[0].Enemies.First(e => e.enemyType.enemyName == "Men stalker").enemyType;
            // The spawned object is fetched through `TryGet`, and its result is not checked.
            round.Rounds.SpawnEnemyGameObject(at, 0f, -1, type).TryGet(out var netObject);
            created.Add(netObject.gameObject);
            FrameClock.Step();
            var ai = netObject.GetComponent<EnemyAI>();
            // The test places its own nodes: the round's nodes, taken on the first frame, are forgotten.
            ai.allAINodes = new GameObject[0];
            ai.currentSearch?.unsearchedNodes.Clear();
            return ai;
        }

        private GameObject Make(string name, Vector3 at)
        {
            // The tag equals the name, so `Make("AINode", ...)` gives an object the game can find
            // as a node.
            var go = new GameObject(name) { tag = name };
            go.transform.position = at;
            created.Add(go);
            return go;
        }

        /// <summary>A wall that hides what is behind it.</summary>
        private void Wall(Vector3 at, float width = 60f)
        {
            var wall = new GameObject("Wall");
            wall.transform.position = at;
            // The wall is 20 high and 1 deep. Centred between player and enemy, it blocks sight
            // across its width.
            wall.AddComponent<BoxCollider>().size = new Vector3(width, 20f, 1f);
            created.Add(wall);
        }

        private static T Field<T>(EnemyAI ai, string name) => (T)ai.GetType().GetField(name).GetValue(ai);

        /// <summary>
        /// Each row gives distance, gait and whether a wall hides the player, then the expected
        /// state and value. A seen player at 10 or 25 units starts stalking with a cooldown of 60
        /// or 40. Hidden at 25, a sprinting player is noticed but a walking one is not (idle, speed
        /// 2). Hidden sprinting at 40 is not noticed. At 80 the enemy idles at speed 1.5.
        /// </summary>
        [Theory]
        [InlineData(10f, false, false, false, STALK, 60f)]
        [InlineData(10f, false, true, true, STALK, 60f)]
        [InlineData(25f, true, false, true, STALK, 40f)]
        [InlineData(25f, false, false, false, STALK, 40f)]
        [InlineData(25f, false, false, true, IDLE, 2f)]
        [InlineData(40f, true, false, true, IDLE, 2f)]
        [InlineData(80f, false, false, true, IDLE, 1.5f)]
        public void IdleNoticesPlayersByDistanceGaitAndSight(float distance, bool sprinting, bool crouching, bool hidden, int state, float cooldownOrSpeed)
        {
            var o = new Vector3(500f, 0f, 500f);
            Player(o, sprinting, crouching);
            // The wall sits halfway, at `distance / 2`.
            if (hidden) Wall(o + new Vector3(0f, 0f, distance / 2));
            var ai = Spawn(o + new Vector3(0f, 0f, distance));
            FrameClock.Run(0.1f);

            Assert.Equal(state, ai.currentBehaviourStateIndex);
            if (state == STALK) Assert.Equal(cooldownOrSpeed, Field<float>(ai, "stalkingCooldown"), 0.5f);
            else Assert.Equal(cooldownOrSpeed, ai.agent.speed);
            // The roam search runs exactly when distance is over 56, which of these rows is only
            // 80.
            Assert.Equal(distance > 56f, Field<AISearchRoutine>(ai, "roamMap").inProgress);
        }

        [Fact]
        public void StateMachineRunsFromIdleThroughTheRushToRoamAndBack()
        {
            var o = new Vector3(-500f, 0f, 500f);
            var player = Player(o);
            Wall(o + new Vector3(0f, 0f, 40f));
            var ai = Spawn(o + new Vector3(0f, 0f, 80f));
            // An enemy 80 units away behind the wall starts its roam search within a second.
            Assert.True(FrameClock.RunUntil(() => Field<AISearchRoutine>(ai, "roamMap").inProgress, 1f));

            player.transform.position = ai.transform.position - new Vector3(0f, 0f, 10f);
            Assert.True(FrameClock.RunUntil(() => ai.currentBehaviourStateIndex == STALK, 1f));
            FrameClock.Run(0.5f);
            // Each state sets its own speed: stalk 12, pre-rush 8, rush 9.5, roam 10. Each is
            // checked half a second after the change, and the waits allow up to 61, 16, 31 and 11
            // seconds.
            Assert.Equal(12f, ai.agent.speed);
            Assert.True(FrameClock.RunUntil(() => ai.currentBehaviourStateIndex == PRERUSH, 61f, 0.05f));
            FrameClock.Run(0.5f);
            Assert.Equal(8f, ai.agent.speed);
            Assert.True(FrameClock.RunUntil(() => ai.currentBehaviourStateIndex == RUSH, 16f, 0.05f));
            FrameClock.Run(0.5f);
            Assert.Equal(9.5f, ai.agent.speed);

            // The player is moved 400 units away behind a 200-wide wall and is lost. The enemy
            // must roam, then idle, without harming the player.
            player.transform.position = o - new Vector3(0f, 0f, 400f);
            Wall(o - new Vector3(0f, 0f, 390f), 200f);
            Assert.True(FrameClock.RunUntil(() => ai.currentBehaviourStateIndex == ROAM, 31f, 0.05f));
            FrameClock.Run(0.5f);
            Assert.Equal(10f, ai.agent.speed);
            Assert.True(FrameClock.RunUntil(() => ai.currentBehaviourStateIndex == IDLE, 11f, 0.05f));
            Assert.Equal(100, player.health);

            // The roam's time does not carry over: a second roam lasts its ten seconds again.
            player.transform.position = ai.transform.position - new Vector3(0f, 0f, 10f);
            Assert.True(FrameClock.RunUntil(() => ai.currentBehaviourStateIndex == RUSH, 5f, 0.05f));
            FrameClock.Run(1f);
            player.transform.position = o - new Vector3(0f, 0f, 800f);
            Wall(o - new Vector3(0f, 0f, 790f), 200f);
            Assert.True(FrameClock.RunUntil(() => ai.currentBehaviourStateIndex == ROAM, 31f, 0.05f));
            // The second roam must not reach idle within 9 seconds.
            Assert.False(FrameClock.RunUntil(() => ai.currentBehaviourStateIndex == IDLE, 9f, 0.05f));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WithNoPlayerLeftItGivesUpTheRushAndStopsFarFromTheEntrance(bool nearEntrance)
        {
            var round = GameFixture.Round;
            // Landing on level 1 gives a main entrance to place the player next to.
            round.Land(round.Ship.levels[1]);
            var o = nearEntrance ? RoundManager.FindMainEntranceScript().transform.position + new Vector3(0f, 0f, 10f) : new Vector3(-500f, 0f, -500f);
            var player = Player(o);
            var ai = Spawn(o + new Vector3(0f, 0f, 5f));
            var near = Make("AINode", o + new Vector3(0f, 0f, 20f));
            var far = Make("AINode", o - new Vector3(0f, 0f, 600f));
            // Two nodes, 20 and 600 units away. The enemy must head for the far one.
            ai.allAINodes = new[] { near, far };
            // The hit starts the rush, and the kill leaves it no target. It must return to idle,
            // moving at 10 near the entrance and standing still (0) elsewhere.
            ai.HitEnemy(1, player);
            player.KillPlayer(Vector3.zero);
            FrameClock.Run(0.3f);

            Assert.Equal(IDLE, ai.currentBehaviourStateIndex);
            Assert.Equal(nearEntrance ? 10f : 0f, ai.agent.speed);
            Assert.Equal(far.transform.position, ai.destination);
        }

        [Fact]
        public void HitStunsThenTheRushingTouchSlashesUntilItDies()
        {
            var o = new Vector3(500f, 0f, -500f);
            var player = Player(o);
            var ai = Spawn(o + new Vector3(0f, 0f, 5f));
            var animator = ai.creatureAnimator;

            ai.HitEnemy(1, player);
            // After two hits of 1 the enemy is rushing with 4 HP and the stun trigger set. Within
            // 0.9 seconds it reaches the player without damage.
            ai.HitEnemy(1, player);
            Assert.Equal(RUSH, ai.currentBehaviourStateIndex);
            Assert.Equal(4, ai.enemyHP);
            Assert.Contains("stunned", animator.triggers);
            FrameClock.Run(0.9f);
            Assert.True(Vector3.Distance(ai.transform.position, player.transform.position) < 1f);
            Assert.Equal(100, player.health);

            // The first slash takes 20 health, 100 to 80, and 0.8 seconds later another brings it
            // to 60.
            Assert.True(FrameClock.RunUntil(() => player.health < 100, 0.5f));
            Assert.Equal(80, player.health);
            Assert.Contains("slash", animator.triggers);
            Assert.Contains(ai.creatureSFX.played, c => c.name == "stalkerSlash");
            FrameClock.Run(0.8f);
            Assert.Equal(60, player.health);

            // A 4-damage hit kills it. After a further second the player still has 60 health and
            // the enemy is no longer angry.
            ai.HitEnemy(4, player);
            Assert.True(ai.isEnemyDead);
            FrameClock.Run(1f);
            Assert.Equal(60, player.health);
            Assert.False(animator.GetBool("isAngry"));
        }
    }
}
