/*
 * Tests the football entity's Simon Says event through the `Haunt` helper, advancing time with
 * `FrameClock`. `OnlyAction` rewrites the event-weight config so the draw can pick only one order,
 * and returns a disposable that puts the weights back. The per-order theory drives one
 * `SSActionInfo` through its lifecycle by hand and acts out each order with the `obey` and
 * `disobey` tables. The round tests attach a per-frame callback that plays the haunted player,
 * then check voice clips, UI titles, animator values and who died. Config weights and
 * `FrameClock.OnFrame` are shared state, so every test undoes them through `using` or `finally`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alnolin.FootballEntity;
using Alnolin.FootballEntity.Language;
using Alnolin.FootballEntity.SimonSays;
using BepInEx.Configuration;
using GameNetcodeStuff;
using UnityEngine;
using Xunit;

namespace Tests.FootballEntityPart
{
    public class SimonSaysTests
    {
        /// <summary>Sets every action's configured weight to 0 but the named one's, for the entity spawned inside.</summary>
        private static IDisposable OnlyAction(string name)
        {
            // The cast assumes every entry in this section is an int entry.
            var entries = Football.Config.Keys.Where(k => k.Section == "Simon Says Event Weights").Select(k => (ConfigEntry<int>)Football.Config[k]).ToList();
            // Old values are kept in the same order as `entries`, so `Restore` can put each one
            // back by index.
            var old = entries.Select(e => e.Value).ToList();
            // The named order gets weight 5 and every other order gets 0. With `"Spin"`, the round
            // test then sees only Spin in `CurrentActions`.
            foreach (var e in entries) e.Value = e.Definition.Key == name ? 5 : 0;
            return new Restore(() => { for (int i = 0; i < entries.Count; i++) entries[i].Value = old[i]; });
        }

        /// <summary>
        /// Runs its undo delegate when disposed, so a `using` puts the weights back even when an
        /// assertion throws.
        /// </summary>
        private sealed class Restore : IDisposable
        {
            private readonly Action undo;
            public Restore(Action undo) { this.undo = undo; }
            public void Dispose() => undo();
        }

        [Fact]
        public void RoundsGrowAndDrawOrdersByWeight()
        {
            GameFixture.Load();
            // The weights are set before the `Haunt` is built. The two `using` declarations
            // dispose in reverse order: the entity first, then the weights.
            using var only = OnlyAction("Spin");
            using var h = new Haunt();
            h.Call("StartPlaying");
            // 3 is the playing state. The round test waits for the state to leave 3 to know a
            // round is over.
            Assert.Equal(3, h.State);
            int first = h.Get<int>("CurrentCount");
            Assert.InRange(first, 3, 6);
            Assert.All(h.Get<SSActionInfo[]>("CurrentActions"), a => Assert.Equal("Spin", a.name));
            // A second round must hold more orders (4 to 8, against 3 to 6 for the first) and grow
            // by 2 to 4.
            h.Call("StartPlaying");
            Assert.InRange(h.Get<int>("CurrentCount"), 4, 8);
            Assert.InRange(h.Get<int>("CurrentAdd"), 2, 4);
        }

        /// <summary>
        /// Sets the player-side change that satisfies each order. `DontMove` and `DontSpeak` do
        /// nothing, because standing still and silent is obeying. The strike orders damage the
        /// teammate at index 1. KillPlayer's 200 damage is more than the 100 health that is reset
        /// before each pass.
        /// </summary>
        private static readonly Dictionary<string, Action<Haunt, PlayerControllerB>> obey = new Dictionary<string, Action<Haunt, PlayerControllerB>>
        {
            ["Crouch"] = (h, p) => p.isCrouching = true,
            ["Jump"] = (h, p) => p.isJumping = true,
            ["LookUp"] = (h, p) => p.cameraUp = -40f,
            ["Spin"] = (h, p) => p.transform.Rotate(0f, 10f, 0f),
            ["Dance"] = (h, p) => Emote(p, 1),
            ["Point"] = (h, p) => Emote(p, 2),
            ["DontMove"] = (h, p) => { },
            ["DontSpeak"] = (h, p) => { },
            ["DontStopRunning"] = (h, p) => { p.isSprinting = true; p.transform.position += p.transform.forward * 0.3f; },
            ["HitPlayer"] = (h, p) => h.Round.Players[1].DamagePlayerFromOtherClientServerRpc(10, Vector3.zero, 0),
            ["KillPlayer"] = (h, p) => h.Round.Players[1].DamagePlayerFromOtherClientServerRpc(200, Vector3.zero, 0),
            ["PullShipLever"] = (h, p) => UnityEngine.Object.FindObjectOfType<StartMatchLever>().leverHasBeenPulled = false,
        };

        /// <summary>
        /// Holds only the orders that pass when nothing is done, since those need an active breach.
        /// For every other order, the disobeying pass does nothing and must fail.
        /// </summary>
        private static readonly Dictionary<string, Action<Haunt, PlayerControllerB>> disobey = new Dictionary<string, Action<Haunt, PlayerControllerB>>
        {
            ["DontMove"] = (h, p) => p.transform.position += Vector3.right * 0.05f,
            ["DontSpeak"] = (h, p) => { var v = StartOfRound.Instance.voiceChatModule; var s = v.FindPlayer(v.LocalPlayerName); s.IsSpeaking = true; s.Amplitude = 1f; },
        };

        /// <summary>A shovel, the defensive weapon the strike orders ask for.</summary>
        private static GrabbableObject Shovel()
        {
            var weapon = new GameObject("Shovel").AddComponent<GrabbableObject>();
            weapon.itemProperties = ScriptableObject.CreateInstance<Item>();
            weapon.itemProperties.name = "Shovel";
            // Without an item like this in a slot, `IsValid` returns false for HitPlayer and
            // KillPlayer, as the per-order test asserts.
            weapon.itemProperties.isDefensiveWeapon = true;
            return weapon;
        }

        /// <summary>
        /// Each call adds one frame's delta to the emote timer, so calling it every frame builds
        /// emote time. Index 1 is used for Dance and 2 for Point.
        /// </summary>
        private static void Emote(PlayerControllerB p, int index)
        {
            p.performingEmote = true;
            p.timeSinceStartingEmote += Time.deltaTime;
            p.playerBodyAnimator.SetInteger("emoteNumber", index);
        }

        [Theory]
        [InlineData("Crouch")] [InlineData("Jump")] [InlineData("LookUp")] [InlineData("Spin")]
        [InlineData("Dance")] [InlineData("Point")] [InlineData("DontMove")] [InlineData("DontSpeak")]
        [InlineData("DontStopRunning")] [InlineData("HitPlayer")] [InlineData("KillPlayer")] [InlineData("PullShipLever")]
        public void EachOrderPassesOnlyOnThePlayersOwnState(string name)
        {
            using var h = new Haunt(null, 1);
            var p = h.Player;
            var info = h.AI.ActionInfos.Single(a => a.name == name);
            var weapon = Shovel();
            // Places a lever 10 units from the centre, with the ship landed, so PullShipLever has
            // a lever to act on.
            var lever = new GameObject("Lever").AddComponent<StartMatchLever>();
            lever.playersManager = h.Round.Ship;
            lever.transform.position = h.Center + new Vector3(10f, 0f, 0f);
            h.Round.Ship.shipHasLanded = true;
            // The local voice entry is fetched once, so the resets and the `finally` block can
            // clear `IsSpeaking`.
            var voice = StartOfRound.Instance.voiceChatModule.FindPlayer(StartOfRound.Instance.voiceChatModule.LocalPlayerName);
            try
            {
                // Orders ending in "Player" (HitPlayer, KillPlayer) must be invalid before the
                // shovel sits in slot 0. After that, every order must be valid.
                if (name.EndsWith("Player")) Assert.False(info.IsValid(h.AI));
                p.ItemSlots[0] = weapon;
                Assert.True(info.IsValid(h.AI));
                foreach (bool obeys in new[] { true, false })
                {
                    // Clears everything any obey action touches: the teammate back to 100 health,
                    // alive and controlled, and the lever pulled. This way the disobeying pass
                    // cannot inherit the first pass's success.
                    p.isCrouching = p.isJumping = p.performingEmote = p.isSprinting = voice.IsSpeaking = false;
                    p.cameraUp = p.timeSinceStartingEmote = 0f;
                    p.playerBodyAnimator.SetInteger("emoteNumber", 0);
                    h.Round.Players[1].health = 100;
                    h.Round.Players[1].isPlayerDead = false;
                    h.Round.Players[1].isPlayerControlled = true;
                    lever.leverHasBeenPulled = true;
                    // The lifecycle is called in this order before any `OnUpdate`, as a fresh
                    // order would be.
                    info.OnInit();
                    info.OnAwake(h.AI);
                    info.OnStart(h.AI);
                    // The window is 3.5 seconds, and obeying only starts after the first second.
                    // With `end` at 3.5, the act begins once time passes 1.0, so the order must
                    // notice a change made during its window.
                    for (float end = Time.time + 3.5f; Time.time < end;)
                    {
                        FrameClock.Step();
                        if (obeys) { if (Time.time > end - 2.5f) obey[name](h, p); }
                        else if (disobey.TryGetValue(name, out var d)) d(h, p);
                        // A true `OnUpdate` ends the window early, and `OnEnd` then gives the
                        // verdict.
                        if (info.OnUpdate(h.AI)) break;
                    }
                    Assert.Equal(obeys, info.OnEnd(h.AI));
                }
            }
            finally
            {
                p.ItemSlots[0] = null;
                p.isSprinting = voice.IsSpeaking = false;
                foreach (var o in new Component[] { weapon, lever }) UnityEngine.Object.Destroy(o.gameObject);
            }
        }

        /// <summary>
        /// Crouch is obeyed only after a real intro line and must win with the creature's emote
        /// never above 0. Dance is never performed and must kill the player, with the creature's
        /// emote reaching 1.
        /// </summary>
        [Theory]
        [InlineData(true, "Crouch", 0)]
        [InlineData(false, "Dance", 1)]
        public void ObeyingOnlySimonWinsAndAnythingElseKills(bool obedient, string order, int emote)
        {
            GameFixture.Load();
            using var only = OnlyAction(order);
            int maxEmote = 0;
            using var h = new Haunt(null, 1);
            // The intro's clips in the current language. A voice clip from this set means Simon
            // said the order.
            var real = Lang.Get("SS_INTRO").Audio;
            var titles = new HashSet<string>();
            bool simonSaid = false;
            AudioClip lastVoice = null;
            Action brain = () =>
            {
                if (!h.AI) return;
                // While the start sound plays the flag is cleared, so each order needs its own
                // intro before the obedient player crouches.
                if (h.AI.creatureSFX.clip == h.AI.AudioStart && h.AI.creatureSFX.isPlaying) simonSaid = false;
                // `lastVoice` makes each newly started clip count once, rather than on every frame
                // it plays.
                if (h.AI.creatureVoice.clip != lastVoice && h.AI.creatureVoice.isPlaying)
                {
                    lastVoice = h.AI.creatureVoice.clip;
                    if (real.Contains(lastVoice)) simonSaid = true;
                }
                h.Player.isCrouching = obedient && simonSaid;
                if (SSDisplayUI.Instance.isActiveAndEnabled) titles.Add(SSDisplayUI.Instance.TitleLabel.text);
                maxEmote = Math.Max(maxEmote, h.AI.creatureAnimator.GetInteger("Emote"));
            };
            // The current log length is kept, so only lines written during this round are searched
            // afterwards.
            int logged = GameFixture.Log.Lines.Count;
            FrameClock.OnFrame += brain;
            try
            {
                h.Call("StartPlaying");
                // The round must end, leaving state 3, within 120 seconds of frame time.
                Assert.True(FrameClock.RunUntil(() => h.State != 3, 120f));
            }
            finally { FrameClock.OnFrame -= brain; }

            var voice = h.AI.creatureVoice.played.Select(c => c.name).ToList();
            Assert.Contains("VO_en_SS_Start", voice);
            Assert.Contains("VO_en_SS_" + order, voice);
            Assert.Contains("Simon Says", titles);
            Assert.Contains(order + "!", titles);
            Assert.Equal(emote, maxEmote);
            // The emote must be back at 0 once the round is over.
            Assert.Equal(0, h.AI.creatureAnimator.GetInteger("Emote"));
            Assert.Equal(!obedient, h.Player.isPlayerDead);
            Assert.Contains(obedient ? "VO_en_SS_Winner" : "VO_en_SS_Loser", voice);
            var lines = GameFixture.Log.Lines.Skip(logged).ToList();
            // The new-target log line appears only when the player wins.
            Assert.Equal(obedient, lines.Any(l => l.Contains("Football wants a new target to play with.")));
            Assert.False(SSDisplayUI.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void AnOrderThatMayNotRepeatLeavesEmptySlotsThatAreSkipped()
        {
            GameFixture.Load();
            using var only = OnlyAction("HitPlayer");
            using var h = new Haunt(null, 1);
            var weapon = Shovel();
            h.Player.ItemSlots[0] = weapon;
            // The haunted player strikes the teammate while an order's window is open.
            Action brain = () => { if (h.AI && h.Get<SSActionInfo>("currentAction") != null) h.Round.Players[1].DamagePlayerFromOtherClientServerRpc(1, Vector3.zero, 0); };
            FrameClock.OnFrame += brain;
            try
            {
                h.Call("StartPlaying");
                Assert.Null(h.Get<SSActionInfo[]>("CurrentActions")[1]);
                Assert.True(FrameClock.RunUntil(() => h.State != 3, 120f));
            }
            finally { FrameClock.OnFrame -= brain; h.Player.ItemSlots[0] = null; UnityEngine.Object.Destroy(weapon.gameObject); }
            Assert.False(h.Player.isPlayerDead);
        }

        [Fact]
        public void StreamerModePlaysTheEightBitSong()
        {
            // Streamer mode must pick the first or last music clip. The song label shows the clip
            // name with "_loop" removed, and stopping hides the song field. The setting is reset
            // in `finally` because it is global.
            using var h = new Haunt();
            var streamer = Plugin.StreamerMode;
            try
            {
                streamer.Value = true;
                h.AI.PlayRandomMusicSync(true);
                Assert.True(h.AI.MusicSource.isPlaying);
                Assert.Contains(h.AI.MusicSource.clip, new[] { h.AI.MusicClips[0], h.AI.MusicClips.Last() });
                Assert.Equal(h.AI.MusicSource.clip.name.Replace("_loop", ""), SSDisplayUI.Instance.SongLabel.text);
                h.AI.PlayRandomMusicSync(false);
                Assert.False(h.AI.MusicSource.isPlaying);
                Assert.False(SSDisplayUI.Instance.SongField.activeSelf);
            }
            finally { streamer.Value = false; }
        }
    }
}
