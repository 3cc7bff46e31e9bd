/*
 * Tests the seamine and Bertha hazards. These cover triggering by touch or hit, the delay before
 * the blast, damage by range and cover, and blasts setting off landmines, other seamines and
 * urchins. Each test places its player at its own x spot through SurfacedScene and places the
 * hazard with MapObject. FrameClock is then advanced to just before and just after the expected
 * blast.
 */
using System.Linq;
using SolidLib.Registry;
using Surfaced;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using static Tests.SurfacedPart.SurfacedScene;

namespace Tests.SurfacedPart
{
    public class SurfacedHazardTests
    {
        [Fact]
        public void SeamineBeepsGoesOffUnderfootAndBlastsWhatIsNear()
        {
            var player = Ready(new Vector3(1300f, 0f, 0f));
            var mine = MapObject<Seamine>("SeaMine", player.transform.position + new Vector3(0f, 0f, 1f));
            // Left alone for 15 s, the mine must beep at least once.
            FrameClock.Run(15.1f, 0.5f);
            Assert.True(Count(mine.mineAudio, "MineBeep") >= 1);

            player.transform.position = mine.transform.position + new Vector3(0f, 0f, -1f);
            var landmine = Place<Landmine>(mine.transform.position + new Vector3(3f, 0f, 0f), 21);
            var urchin = Spawn<UrchinAI>("Urchin", mine.transform.position + new Vector3(-2.5f, 0f, 0f));
            var farUrchin = Spawn<UrchinAI>("Urchin", mine.transform.position + new Vector3(-9f, 0f, 0f));
            // A touch sets hasExploded at once, but the blast lands between 0.4 and 0.6 s later.
            // It kills the player at 1 unit with Blast, sets off the landmine at 3 units, and puts
            // the urchin at 2.5 units into state 2 but not the one at 9. The mine object is gone
            // 0.2 s after that.
            mine.gameObject.SendMessage("OnTriggerEnter", player.thisController);
            Assert.True(mine.hasExploded);
            FrameClock.Run(0.4f);
            Assert.Equal(100, player.health);
            FrameClock.Run(0.2f);
            Assert.True(player.isPlayerDead);
            Assert.Equal(CauseOfDeath.Blast, player.causeOfDeath);
            Assert.True(landmine.hasExploded);
            Assert.Equal(2, urchin.currentBehaviourStateIndex);
            Assert.NotEqual(2, farUrchin.currentBehaviourStateIndex);
            FrameClock.Run(0.2f);
            Assert.True(mine == null);
        }

        [Fact]
        public void HitSeamineExplodesOnce()
        {
            var player = Ready(new Vector3(1400f, 0f, 0f));
            var mine = MapObject<Seamine>("SeaMine", player.transform.position + new Vector3(0f, 0f, 5.85f));
            // The first hit returns true. A second hit during the fuse must not start it again, so
            // one trigger and one detonate sound play, and the player at 5.85 units is hurt but
            // lives.
            Assert.True(((IHittable)mine).Hit(1, Vector3.forward, player));
            FrameClock.Run(0.05f);
            ((IHittable)mine).Hit(1, Vector3.forward, player);
            FrameClock.Run(0.53f);
            Assert.Equal(1, Count(mine.mineAudio, "MineTrigger"));
            Assert.Equal(1, Count(mine.mineAudio, "MineDetonate"));
            Assert.InRange(player.health, 1, 99);
        }

        [Theory]
        [InlineData(10f, false, 0)]
        [InlineData(30f, false, 0)]
        [InlineData(30f, true, 100)]
        [InlineData(60f, false, 88)]
        [InlineData(60f, true, 100)]
        [InlineData(100f, false, 100)]
        public void BerthaExplodesAfterItsFuseByRange(float distance, bool wall, int health)
        {
            // The fuse runs about 5 s: health is still full at 4.8 s and final by 5.2 s. In the
            // open, the player dies at 10 and 30 units, drops to 88 with a push at 60, and is
            // unhurt at 100. A wall keeps the player unhurt at 30 and 60.
            var player = Ready(new Vector3(2000f + distance * 100f + (wall ? 50f : 0f), 0f, 0f));
            var bertha = MapObject<Bertha>("Bertha", player.transform.position);
            bertha.gameObject.SendMessage("OnTriggerEnter", player.thisController);
            Assert.True(bertha.hasExploded);
            player.transform.position = bertha.transform.position + new Vector3(0f, 0f, distance);
            // A 10 by 10 by 1 box 5 units toward the player stands between it and the blast.
            if (wall) Place<BoxCollider>(bertha.transform.position + new Vector3(0f, 1f, 5f), 8).transform.localScale = new Vector3(10f, 10f, 1f);
            FrameClock.Run(4.8f, 0.1f);
            Assert.Equal(100, player.health);
            FrameClock.Run(0.4f, 0.1f);
            Assert.Equal(health, player.health);
            Assert.Equal(health == 0, player.isPlayerDead);
            Assert.Equal(health is > 0 and < 100, player.externalForces.magnitude > 0f);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BerthaSetsOffMinesAndHurtsEnemiesWhenConfigured(bool killEnemies)
        {
            // Bertha is 300 units from the player, so the player stays unhurt. Its blast sets off
            // the seamine at 40 units and the landmine at 50, but not the seamine at 60. It puts
            // the urchin at 20 into state 2 only with KillEnemies on.
            var player = Ready(new Vector3(4000f + (killEnemies ? 0f : 500f), 0f, 0f));
            var bertha = MapObject<Bertha>("Bertha", player.transform.position + new Vector3(0f, 0f, 300f));
            var near = MapObject<Seamine>("SeaMine", bertha.transform.position + new Vector3(40f, 0f, 0f));
            var far = MapObject<Seamine>("SeaMine", bertha.transform.position + new Vector3(60f, 0f, 0f));
            var landmine = Place<Landmine>(bertha.transform.position + new Vector3(0f, 0f, -50f), 21);
            var urchin = Spawn<UrchinAI>("Urchin", bertha.transform.position + new Vector3(-20f, 0f, 0f));
            Plugin.BoundConfig.KillEnemies.Value = killEnemies;
            try
            {
                ((IHittable)bertha).Hit(1, Vector3.zero, player);
                FrameClock.Run(0.1f);
                ((IHittable)bertha).Hit(1, Vector3.zero, player);
                FrameClock.Run(5.2f, 0.1f);
            }
            finally { Plugin.BoundConfig.KillEnemies.Value = true; }
            Assert.Equal(1, Count(bertha.mineAudio, "MineTrigger"));
            Assert.Equal(1, Count(bertha.mineAudio, "MineDetonate"));
            Assert.Equal(100, player.health);
            Assert.True(near.hasExploded);
            Assert.False(far.hasExploded);
            Assert.True(landmine.hasExploded);
            Assert.Equal(killEnemies, urchin.currentBehaviourStateIndex == 2);
        }
    }
}
