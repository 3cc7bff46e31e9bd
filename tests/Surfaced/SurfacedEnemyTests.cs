/*
 * Tests the shark, mantis, urchin, scary and horse enemies in a simulated round. Each test uses
 * the SurfacedScene helpers to place a ready player at its own x coordinate, far from every other
 * test's spot, and to spawn the enemy a set distance along z. FrameClock then advances time, and
 * the test checks behaviour state indices, destinations, sounds played, player health, death cause
 * and forces. State 0 is the roaming state that every roaming assertion expects, while other
 * indices are read per enemy. Mantis prepares a warning mantis facing a player at close range, and
 * UrchinCount reads the urchin count that spawns and destroyed urchins change.
 */
using System.Linq;
using Scary;
using Surfaced;
using UnityEngine;
using Xunit;
using static Tests.SurfacedPart.SurfacedScene;

namespace Tests.SurfacedPart
{
    public class SurfacedEnemyTests
    {
        [Fact]
        public void SharkRoamsSmellsChasesBitesAndCarriesTheBody()
        {
            var player = Ready(new Vector3(10000f, 0f, 0f));
            var bruce = Spawn<BruceAI>("Bruce", player.transform.position + new Vector3(0f, 0f, 8f));
            FrameClock.Run(0.5f);
            // At full health the shark stays in state 0 and picks a destination other than its own
            // position.
            Assert.Equal(0, bruce.currentBehaviourStateIndex);
            Assert.NotEqual(bruce.transform.position, bruce.destination);

            // Health 70 is within the smell cases below at this 8 unit distance, so the shark must
            // chase and kill within 4 s with Mauling as the cause.
            player.health = 70;
            Assert.True(FrameClock.RunUntil(() => player.isPlayerDead, 4f));
            Assert.Equal(CauseOfDeath.Mauling, player.causeOfDeath);
            FrameClock.Run(0.5f);
            // Half a second after the kill, the body is attached to the jaw transform and sits at
            // its position. After 4.5 s more it is let go and the shark is back in state 0.
            var jaw = Field<Transform>(bruce, "jawTransform");
            Assert.Same(jaw, player.deadBody.attachedTo);
            Assert.Equal(jaw.position, player.deadBody.transform.position);
            FrameClock.Run(4.5f, 0.1f);
            Assert.Null(player.deadBody.attachedTo);
            Assert.Equal(0, bruce.currentBehaviourStateIndex);
        }

        [Theory]
        [InlineData(81, 30f, false)]
        [InlineData(80, 30f, true)]
        [InlineData(80, 70f, false)]
        [InlineData(50, 70f, true)]
        [InlineData(50, 100f, false)]
        [InlineData(20, 100f, true)]
        public void SharkSmellsByHealthThresholdAndRange(int health, float distance, bool smelled)
        {
            // The x coordinate grows with distance and health so each case has its own spot; for
            // example, health 80 at 30 units puts the player at 11000 + 600 + 80 = 11680.
            var player = Ready(new Vector3(11000f + distance * 20f + health, 0f, 0f));
            player.health = health;
            var bruce = Spawn<BruceAI>("Bruce", player.transform.position + new Vector3(0f, 0f, distance));
            // Range widens as health falls. At 80 the player is smelled at 30 units but not 70, at
            // 50 at 70 units but not 100, and at 20 even at 100. At 81 the player is not smelled
            // even at 30.
            Assert.Equal(smelled, bruce.TargetClosestPlayerThatSmells());
        }

        [Fact]
        public void StunnedSharkStopsAndRoams()
        {
            var player = Ready(new Vector3(14000f, 0f, 0f));
            // Health 10 at 30 units is smelled, so within half a second the shark is in state 1.
            player.health = 10;
            var bruce = Spawn<BruceAI>("Bruce", player.transform.position + new Vector3(0f, 0f, 30f));
            FrameClock.Run(0.5f);
            Assert.Equal(1, bruce.currentBehaviourStateIndex);
            // Setting the stun timer to 1 must, within 0.3 s, return it to state 0 with its agent
            // speed at 0.
            bruce.stunNormalizedTimer = 1f;
            FrameClock.Run(0.3f);
            Assert.Equal((0, 0f), (bruce.currentBehaviourStateIndex, bruce.agent.speed));
        }

