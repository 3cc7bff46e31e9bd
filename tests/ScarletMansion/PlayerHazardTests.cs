/*
 * Tests mansion hazards that act on players. The pit trigger ScarletYukariTrigger slows and sinks
 * a player. A first full sinking teleports and injures them, and a later one kills them. A
 * ScarletKnife hit damages enemies, and stabbing its own holder buffs the next hit. Player returns
 * a fixture player to full health with no sinking or slowdown, before and after each test, so
 * tests can share players. The static constructor records every coroner death cause into deaths.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameNetcodeStuff;
using ScarletMansion.GamePatch.Components;
using ScarletMansion.GamePatch.Enemies;
using ScarletMansion.GamePatch.Items;
using ScarletMansion.ModPatch.Patches;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.ScarletMansionPart
{
    public class PlayerHazardTests
    {
        private static readonly List<CoronerDeathEnum> deaths = new List<CoronerDeathEnum>();
        /// <summary>
        /// The listener is registered once for the class, and deaths grows across tests, so each
        /// check reads only the last entry.
        /// </summary>
        static PlayerHazardTests() => Assets.onPlayerDeath.AddEvent("tests", c => deaths.Add(c.death));

        /// <summary>The local player, whole again and standing at the given spot.</summary>
        private static PlayerControllerB Player(int index, Vector3 at)
        {
            var p = GameFixture.Round.Players[index];
            (p.health, p.isPlayerDead, p.criticallyInjured, p.activatingItem, p.isSinking, p.sinkingValue) = (100, false, false, false, false, 0f);
            (p.sourcesCausingSinking, p.isMovementHindered, p.hinderedMultiplier) = (0, 0, 1f);
            // Besides the game's player fields, the mod's own per-player pit and self-stab flags
            // are cleared.
            var s = ScarletPlayerControllerB.GetScarletPlayerScript(p);
            s.fellInPit = s.stabbedSelf = false;
            p.tag = "Player";
            p.transform.position = at;
            return p;
        }

        /// <summary>
        /// OnTriggerStay is non-public, so the tests call it through reflection; if the lookup
        /// finds nothing, stay is null and Invoke throws.
        /// </summary>
        private static readonly MethodInfo stay = typeof(ScarletYukariTrigger).GetMethod("OnTriggerStay", BindingFlags.NonPublic | BindingFlags.Instance);

        [Fact]
        public void PitTeleportsAndInjuresFirstThenSuffocates()
        {
            var rounds = GameFixture.Round.Rounds;
            var player = Player(0, new Vector3(2000, 0, 0));
            var collider = player.GetComponent<Collider>() ?? player.gameObject.AddComponent<CapsuleCollider>();
            var nodes = rounds.insideAINodes;
            // The player stands at z 0 and the nodes at z 5, 90 and 30. The test expects a
            // teleport to the node at 90, which is neither the first node nor the nearest.
            rounds.insideAINodes = new[] { 5f, 90f, 30f }.Select(z => new GameObject("AINode") { transform = { position = new Vector3(2000, 0, z) } }).ToArray();
            var pit = new GameObject("Pit").AddComponent<ScarletYukariTrigger>();
            void Sink()
            {
                // The first call starts the sinking. The clock then runs until sinkingValue
                // reaches 0.9, waiting 10 s at most. The second call lets the trigger act on the
                // sunk player.
                stay.Invoke(pit, new object[] { collider });
                FrameClock.RunUntil(() => player.sinkingValue >= 0.9f, 10f);
                stay.Invoke(pit, new object[] { collider });
            }
            try
            {
                Sink();
                Assert.Equal(new Vector3(2000, 0, 90), player.transform.position);
                // The first full sinking leaves the player alive at 5 health and critically
                // injured, with the sinking and slowdown cleared.
                Assert.Equal((5, true, false), (player.health, player.criticallyInjured, player.isPlayerDead));
                Assert.Equal((0, 0, 1f), (player.sourcesCausingSinking, player.isMovementHindered, player.hinderedMultiplier));
                Assert.Equal(0, player.statusEffectAudioIndex);
                // The spawned audio object is found by a name that includes the player's client
                // id.
                Assert.NotNull(GameObject.Find($"SpawnAudio ({player.actualClientId})"));

                // After one second, a second full sinking kills the player by suffocation,
                // recorded with coroner cause Void.
                FrameClock.Run(1f);
                Sink();
                Assert.True(player.isPlayerDead);
                Assert.Equal(CauseOfDeath.Suffocation, player.causeOfDeath);
                Assert.Equal(CoronerDeathEnum.Void, deaths.Last());
            }
            finally
            {
                // The finally block restores the original node array and removes the test nodes
                // and the pit, even when an assertion fails.
                foreach (var node in rounds.insideAINodes) Object.Destroy(node);
                rounds.insideAINodes = nodes;
                Object.Destroy(pit.gameObject);
                Player(0, Vector3.zero);
            }
        }

        [Fact]
        public void LeavingThePitUndoesOnlyItsSlowdown()
        {
            var player = Player(0, Vector3.zero);
            // Starting from a slowdown of 2 set by something else, the pit raises the multiplier
            // to 3.2. Leaving must return it to exactly 2.
            player.hinderedMultiplier = 2f;
            var collider = player.GetComponent<Collider>() ?? player.gameObject.AddComponent<CapsuleCollider>();
            var pit = new GameObject("Pit").AddComponent<ScarletYukariTrigger>();
            stay.Invoke(pit, new object[] { collider });
            Assert.Equal((1, 1, 3.2f), (player.sourcesCausingSinking, player.isMovementHindered, player.hinderedMultiplier));
            // Exiting with a collider that is not the player's leaves the sinking count at 1.
            pit.OnExit(pit.gameObject.AddComponent<BoxCollider>());
            Assert.Equal(1, player.sourcesCausingSinking);
            pit.OnExit(collider);
            Assert.Equal((0, 0, 2f), (player.sourcesCausingSinking, player.isMovementHindered, player.hinderedMultiplier));
            Object.Destroy(pit.gameObject);
            Player(0, Vector3.zero);
        }

        /// <summary>
        /// Puts the camera one unit above the player with no rotation, so forward is +z. It then
        /// builds, spawns, hands over and equips a knife, leaves the ship phase, and runs 0.5 s
        /// before returning.
        /// </summary>
        private static ScarletKnife HeldKnife(PlayerControllerB player)
        {
            if (player.gameplayCamera == null) player.gameplayCamera = new GameObject("Camera").transform;
            player.gameplayCamera.SetPositionAndRotation(player.transform.position + Vector3.up, Quaternion.identity);
            var go = new GameObject("ScarletKnife", typeof(NetworkObject));
            var knife = go.AddComponent<ScarletKnife>();
            knife.knifeAudio = go.AddComponent<AudioSource>();
            knife.hitSFX = knife.swingSFX = new[] { AudioClip.Create("Knife", 4410, 1, 44100, false) };
            knife.bloodParticle = go.AddComponent<ParticleSystem>();
            knife.buffedParticleSystem = go.AddComponent<ParticleSystem>();
            knife.knifeRenderer = go.AddComponent<MeshRenderer>();
            knife.knifeRenderer.sharedMaterial = new Material((Shader)null);
            knife.knifeHitForce = 1;
            go.GetComponent<NetworkObject>().Spawn();
            knife.playerHeldBy = player;
            knife.EquipItem();
            GameFixture.Round.Ship.inShipPhase = false;
            FrameClock.Run(0.5f);
            return knife;
        }

        /// <summary>
        /// Moves the object onto the given layer, 0.5 units ahead of the camera, inside a 0.4-unit
        /// box, so it lies in the knife's reach.
        /// </summary>
        private static GameObject InFront(PlayerControllerB player, GameObject go, int layer)
        {
            go.layer = layer;
            go.transform.position = player.gameplayCamera.position + Vector3.forward * 0.5f;
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
            return go;
        }

        /// <summary>A stalker of the round's lists, spawned with its hit box right in front of the player.</summary>
        private static EnemyAI EnemyInFront(PlayerControllerB player)
        {
            // First throws if the first level lists no enemy named "Men stalker".
            var type = GameFixture.Round.Ship.levels[0].Enemies.First(e => e.enemyType.enemyName == "Men stalker").enemyType;
            // TryGet fills spawned from the returned network reference, and the single Step lets
            // the enemy initialise.
            GameFixture.Round.Rounds.SpawnEnemyGameObject(player.transform.position + Vector3.forward * 0.5f, 0f, -1, type).TryGet(out var spawned);
            FrameClock.Step();
            return spawned.GetComponent<EnemyAI>();
        }

        [Fact]
        public void KnifeHitsStabsItsHolderBuffsAndFollowsTheMaid()
        {
            var player = Player(0, new Vector3(3000, 0, 0));
            var knife = HeldKnife(player);
            var enemy = EnemyInFront(player);
            EnemyAI buffedTarget = null;
            try
            {
                Assert.True(player.equippedUsableItemQE);
                knife.ItemActivate(true);
                // The stalker starts at 5 HP, and knifeHitForce 1 takes off one.
                Assert.Equal(5 - 1, enemy.enemyHP);
                Object.Destroy(enemy.gameObject);

                // The self-stab drops the holder from 100 to 5 health and buffs the knife, which
                // turns red.
                knife.ItemInteractLeftRight(false);
                FrameClock.Run(0.5f);
                Assert.Equal((5, true, true), (player.health, player.criticallyInjured, knife.buffed));
                Assert.Equal(Color.red, knife.knifeRenderer.material.color);
                buffedTarget = EnemyInFront(player);
                knife.ItemActivate(true);
                // A buffed hit takes 40 HP, from 5 down to -35, and kills the enemy. It also uses
                // up the buff, so the colour returns to white.
                Assert.Equal((5 - 40, true, false), (buffedTarget.enemyHP, buffedTarget.isEnemyDead, knife.buffed));
                Assert.Equal(Color.white, knife.knifeRenderer.material.color);

                var maid = new GameObject("Maid", typeof(NetworkObject)).AddComponent<MaidVariant>();
                maid.knifeRenderTransform = new GameObject("Hand") { transform = { position = new Vector3(3010, 1, 0) } }.transform;
                maid.GetComponent<NetworkObject>().Spawn();
                // Once linked, the knife follows the maid's hand transform; equipping it again
                // must clear parentMaid.
                knife.LinkKnifeToMaidServerRpc(maid);
                FrameClock.Run(0.1f);
                Assert.Equal(maid.knifeRenderTransform.position, knife.transform.position);
                knife.EquipItem();
                Assert.True(knife.parentMaid == null);
            }
            finally
            {
                Object.Destroy(enemy.gameObject);
                if (buffedTarget != null) Object.Destroy(buffedTarget.gameObject);
                Object.Destroy(knife.gameObject);
                Player(0, Vector3.zero);
            }
        }

        [Fact]
        public void BuffedKnifeOnAPlayerHurtsItsWielderInstead()
        {
            var player = Player(0, new Vector3(3100, 0, 0));
            var knife = HeldKnife(player);
            var other = Player(1, Vector3.zero);
            int layer = other.gameObject.layer;
            // The other player is moved onto layer 3 in front of the camera, and the old layer is
            // kept for the finally block.
            var box = InFront(player, other.gameObject, 3).GetComponent<BoxCollider>();
            try
            {
                knife.ItemInteractLeftRight(false);
                FrameClock.Run(0.5f);
                // A buffed hit aimed at another player kills the wielder instead, with cause
                // KnifeFriendlyFire; the target stays at 100 and the buff is used up.
                knife.ItemActivate(true);
                Assert.True(player.isPlayerDead);
                Assert.Equal(CoronerDeathEnum.KnifeFriendlyFire, deaths.Last());
                Assert.Equal((100, false), (other.health, knife.buffed));
            }
            finally
            {
                Object.DestroyImmediate(box);
                other.gameObject.layer = layer;
                Object.Destroy(knife.gameObject);
                // Both players are reset, and the other player is put back at (2,0,0).
                Player(1, new Vector3(2, 0, 0));
                Player(0, Vector3.zero);
            }
        }
    }
}
