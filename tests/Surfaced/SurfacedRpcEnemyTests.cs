/*
 * Drives the bell crab and clownfish enemies through spawning, grabbing, hits, squeezes and death
 * in the shared round. The tests check behaviour states, animator triggers, played sounds, HUD
 * tips and player stats. Each test readies the local player at its own x coordinate, thousands of
 * units from the others, so objects a test leaves behind don't sit where another test spawns or
 * grabs. IdleCrab and GrabbedCrab build the two starting situations for the crab. FrameClock
 * advances the simulated frames between each action and its check. Config values a test changes
 * are set back to a fixed value in a finally block.
 */
using System.Linq;
using SolidLib.Registry;
using Surfaced;
using UnityEngine;
using Xunit;
using static Tests.SurfacedPart.SurfacedScene;

namespace Tests.SurfacedPart
{
    public class SurfacedRpcEnemyTests
    {
        /// <summary>
        /// Returns a crab two units ahead of the spot, standing still in state 0, so later checks
        /// start from a known place and state.
        /// </summary>
        private static BellCrabAI IdleCrab(Vector3 at)
        {
            var crab = Spawn<BellCrabAI>("BellCrab", at + new Vector3(0f, 0f, 2f));
            // The test fails here if the crab never reaches state 0 within 5 s, rather than at a
            // later, less clear check.
            Assert.True(FrameClock.RunUntil(() => crab.currentBehaviourStateIndex == 0, 5f));
            // The agent is stopped and the crab put back at the spot, because it could have moved
            // during the wait.
            crab.agent.isStopped = true;
            crab.transform.position = at + new Vector3(0f, 0f, 2f);
            return crab;
        }

        /// <summary>Each caller grabs at its own spot: a spot another grab used may still hold what it left (its holder's body).</summary>
        private static BellCrabAI GrabbedCrab(float x, out GrabbableObject item)
        {
            var player = Ready(new Vector3(x, 0f, 0f));
            var crab = IdleCrab(player.transform.position);
            // The player already holds an item, so the grab tests can check that picking up the
            // crab takes the place of that item.
            item = Item<GrabbableObject>("Blahuce", player.transform.position);
            Hold(player, item);
            var interact = Field<InteractTrigger>(crab, "Interact_Script");
            // The camera is turned to face the trigger before interacting, then reset below so
            // that later checks start facing +z again.
            player.gameplayCamera.LookAt(interact.transform.position);
            interact.Interact(player.transform);
            // Gives the grab 0.2 s of frames to finish before the crab is returned.
            FrameClock.Run(0.2f);
            player.gameplayCamera.localRotation = Quaternion.identity;
            return crab;
        }

        [Fact]
        public void BellCrabSitsAsAGiftBoxRunsFromPlayersAndSettles()
        {
            var player = Ready(new Vector3(29000f, 0f, 0f));
            var crab = Spawn<BellCrabAI>("BellCrab", player.transform.position + new Vector3(0f, 0f, 5f));
            Assert.True(FrameClock.RunUntil(() => crab.currentBehaviourStateIndex == 0, 5f));
            Assert.Equal("Gift Box", crab.ScanNode.headerText);
            // The scan value must fall between 30 and 69 inclusive, and the subtext shows that
            // same number.
            Assert.InRange(crab.ScanNode.scrapValue, 30, 69);
            Assert.Equal("Value: " + crab.ScanNode.scrapValue, crab.ScanNode.subText);
            Assert.Equal(-1, crab.ScanNode.creatureScanID);
            Assert.Contains("PopIn", crab.creatureAnimator.triggers);
            Assert.True(Field<InteractTrigger>(crab, "Interact_Script").interactable);

            crab.agent.isStopped = true;
            // The crab is placed at (+3, 0, +3) from the player, so the direction away from the
            // player is a known diagonal.
            crab.transform.position = player.transform.position + new Vector3(3f, 0f, 3f);
            // A single hit from the player moves the crab to state 1.
            crab.HitEnemyOnLocalClient(1, Vector3.zero, player);
            FrameClock.Step();
            Assert.Equal(1, crab.currentBehaviourStateIndex);
            // A dot product above 0.99 means the crab faces within about 8 degrees of straight
            // away from the player.
            Assert.True(Vector3.Dot(crab.transform.forward, (crab.transform.position - player.transform.position).normalized) > 0.99f);
            Assert.Contains(0, Round.Terminal.scannedEnemyIDs);
            // The crab is still in state 1 after 0.5 s and back in state 0 within one more second.
            FrameClock.Run(0.5f);
            Assert.Equal(1, crab.currentBehaviourStateIndex);
            Assert.True(FrameClock.RunUntil(() => crab.currentBehaviourStateIndex == 0, 1f));
        }