        private static MantisshrimpAI Mantis(Vector3 at)
        {
            var player = Ready(at);
            var mantis = Spawn<MantisshrimpAI>("Mantisshrimp", at + new Vector3(0f, 0f, 1.8f));
            // Its group lands at random within 4 units, where its hit box may kill the player first: the group waits out of reach.
            foreach (var other in Object.FindObjectsOfType<MantisshrimpAI>().Where(m => m != mantis))
                other.transform.position = other.destination = at + new Vector3(0f, 0f, -60f);
            // Turning it 180° points its forward along -z, toward the player 1.8 units away, so
            // the player is in front of it.
            mantis.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            FrameClock.Run(0.3f);
            return mantis;
        }

        [Fact]
        public void MantisSpawnsWithItsGroupWandersAndWarns()
        {
            // Mantises left by earlier tests are counted first. Spawning one must add exactly two:
            // the spawned one and one group member.
            int before = Object.FindObjectsOfType<MantisshrimpAI>().Length;
            var player = Ready(new Vector3(15000f, 0f, 0f));
            var mantis = Spawn<MantisshrimpAI>("Mantisshrimp", player.transform.position + new Vector3(0f, 0f, 40f));
            FrameClock.Run(2.5f, 0.1f);
            Assert.Equal(before + 2, Object.FindObjectsOfType<MantisshrimpAI>().Length);
            Assert.Equal(0, mantis.currentBehaviourStateIndex);
            Assert.NotEqual(mantis.transform.position, mantis.destination);

            // At 2.5 units the player is in warning range. The mantis enters state 1, sets
            // IsWarning and plays one warn sound, but does not kill.
            mantis.transform.position = player.transform.position + new Vector3(0f, 0f, 2.5f);
            FrameClock.Run(0.5f);
            Assert.Equal(1, mantis.currentBehaviourStateIndex);
            Assert.True(mantis.creatureAnimator.GetBool("IsWarning"));
            Assert.Equal(1, Count(mantis.creatureSFX, "MantisWarn"));
            Assert.False(player.isPlayerDead);
        }

        [Fact]
        public void MantisKillsAnEmotingPlayerInFrontOfIt()
        {
            var mantis = Mantis(new Vector3(16000f, 0f, 0f));
            var player = Round.Players[0];
            Assert.Equal(1, mantis.currentBehaviourStateIndex);
            // An emoting player in front of a warning mantis dies within 0.8 s with Burning as the
            // cause, and the Punch trigger fires.
            player.performingEmote = true;
            FrameClock.Run(0.8f);
            Assert.True(player.isPlayerDead);
            Assert.Equal(CauseOfDeath.Burning, player.causeOfDeath);
            Assert.Contains("Punch", mantis.creatureAnimator.triggers);
        }

        [Fact]
        public void MantisKillsAWarnedPlayerWhoTouchesIt()
        {
            var mantis = Mantis(new Vector3(17000f, 0f, 0f));
            var player = Round.Players[0];
            // After a second of warning, a touch kills the player, and the mantis falls back to
            // state 0.
            FrameClock.Run(1f);
            mantis.OnCollideWithPlayer(player.thisController);
            FrameClock.Run(0.2f);
            Assert.True(player.isPlayerDead);
            Assert.Equal(0, mantis.currentBehaviourStateIndex);
        }

        [Theory]
        [InlineData(3f, true)]
        [InlineData(6f, false)]
        public void MantisAnswersACloseHitAndParriesAFarOne(float distance, bool killed)
        {
            var player = Ready(new Vector3(18000f + distance * 100f, 0f, 0f));
            var mantis = Spawn<MantisshrimpAI>("Mantisshrimp", player.transform.position + new Vector3(0f, 0f, distance));
            // A hit from 3 units is answered with a kill and one hit sound and no parry. From 6
            // units the hit is parried once and the player lives.
            mantis.HitEnemyOnLocalClient(1, Vector3.forward, player);
            FrameClock.Run(0.2f);
            Assert.Equal(killed, player.isPlayerDead);
            Assert.Equal(killed ? 0 : 1, Count(mantis.creatureSFX, "MantisParry"));
            Assert.Equal(1, Count(mantis.creatureSFX, killed ? "MantisHit" : "MantisParry"));
        }

        /// <summary>
        /// Reads the count through a fresh instance, so the value does not come from any spawned
        /// urchin. The assertions rely on it changing as other urchins spawn or are destroyed.
        /// </summary>
        private static int UrchinCount => Field<int>(new UrchinAI(), "currentUrchinCount");

        [Fact]
        public void UrchinGrowsSplitsWhenFullAndCountsDown()
        {
            var player = Ready(new Vector3(20000f, 0f, 0f));
            var urchin = Spawn<UrchinAI>("Urchin", player.transform.position + new Vector3(0f, 0f, 30f));
            // With growthrate set to 1, the scale must be between 2.8 and 3.2 after one second.
            typeof(UrchinAI).GetField("growthrate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(urchin, 1f);
            FrameClock.Run(1f);
            Assert.InRange(urchin.transform.localScale.x, 2.8f, 3.2f);

            int count = UrchinCount, enemies = Round.Rounds.SpawnedEnemies.Count;
            // A scale of 7.5 counts as full size, so the urchin tries to split.
            urchin.transform.localScale = Vector3.one * 7.5f;
            // At the cap it waits, and splits once one more urchin fits.
            var max = Plugin.BoundConfig.MaxUrchinCount;
            // The cap is a shared config entry, so its old value is put back in finally.
            int old = max.Value;
            try
            {
                max.Value = count;
                FrameClock.Run(1.1f);
                Assert.Equal(count, UrchinCount);
                max.Value = count + 1;
                FrameClock.Run(1.1f);
            }
            finally { max.Value = old; }
            // Once one more urchin fits, the split adds exactly one urchin to the count and to the
            // spawned list. The parent drops back to a scale between 2 and 3.5.
            Assert.Equal(count + 1, UrchinCount);
            Assert.IsType<UrchinAI>(Round.Rounds.SpawnedEnemies[enemies]);
            Assert.InRange(urchin.transform.localScale.x, 2f, 3.5f);

            var baby = (UrchinAI)Round.Rounds.SpawnedEnemies[enemies];
            // Destroy takes effect by the next frame, and the count must go back down then.
            Object.Destroy(baby.gameObject);
            FrameClock.Step();
            Assert.Equal(count, UrchinCount);
        }

        [Theory]
        [InlineData(2f, 92)]
        [InlineData(5f, 85)]
        public void UrchinPricksATouchingPlayerBySize(float scale, int health)
        {
            var player = Ready(new Vector3(21000f + scale * 100f, 0f, 0f));
            var urchin = Spawn<UrchinAI>("Urchin", player.transform.position + new Vector3(0f, 0f, 1f));
            // Out of the hit box while the prick cooldown runs, so only the touch below pricks.
            player.transform.position += new Vector3(50f, 0f, 0f);
            FrameClock.Run(1.1f);
            player.transform.position -= new Vector3(50f, 0f, 0f);
            // Damage grows with size: scale 2 costs 8 health and scale 5 costs 15. The second
            // touch at once is ignored, so a single prick sound plays.
            urchin.transform.localScale = Vector3.one * scale;
            urchin.OnCollideWithPlayer(player.thisController);
            urchin.OnCollideWithPlayer(player.thisController);
            Assert.Equal(health, player.health);
            Assert.Equal(1, Count(urchin.creatureSFX, "UrchinPrick"));
        }

        [Theory]
        [InlineData(4f, true)]
        [InlineData(2.5f, false)]
        public void HitUrchinSplitsWhenLargeElseShrinksAndDies(float scale, bool splits)
        {
            var player = Ready(new Vector3(22000f + scale * 100f, 0f, 0f));
            var urchin = Spawn<UrchinAI>("Urchin", player.transform.position + new Vector3(0f, 0f, 20f));
            int enemies = Round.Rounds.SpawnedEnemies.Count;
            urchin.transform.localScale = Vector3.one * scale;
            // A hit of 2 on a scale 4 urchin splits it at once, adding one enemy and leaving the
            // urchin at HP 2. At scale 2.5 it does not split. Instead, within 0.5 s it is in state
            // 2, shrinks, and is destroyed within two more seconds.
            urchin.HitEnemyOnLocalClient(2, Vector3.zero, player);
            Assert.Equal(splits ? enemies + 1 : enemies, Round.Rounds.SpawnedEnemies.Count);
            Assert.Equal(splits ? 2 : -0, splits ? urchin.enemyHP : 0);
            FrameClock.Run(0.5f);
            Assert.Equal(splits ? 0 : 2, urchin.currentBehaviourStateIndex == 2 ? 2 : 0);
            if (splits) return;
            Assert.True(urchin.transform.localScale.x < scale);
            FrameClock.Run(2f, 0.1f);
            Assert.True(urchin == null);
        }

        [Fact]
        public void ScaryLuresJumpscaresAndTeleportsWithoutHarm()
        {
            var player = Ready(new Vector3(23000f, 0f, 0f));
            // The only inside AI node is placed 60 units away so the teleport target is known. The
            // node list, the node, the camera and the second player's position are restored in
            // finally.
            var nodes = Round.Rounds.insideAINodes;
            var node = new GameObject("AINode");
            node.transform.position = player.transform.position + new Vector3(0f, 0f, 60f);
            Round.Rounds.insideAINodes = new[] { node };
            var spare = Round.Players[1].transform.position;
            try
            {
                // An unused player slot beside it is no target.
                Round.Players[1].transform.position = player.transform.position + new Vector3(0f, 0f, 16f);
                var scary = Spawn<ScaryAI>("Scary", player.transform.position + new Vector3(0f, 0f, 15f));
                FrameClock.Run(1f);
                // Within a second it closes to 12 units of the player.
                Assert.InRange(Vector3.Distance(scary.transform.position, player.transform.position), 0f, 12f);

                // Placed 2 units behind a player who faces away, it plays lure sounds over 30 s
                // but never the scare sound.
                scary.transform.position = player.transform.position + new Vector3(0f, 1.6f, 2f);
                player.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                FrameClock.Run(30f, 0.25f);
                Assert.Contains(scary.creatureSFX.played, c => c.name.StartsWith("ScaryLure"));
                Assert.DoesNotContain(scary.creatureSFX.played, c => c.name == "ScaryScare");

                player.transform.rotation = Quaternion.identity;
                // Facing it at 2 units with the camera pitched 38.7° must log the jumpscare and
                // play one scare sound. It then reaches the node within 7 s with one poof sound,
                // leaving health at 100.
                player.gameplayCamera.localRotation = Quaternion.Euler(38.7f, 0f, 0f);
                scary.transform.position = player.transform.position + new Vector3(0f, 0f, 2f);
                scary.SetDestinationToPosition(scary.transform.position);
                FrameClock.Run(0.5f);
                Assert.True(GameFixture.Log.Has("JUMPSCARE"));
                Assert.Equal(1, Count(scary.creatureSFX, "ScaryScare"));
                Assert.True(FrameClock.RunUntil(() => Vector3.Distance(scary.transform.position, node.transform.position) < 4f, 7f));
                Assert.Equal(1, Count(scary.creatureSFX, "ScaryPoof"));
                Assert.Equal(100, player.health);
            }
            finally { Round.Rounds.insideAINodes = nodes; Object.Destroy(node); player.gameplayCamera.localRotation = Quaternion.identity; Round.Players[1].transform.position = spare; }
        }

        [Fact]
        public void HorseFleesIsPushedLaunchesByPowerAndCyclesWhenHit()
        {
            var player = Ready(new Vector3(24000f, 0f, 0f));
            var horse = Spawn<HorseAI>("Horse", player.transform.position + new Vector3(0f, 0f, 6f));
            horse.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            // Placed 6 units away facing the player, the horse enters state 1 within half a second
            // and heads further along +z, away from the player.
            FrameClock.Run(0.5f);
            Assert.Equal(1, horse.currentBehaviourStateIndex);
            Assert.True(horse.destination.z > horse.transform.position.z);

            var interact = Field<InteractTrigger>(horse, "Interact_Script");
            var before = horse.transform.position;
            // Stopping the agent leaves the push as the only motion, so the horse must move 2 to 3
            // units along +z with one push sound.
            horse.agent.isStopped = true;
            interact.Interact(player.transform);
            FrameClock.Run(0.6f);
            Assert.InRange(horse.transform.position.z - before.z, 2f, 3f);
            Assert.Equal(1, Count(horse.creatureSFX, "HorsePush"));

            var tail = horse.skinnedMeshRenderers[0].materials[1];
            // Each hit steps launchForceIndex through 1, 2, 0, wrapping after three. It also sets
            // the tail material's _TailColor to the matching launchColors entry.
            foreach (int expected in new[] { 1, 2, 0 })
            {
                horse.HitEnemyOnLocalClient(1, Vector3.zero, player);
                Assert.Equal(expected, horse.launchForceIndex);
                Assert.Equal(Field<Color[]>(horse, "launchColors")[expected], horse.skinnedMeshRenderers[0].materials[1].GetColor(Shader.PropertyToID("_TailColor")));
            }

            // At index 2, a touch from 1.5 units must add an upward external force of 110 to 120
            // on the next frame.
            horse.launchForceIndex = 2;
            horse.transform.position = player.transform.position + new Vector3(0f, 0f, 1.5f);
            player.externalForces = Vector3.zero;
            horse.OnCollideWithPlayer(player.thisController);
            FrameClock.Step();
            Assert.InRange(player.externalForces.y, 110f, 120f);
            player.PlayerHitGroundEffects();
        }
    }
}