        [Fact]
        public void GrabbedBellCrabIsHeldTwoHandedAndSnips()
        {
            var crab = GrabbedCrab(30000f, out var item);
            var player = Round.Players[0];
            Assert.Same(player, crab.playerHoldingCrab);
            Assert.Same(crab, player.inAnimationWithEnemy);
            // The player counts as holding something and as two-handed, yet holds no server
            // object, and the earlier item is no longer held: the crab takes the item's place.
            Assert.True(crab.isAttached && player.twoHanded && player.isHoldingObject);
            Assert.Null(player.currentlyHeldObjectServer);
            Assert.False(item.isHeld);
            Assert.Equal(2, crab.currentBehaviourStateIndex);
            FrameClock.Step();
            // After one frame, the crab sits 0.7 units along its own forward from body part 5.
            Assert.Equal(player.bodyParts[5].position + crab.transform.forward * 0.7f, crab.transform.position);

            // With the snip damage set to 25, health goes from 100 to 75. The finally block resets
            // the value even if SendMessage throws.
            Plugin.BoundConfig.BellCrabDamageValue.Value = 25;
            try { crab.gameObject.SendMessage("snipPlayer"); }
            finally { Plugin.BoundConfig.BellCrabDamageValue.Value = 10; }
            Assert.Equal(75, player.health);
        }

        [Theory]
        [InlineData("discard")]
        [InlineData("death")]
        [InlineData("hit")]
        public void BellCrabDropsFromItsHolder(string cause)
        {
            // Each cause grabs at its own x (31000, 32000 or 33000), so a body left by the death
            // case is not at another case's spot.
            var crab = GrabbedCrab(cause switch { "discard" => 31000f, "death" => 32000f, _ => 33000f }, out _);
            var player = Round.Players[0];
            if (cause == "discard") player.Discard_performed();
            if (cause == "death") player.KillPlayer(Vector3.zero);
            if (cause == "hit") crab.HitEnemyOnLocalClient(1, Vector3.zero, player);
            // Every cause must detach the crab within 0.5 s and clear both links between the crab
            // and the player.
            Assert.True(FrameClock.RunUntil(() => !crab.isAttached, 0.5f));
            Assert.Null(crab.playerHoldingCrab);
            Assert.Null(player.inAnimationWithEnemy);
            Assert.False(player.twoHanded);
            Assert.Equal(1, crab.currentBehaviourStateIndex);
            FrameClock.Run(0.3f);
            // Over 0.3 s after the drop, the landing clip plays exactly once.
            Assert.Equal(1, Count(crab.creatureSFX, "CrabBellLand"));
        }

        [Fact]
        public void BellCrabHitEnoughDiesAndLeavesScrapInTheConfiguredRange()
        {
            var player = Ready(new Vector3(37000f, 0f, 0f));
            var crab = Spawn<BellCrabAI>("BellCrab", player.transform.position + new Vector3(0f, 0f, 3f));
            // Three hits take the crab to state 3, with the Death trigger set.
            for (int i = 0; i < 3; i++) crab.HitEnemyOnLocalClient(1, Vector3.zero, player);
            Assert.Equal(3, crab.currentBehaviourStateIndex);
            Assert.Contains("Death", crab.creatureAnimator.triggers);
            // Sends the same message an animation event would, so the scrap appears without
            // running the death animation.
            crab.gameObject.SendMessage("spawnCrabScrap");
            Assert.False(crab.transform.Find("BellCrab").gameObject.activeSelf);
            // Single requires exactly one Bell Crab Scrap within 0.1 units of the crab.
            var scrap = Object.FindObjectsOfType<GrabbableObject>().Single(g => g.itemProperties == Registries.ItemRegistry["Bell Crab Scrap"] && Vector3.Distance(g.transform.position, crab.transform.position) < 0.1f);
            // 80 to 112 is the scrap's registered minimum and maximum value.
            Assert.InRange(scrap.scrapValue, 80, 112);
            FrameClock.Run(1f);
            // Unity's == reports a destroyed object as null, so the crab must be destroyed within
            // 1 s of dropping its scrap.
            Assert.True(crab == null);
        }

        /// <summary>
        /// Readies the player at the spot and spawns a clownfish the given distance ahead on z.
        /// </summary>
        private static NemoAI Fish(Vector3 at, float distance)
        {
            Ready(at);
            return Spawn<NemoAI>("Nemo", at + new Vector3(0f, 0f, distance));
        }

        [Fact]
        public void ClownfishFollowsAndWarpsOutsideToKeepUp()
        {
            var fish = Fish(new Vector3(38000f, 0f, 0f), 18f);
            var player = Round.Players[0];
            FrameClock.Run(0.3f);
            Assert.Equal(1, fish.currentBehaviourStateIndex);
            Assert.Contains(fish.creatureSFX.played, c => c.name == "Squeak");
            Assert.True(fish.isOutside);
            // From 18 units away, the fish must get within 1 unit in at most 0.5 s.
            Assert.True(FrameClock.RunUntil(() => Vector3.Distance(fish.transform.position, player.transform.position) < 1f, 0.5f));

            // Moving the player 30 units ahead tests that the fish catches up again, here within 4
            // s.
            player.transform.position += new Vector3(0f, 0f, 30f);
            Assert.True(FrameClock.RunUntil(() => Vector3.Distance(fish.transform.position, player.transform.position) < 1f, 4f));
            // Marking the player as inside the factory makes the fish stop counting as outside.
            // The flag is cleared afterwards for later tests.
            player.isInsideFactory = true;
            FrameClock.Run(0.3f);
            Assert.False(fish.isOutside);
            player.isInsideFactory = false;
        }

        [Theory]
        [InlineData(0, new[] { "In a hurry!", "Right as Rain", "Light as a feather", "Spring Loaded", "Deep Breath", "Long arms" })]
        [InlineData(100, new[] { "Weak Legs", "Like a flash", "Slippery Hands", "Out of Breath", "Bad Trip", "Neck Pain", "JINX!", "CHOKED" })]
        public void ClownfishGivesOneEffectByTheDebuffChance(int debuffChance, string[] tips)
        {
            // x is 39000 for chance 0 and 40000 for chance 100, distinct from the 41000 and 42000
            // of the later clownfish tests.
            var fish = Fish(new Vector3(39000f + debuffChance * 10f, 0f, 0f), 3f);
            var player = Round.Players[0];
            var hud = Round.Hud.tips;
            int before = hud.Count;
            // Snapshot of the stats an effect may change, compared once the effect has run out.
            var stats = (player.movementSpeed, player.jumpForce, player.grabDistance);
            Plugin.BoundConfig.DebuffChance.Value = debuffChance;
            // Waits up to 61 s of frames for a new HUD tip. The debuff chance is reset even if the
            // wait fails.
            try { Assert.True(FrameClock.RunUntil(() => hud.Count > before, 61f, 0.25f)); }
            finally { Plugin.BoundConfig.DebuffChance.Value = 15; }
            // The first new tip must begin with one of the case's effect names followed by a
            // colon.
            Assert.Contains(tips, t => hud[before].StartsWith(t + ":"));
            Assert.Contains(debuffChance == 0 ? "BlowHorn" : "Choke", fish.creatureAnimator.triggers);
            // After 15.5 s, every stat is back to its snapshot and no input is left disabled.
            FrameClock.Run(15.5f, 0.25f);
            Assert.Equal(stats.movementSpeed, player.movementSpeed, 3);
            Assert.Equal((stats.jumpForce, stats.grabDistance), (player.jumpForce, player.grabDistance));
            Assert.False(player.disableLookInput || player.disableMoveInput);
        }

        [Fact]
        public void SqueezedClownfishDiesAndItsConfettiBoostsNearPlayers()
        {
            var fish = Fish(new Vector3(41000f, 0f, 0f), 2f);
            var player = Round.Players[0];
            // Stopping the fish keeps it 2 units ahead, where the interact trigger can be reached.
            fish.agent.isStopped = true;
            var interact = Field<InteractTrigger>(fish, "Interact_Script");
            player.gameplayCamera.LookAt(interact.transform.position);
            interact.Interact(player.transform);
            player.gameplayCamera.localRotation = Quaternion.identity;
            // A single squeeze kills the fish at once.
            Assert.True(fish.isEnemyDead);
            Assert.Contains("Death", fish.creatureAnimator.triggers);

            float speed = player.movementSpeed;
            // Sends the death confetti's animation event directly, as the death animation would.
            fish.gameObject.SendMessage("DeathConfettiAnimationEvent");
            FrameClock.Step();
            Assert.Equal((81, 1f), (player.health, player.sprintMeter));
            // Confetti adds 10 to movement speed, and 10.5 s later it is back to the earlier
            // value.
            Assert.Equal(speed + 10f, player.movementSpeed, 3);
            Assert.Contains("The Final Doot: You monster ;(", Round.Hud.tips);
            FrameClock.Run(10.5f, 0.25f);
            Assert.Equal(speed, player.movementSpeed, 3);
        }

        [Fact]
        public void ClownfishDiesOnItsSecondHit()
        {
            var fish = Fish(new Vector3(42000f, 0f, 0f), 25f);
            // The first hit leaves the fish alive. The second kills it.
            fish.HitEnemyOnLocalClient(1, Vector3.zero, Round.Players[0]);
            Assert.False(fish.isEnemyDead);
            fish.HitEnemyOnLocalClient(1, Vector3.zero, Round.Players[0]);
            Assert.True(fish.isEnemyDead);
        }
    }
}
