/*
 * Runs a networked haunting entity that stalks one chosen player, chases them and then makes them
 * play a round of Simon Says, killing them if they break a rule. The server picks the target by
 * weighted random choice and broadcasts it. Every client then gives ownership to the target's
 * client, and only that client runs the state machine in Update: stalking (0), creeping (1),
 * chasing (2) and playing (3). The owner plays audio, music, light flickers and effects locally
 * and relays them through owner-only ServerRpcs to ClientRpcs, which the owner ignores when they
 * come back. The Simon Says coroutine walks through a prepared list of actions, and a loss or a
 * win sends the entity back into the stalking states.
 */
using BepInEx.Logging;
using GameNetcodeStuff;
using HarmonyLib;
using Alnolin.FootballEntity.Language;
using Alnolin.FootballEntity.SimonSays;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

namespace Alnolin.FootballEntity
{
    public class FootballAI : EnemyAI
    {
        /// <summary>
        /// Set by the first Awake, and any later instance disables itself. Unity's overloaded null
        /// check makes a destroyed instance test false, so a new instance can take over after the
        /// old one is destroyed.
        /// </summary>
        private static FootballAI Instance;

        /// <summary>
        /// Static, so it outlives each instance and starts at -1. In a pick that was not requested,
        /// a player whose playerClientId equals this value drops to weight 1.
        /// </summary>
        public static int LastHauntedID = -1;
        /// <summary>
        /// Created once and added to BepInEx's log sources, then shared by every instance.
        /// </summary>
        private static ManualLogSource Logger;

        [Header("Custom Entity")]
        public Transform[] VisiblePoints;
        
        /// <summary>
        /// SetEnemyVisible toggles this renderer's GameObject, layer and enabled flag, while
        /// State_Playing and SwitchState swap its material.
        /// </summary>
        public SkinnedMeshRenderer MainRenderer;

        /// <summary>
        /// Shown while the creature voice is silent; State_Playing switches to TalkMaterial while
        /// the sampled voice is loud, which makes a simple mouth flap.
        /// </summary>
        public Material IdleMaterial;
        public Material TalkMaterial;

        [Header("Entity Rig")] 
        public BoxCollider EntityHitbox;
        /// <summary>
        /// Enabled only when the entity is visible and in state 2 or 3, and antiCheatObj follows
        /// its enabled flag.
        /// </summary>
        public BoxCollider ScanNodeHitbox;
        /// <summary>
        /// A helper transform: it is pointed at the player with LookAt and only its yaw is copied
        /// to the body, so the entity turns without tilting.
        /// </summary>
        public Transform TurnCompass;

        /// <summary>
        /// Indexed by behaviour state 0 to 3; SwitchState reads the timers and counters of the new
        /// state from here.
        /// </summary>
        public StateInfo[] StateInfos;

        [Header("Audio Clips")]
        public AudioSource AudioSFX;

        [Header("Simon Says")]
        public AudioClip[] VoiceTargets;
        /// <summary>
        /// Set only to true, on the first haunt of a player whose name matches a VoiceTargets clip,
        /// so the special greeting plays at most once per instance.
        /// </summary>
        private bool IsSpecialTarget;
        /// <summary>
        /// Index of the last giggle clip, kept so GetRandomGiggle does not repeat it twice in a
        /// row.
        /// </summary>
        public int lastGiggle;
        public AudioClip AudioRight;
        public AudioClip AudioWrong;
        public AudioClip AudioStart;

        /// <summary>
        /// Copied to the target's position and rotation every Update while a target exists.
        /// </summary>
        public Transform PlayerFollower;

        public AudioSource MusicSource;
        /// <summary>
        /// The last clip is the rare song: PlayRandomMusicSync reaches it only through a 2% roll.
        /// </summary>
        public AudioClip[] MusicClips;

        /// <summary>
        /// The pool of Simon Says actions. Awake mirrors each entry's index and Weight into m_Infos
        /// for weighted picks.
        /// </summary>
        public SSActionInfo[] ActionInfos;

        /// <summary>
        /// Used with integer Random.Range, so x is inclusive and y exclusive: a base game has 3 to
        /// 6 actions.
        /// </summary>
        private Vector2Int SSActionCount = new Vector2Int(3, 7);
        /// <summary>
        /// Added to CurrentAdd after each game, which gives 1 or 2 extra actions for the next game.
        /// </summary>
        private Vector2Int SSActionAdd = new Vector2Int(1, 3);

        private int CurrentCount;
        /// <summary>
        /// Filled by StartPlaying with CurrentCount entries. Entries can be null when no valid
        /// action was left to pick, and SimonSaysGame skips those.
        /// </summary>
        private SSActionInfo[] CurrentActions;
        private int CurrentIndex;

        /// <summary>
        /// Grows after every StartPlaying and is not reset by this class, so successive games get
        /// longer. Example: 3..6 actions, then 4..8 after an add of 1.
        /// </summary>
        private int CurrentAdd;

        /// <summary>
        /// Cleared after the first game, so the tutorial line (audio index 0 of SS_START) plays
        /// once per instance.
        /// </summary>
        private bool PlayTutorial = true;

        private bool isSpeaking;
        /// <summary>
        /// Time before which State_Playing won't resample the voice, which limits mouth updates to
        /// one every 0.1 seconds.
        /// </summary>
        private float sampleTime;

        /// <summary>
        /// Hysteresis flag for the play state: the entity starts following the player beyond 8.6
        /// units and stops once within 5.
        /// </summary>
        private bool isDistanced;
        /// <summary>
        /// Becomes true after the first successful target pick, and that is the only pick that
        /// writes LastHauntedID.
        /// </summary>
        private bool hasPickedTarget;

        /// <summary>
        /// Index into allPlayerScripts of the last target; a requested re-pick drops that player to
        /// weight 1.
        /// </summary>
        private int lastTargetIndex = -1;

        /// <summary>
        /// One entry per ActionInfos element, built in Awake; never changed afterwards.
        /// </summary>
        private readonly List<WeightedInfo> m_Infos = new List<WeightedInfo>();
        /// <summary>
        /// Working copy of m_Infos. GetWeightedAction removes rejected entries from it so that each
        /// pick makes progress and ends.
        /// </summary>
        private readonly List<WeightedInfo> m_Candidates = new List<WeightedInfo>();

        /// <summary>
        /// Set only while an action's timed window runs, so ResetSimonSays can call OnEnd on an
        /// action that was cut short.
        /// </summary>
        private SSActionInfo currentAction;

        /// <summary>
        /// Static cache of decoded PCM samples per clip, shared by every instance. It is filled by
        /// PlayAudioAndWait for clips played on creatureVoice and read by State_Playing.
        /// </summary>
        private static Dictionary<AudioClip, float[]> AudioClipSampleData = new Dictionary<AudioClip, float[]>();

        public AudioClip GetRandomGiggle()
        {
            // Uses the active language's SS_GIGGLE token. If there is a single clip, (0 + 1) % 1
            // is still 0, so that clip repeats.
            var token = Lang.Get("SS_GIGGLE");
            var clips = token.Audio;
            var index = UnityEngine.Random.Range(0, clips.Length);
            // Avoids an immediate repeat by moving to the next clip. Example: with 3 clips and
            // lastGiggle 2, a draw of 2 becomes (2 + 1) % 3 = 0.
            if (index == lastGiggle)
                index = (index + 1) % clips.Length;
            lastGiggle = index;
            return clips[index];
        }

        private static AudioClip GetRandomClip(AudioClip[] clips)
        {
            return clips[UnityEngine.Random.Range(0, clips.Length)];
        }
        
        public void PlayRandomMusicSync(bool start = true)
        {
            // With 4 clips, rareSong is 3 and the normal draw is 0..2, because the integer Range
            // excludes its upper bound. In streamer mode Range(0, 0) yields 0.
            var rareSong = MusicClips.Length - 1;
            var songId = !start ? -1 : UnityEngine.Random.Range(0, Plugin.StreamerMode.Value ? 0 : rareSong);
            // A 2% roll swaps any started song for the rare one. A stop request (-1) is never
            // swapped.
            if (songId > -1 && UnityEngine.Random.Range(0, 100) < 2)
                songId = rareSong;
            // Plays locally and, when this instance is the owner, relays the index to every other
            // client.
            PlayMusicLocal(songId);
        }

        /// <summary>
        /// Owner-only ServerRpc. Called locally, it sends the index to the server if the caller
        /// owns the object; run on the server, it forwards the index to all clients.
        /// </summary>
        [ServerRpc]
        private void PlayMusicServerRpc(int index)
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            // Outside the server execution stage this is a local call: it sends the message, or
            // logs and stops when the caller is not the owner.
            if (__rpc_exec_stage != __RpcExecStage.Server)
            {
                if (networkManager.IsClient || networkManager.IsHost)
                {
                    if (OwnerClientId != networkManager.LocalClientId)
                    {
                        if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                            Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
                        return;
                    }
                    ServerRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter = this.__beginSendServerRpc(3736966122U, rpcParams, RpcDelivery.Reliable);
                    BytePacker.WriteValueBitPacked(bufferWriter, index);
                    this.__endSendServerRpc(ref bufferWriter, 3736966122U, rpcParams, RpcDelivery.Reliable);
                }
            }
            // Only the server-side run, set up by the receive handler, goes on to broadcast.
            if (__rpc_exec_stage != __RpcExecStage.Server
                || !networkManager.IsServer && !networkManager.IsHost)
                return;
            this.PlayMusicClientRpc(index);
        }

        /// <summary>
        /// ClientRpc. The server serializes and broadcasts the index, and the body then runs on
        /// each client that receives it.
        /// </summary>
        [ClientRpc]
        private void PlayMusicClientRpc(int index)
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Client)
            {
                if (networkManager.IsServer || networkManager.IsHost)
                {
                    ClientRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter = this.__beginSendClientRpc(1544376578U, rpcParams, RpcDelivery.Reliable);
                    BytePacker.WriteValueBitPacked(bufferWriter, index);
                    this.__endSendClientRpc(ref bufferWriter, 1544376578U, rpcParams, RpcDelivery.Reliable);
                }
            }
            if (__rpc_exec_stage != __RpcExecStage.Client || !networkManager.IsClient && !networkManager.IsHost)
                return;
            // The owner skips this because it already played the music locally before relaying.
            if (IsOwner)
                return;
            PlayMusicLocal(index);
        }

        /// <summary>
        /// An index of -1 stops the music and clears the song display. Passing sync false keeps a
        /// local stop, such as the one in ResetSimonSays, from being sent to the network.
        /// </summary>
        private void PlayMusicLocal(int index, bool sync = true)
        {
            Log.Info($"Playing music index: {index}");
            if (IsOwner && sync)
                PlayMusicServerRpc(index);
            // Streamer mode maps every normal song to clip 0 and leaves the rare last clip as it
            // is. Example: with 4 clips, index 2 becomes 0 and index 3 stays 3.
            if (Plugin.StreamerMode.Value)
                if (index > -1) index = (index < MusicClips.Length - 1) ? 0 : index;
            if(MusicSource.isPlaying) MusicSource.Stop();
            if (index < 0) {
                SSDisplayUI.SetSong(null, null);
                return;
            }
            var clip = MusicClips[index];
            // Loops only clips whose name contains "loop" in any letter case. The display strips
            // "_loop" from the shown title.
            MusicSource.loop = clip.name.Contains("loop", StringComparison.OrdinalIgnoreCase);
            MusicSource.clip = clip;
            MusicSource.Play();
            SSDisplayUI.SetSong(clip.name.Replace("_loop", string.Empty), MusicSource);
        }

        /// <summary>
        /// Weighted pick over the list. It returns -1 for an empty list. The draw is an integer in
        /// [0, sum), and the running total is compared with &lt;, so a weight of 0 is never picked.
        /// With weights {2, 3}, a draw of 0..1 picks index 0 and 2..4 picks index 1.
        /// </summary>
        public int GetWeightIndex(List<WeightedInfo> weights)
        {
            if (weights.Count == 0)
                return -1;
            
            // Sums the weight field of the entries; a negative weight would shrink the range.
            var sum = weights.Sum(a => a.weight);
            
            // If every weight is zero, sum is 0, Range(0,0) returns 0, and nothing is picked.
            var rand = UnityEngine.Random.Range(0, sum);
            // Running total of weights passed so far; index i is chosen when the draw first falls
            // below it.
            var passed = 0;
            for (var i = 0; i < weights.Count; i++)
            {
                passed += weights[i].weight;
                if (rand < passed)
                    return i;
            }

            // Reached when the sum is zero or when no running total exceeds the draw.
            return -1;
        }

        /// <summary>
        /// Draws actions by weight and drops each rejected candidate, so the loop ends after at
        /// most one try per entry. An action is rejected when IsValid fails, or when it is already
        /// in CurrentActions and disallows duplicates. Returns null when nothing is left.
        /// </summary>
        public SSActionInfo GetWeightedAction()
        {
            m_Candidates.Clear();
            m_Candidates.AddRange(m_Infos);
        
            SSActionInfo action;
            while (true)
            {
                var index = GetWeightIndex(m_Candidates);
                if (index < 0)
                    return null;

                action = ActionInfos[m_Candidates[index].index];

                if (!action.IsValid(this))
                {
                    m_Candidates.RemoveAt(index);
                    continue;
                }
                
                // CurrentActions is the array being filled by StartPlaying, so this compares
                // against actions picked earlier in the same game. Slots not filled yet are still
                // null.
                if (!action.AllowDuplicate && CurrentActions.Contains(action))
                {
                    m_Candidates.RemoveAt(index);
                    continue;
                }
                break;
            }
            return action;
        }

        /// <summary>
        /// Hides the Simon Says UI, stops music and ends any running action. It also destroys
        /// antiCheatObj, which Awake moved out of this hierarchy, so it would not be destroyed
        /// along with this object.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            SSDisplayUI.SetVisible(false);
            ResetSimonSays();
            if(antiCheatObj)
                UnityEngine.Object.Destroy(antiCheatObj);
        }

        /// <summary>
        /// Runs each owner frame in state 3. It faces the player while not walking, and flips
        /// between talk and idle materials from the creature voice's current sample.
        /// </summary>
        private void State_Playing()
        {
            if(!isDistanced)
                UpdateBodyRotation();
            var voiceActive = creatureVoice.isPlaying;
            // Works only for clips cached by PlayAudioAndWait. For an uncached clip, voiceActive
            // stays equal to isPlaying.
            if(voiceActive && AudioClipSampleData.ContainsKey(creatureVoice.clip))
            {
                // Returns before the material check while throttled, so the mouth holds its state
                // between samples.
                if (Time.time < sampleTime) return;
                // The cache stores interleaved channels, so timeSamples * channels is the first
                // channel of the current frame. The test abs(sample) * 100 > 0.1 means an
                // amplitude above 0.001.
                voiceActive = Mathf.Abs(AudioClipSampleData[creatureVoice.clip][creatureVoice.timeSamples * creatureVoice.clip.channels] * 100f) > 0.1f;
                sampleTime = Time.time + 0.1f;
            }
            if (isSpeaking != voiceActive)
            {
                isSpeaking = voiceActive;
                MainRenderer.sharedMaterial = isSpeaking ? TalkMaterial : IdleMaterial;
            }
        }

        /// <summary>
        /// Handle to the running SimonSaysGame, kept so StartPlaying and ResetSimonSays can stop
        /// it.
        /// </summary>
        private Coroutine SimonSaysCoroutine = null;

        /// <summary>
        /// Called by SwitchState on every state change and by OnDestroy. It stops the game
        /// coroutine, stops the music locally without syncing, and ends the current action.
        /// </summary>
        private void ResetSimonSays()
        {
            if (SimonSaysCoroutine != null)
                StopCoroutine(SimonSaysCoroutine);
            PlayMusicLocal(-1, false);
            if (currentAction != null)
            {
                currentAction.OnEnd(this);
                currentAction = null;
            }
        }

        /// <summary>
        /// Drops back to stalking, then kills the haunted player with cause Unknown.
        /// </summary>
        private void ActionFailed()
        {
            SwitchState(0, 0f);
            hauntingPlayer.KillPlayer(Vector3.zero, true, CauseOfDeath.Unknown, 1);
        }

        /// <summary>
        /// Runs one Simon Says game on the owner. Each action needs the player to obey only if the
        /// intro line was spoken: following orders must match playedIntro. A mismatch kills the
        /// player; otherwise the game ends after all actions, or early after an obeyed action with
        /// CanEndGame. The win path also spawns effect 0, returns to creeping with 10 extra seconds
        /// and asks the server for a new target.
        /// </summary>
        private IEnumerator SimonSaysGame()
        {
            var title = Lang.Get("SS_START");
            SSDisplayUI.SetText(title.Text, title.Info);
            if (PlayTutorial)
            {
                PlayTutorial = false;
                // Each yield waits for the clip length that PlayAudioAndWait returns. A null
                // return, from a missing clip, waits only one frame.
                yield return PlayLangAudioAndWait("SS_START", 0);
            }
            yield return PlayLangAudioAndWait("SS_START", 1);
            
            SSDisplayUI.SetVisible(false);
            
            var isFailed = false;
            for (var actionIndex = 0; actionIndex < CurrentCount; actionIndex++)
            {
                var action = CurrentActions[actionIndex];
                // Null slots come from GetWeightedAction finding no valid candidate, and actions
                // that became invalid since the list was built are skipped too.
                if(action == null || !action.IsValid(this))
                    continue;
                
                action.OnInit();
                
                yield return PlayAudioAndWait(AudioStart, source: creatureSFX);

                // The first action always gets the real intro. Later ones get it on a draw of
                // 31..99, about 69% of the time, unless ForceVoiceIntro demands it.
                var playedIntro = actionIndex == 0 || action.ForceVoiceIntro || UnityEngine.Random.Range(0, 100) > 30;

                // Without the intro, 40% of the time a fake intro is played to lure the player;
                // otherwise there is a silent pause of 0 to 1 seconds.
                if (playedIntro)
                    yield return PlayLangAudioAndWait("SS_INTRO");
                else if (UnityEngine.Random.Range(0, 100) < 40) yield return PlayLangAudioAndWait("SS_INTRO_FAKE");
                else yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));

                // With DisplayTime, the description starts empty because the countdown below
                // writes Help as a format string with the seconds left.
                SSDisplayUI.SetText(action.Message, action.DisplayTime ? string.Empty : action.Help);
                
                if (action.EmoteIndex > 0)
                    creatureAnimator.SetInteger("Emote", action.EmoteIndex);

                action.OnAwake(this);

                // The action's own voice line, followed by its Delay in seconds before the timed
                // window opens.
                yield return PlayLangAudioAndWait(action.LangKey, add: action.Delay);

                // Published before OnStart so that ResetSimonSays can end this action if a state
                // switch cuts it short.
                currentAction = action;
                action.OnStart(this);
                // endTime is the deadline: now plus the action's duration.
                var endTime = Time.time + action.Duration;
                // Starts at -1 so the first frame always refreshes the countdown text.
                var seconds = -1;
                do
                {
                    yield return null;
                    if(action.DisplayTime)
                    {
                        // Ping strength is min(seconds, 4) / 4 + 0.25. Example: 10 seconds left
                        // gives 1.25, 2 gives 0.75, 0 gives 0.25.
                        var secondsLeft = Mathf.FloorToInt(endTime - Time.time);
                        if (seconds != secondsLeft)
                        {
                            seconds = secondsLeft;
                            SSDisplayUI.SetDesc(string.Format(action.Help, seconds));
                            SSDisplayUI.Ping((Mathf.Min(secondsLeft,4)/4f)+0.25f);
                        }
                    }
                    
                } while (!(Time.time > endTime) && !action.OnUpdate(this) && hauntingPlayer.isPlayerControlled && !hauntingPlayer.isPlayerDead) ;
                
                // OnEnd reports whether the player did what the action asked; the window ends on
                // the deadline, when OnUpdate returns true, or when the player dies or loses
                // control.
                var followedOrders = action.OnEnd(this);
                currentAction = null;

                SSDisplayUI.SetVisible(false);
                creatureAnimator.SetInteger("Emote", 0);

                Logger.LogInfo("SS Action: " + action.name);
                Logger.LogInfo("Should Obey: " + playedIntro);
                Logger.LogInfo("Followed Orders: " + followedOrders);

                // Obeying without the intro fails, just as ignoring a real order does.
                if (followedOrders != playedIntro)
                {
                    isFailed = true;
                    
                    if (UnityEngine.Random.Range(0, 100) < 10)
                        yield return PlayAudioAndWait(GetRandomGiggle());
                    
                    yield return PlayLangAudioAndWait("SS_END_LOSER");
                    // An action-specific failure sound replaces AudioWrong when one is set,
                    // through Unity's object truth test.
                    yield return PlayAudioAndWait(action.AudioOverrideFailure ? action.AudioOverrideFailure : AudioWrong, source: creatureSFX);
                    ActionFailed();
                    break;
                }
                
                if (UnityEngine.Random.Range(0, 100) < 8)
                    yield return PlayAudioAndWait(GetRandomGiggle());
                // An action-specific success sound replaces AudioRight when one is set.
                yield return PlayAudioAndWait(action.AudioOverrideSuccess ? action.AudioOverrideSuccess : AudioRight, source: creatureSFX);

                // CanEndGame ends the game on this action only when the player obeyed it.
                if (followedOrders && action.CanEndGame)
                    break;
            }

            if (!isFailed)
                yield return PlayLangAudioAndWait("SS_END_WINNER");

            yield return PlayAudioAndWait(GetRandomGiggle());
            
            // Effect 0 is spawned only on this client, because sync defaults to false.
            SpawnEffectByIndex(transform.position, 0);
            SwitchState(1, 10f);
            
            Logger.LogInfo("Player won Simon Says event, requesting a new target.");
            RequestNewTargetServerRpc();
        }

        /// <summary>
        /// Builds the action list and starts the game coroutine on the owner. SwitchState(3) runs
        /// first, and it hides the entity and resets timers, before the entity is shown again.
        /// CurrentAdd grows after this game's count is fixed, so the increase applies to the next
        /// game.
        /// </summary>
        private void StartPlaying()
        {
            Logger.LogInfo("Let's play a little game");
            
            CurrentIndex = -1;
            CurrentCount = UnityEngine.Random.Range(SSActionCount.x, SSActionCount.y) + CurrentAdd;
            CurrentAdd += UnityEngine.Random.Range(SSActionAdd.x, SSActionAdd.y);
            CurrentActions = new SSActionInfo[CurrentCount];
            for (var i = 0; i < CurrentCount; i++)
                CurrentActions[i] = GetWeightedAction();
            SwitchState(3, 0f);
            // Visible in state 3 also turns the scan node on, because SetEnemyVisible enables it
            // for states above 1.
            SetEnemyVisible(true);
            SSDisplayUI.SetVisible(false);
            if (SimonSaysCoroutine != null)
                StopCoroutine(SimonSaysCoroutine);
            SimonSaysCoroutine = StartCoroutine(SimonSaysGame());

            // SetEnemyVisible just turned antiCheatObj on with the scan node, so it is switched
            // off again for the duration of the game.
            antiCheatObj.SetActive(false);
        }

        /// <summary>
        /// Plays a clip and returns a WaitForSeconds of its length plus add, or null for a null
        /// clip. Without an explicit source it uses creatureVoice and caches the clip's samples for
        /// State_Playing's mouth sync.
        /// </summary>
        private WaitForSeconds PlayAudioAndWait(AudioClip clip, float add = 0f, AudioSource source = null)
        {
            if (clip == null)
                return null;
            bool isCreatureClip = false;
            if (source == null)
            {
                source = creatureVoice;
                isCreatureClip = true;
            }
            if (source.isPlaying)
                source.Stop();
            source.clip = clip;
            if(isCreatureClip && !AudioClipSampleData.ContainsKey(clip))
            {
                // GetData fills samples * channels floats, interleaved, starting at offset 0.
                var samples = new float[clip.samples * clip.channels];
                clip.GetData(samples, 0);
                AudioClipSampleData.Add(clip, samples);
            }
            source.Play();

            return new WaitForSeconds(clip.length + add);
        }

        /// <summary>
        /// Resolves a localized voice line in the current language; a negative audioInd picks a
        /// random variant. The line is relayed over the network only when a clip exists, and the
        /// language key and index are sent so receivers play the same variant.
        /// </summary>
        private WaitForSeconds PlayLangAudioAndWait(string key, int audioInd = -1, float add = 0f, AudioSource source = null)
        {
            var token = Lang.Get(key);
            var language = token.Parent.Key;
            if (audioInd < 0) audioInd = token.GetRandomAudioIndex();
            var clip = token.GetAudio(audioInd);
            if (clip)
                PlayLangAudioServerRpc(language, key, audioInd);
            return PlayAudioAndWait(clip, add, source);
        }

        /// <summary>
        /// Owner-only ServerRpc with the same pattern as PlayMusicServerRpc. Each string is
        /// preceded by a presence flag, so null values survive the round trip.
        /// </summary>
        [ServerRpc]
        private void PlayLangAudioServerRpc(string lang, string key, int ind)
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Server)
            {
                if (networkManager.IsClient || networkManager.IsHost)
                {
                    if (OwnerClientId != networkManager.LocalClientId)
                    {
                        if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                            Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
                        return;
                    }
                    ServerRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter = this.__beginSendServerRpc(1118763606U, rpcParams, RpcDelivery.Reliable);
                    bool flag1 = lang != null;
                    bufferWriter.WriteValueSafe(in flag1);
                    if (flag1)
                        bufferWriter.WriteValueSafe(lang, false);
                    bool flag2 = key != null;
                    bufferWriter.WriteValueSafe(in flag2);
                    if (flag2)
                        bufferWriter.WriteValueSafe(key, false);
                    BytePacker.WriteValueBitPacked(bufferWriter, ind);
                    this.__endSendServerRpc(ref bufferWriter, 1118763606U, rpcParams, RpcDelivery.Reliable);
                }
            }
            if (__rpc_exec_stage != __RpcExecStage.Server
                || !networkManager.IsServer && !networkManager.IsHost)
                return;
            this.PlayLangAudioClientRpc(lang, key, ind);
        }

        /// <summary>
        /// ClientRpc that replays the owner's voice line. Non-owners hear it only when they are
        /// dead and spectating, and the spectated player is the target or within 10 units of the
        /// target.
        /// </summary>
        [ClientRpc]
        private void PlayLangAudioClientRpc(string lang, string key, int ind)
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Client)
            {
                if (networkManager.IsServer || networkManager.IsHost)
                {
                    ClientRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter = this.__beginSendClientRpc(788754222U, rpcParams, RpcDelivery.Reliable);
                    bool flag1 = lang != null;
                    bufferWriter.WriteValueSafe(in flag1);
                    if (flag1)
                        bufferWriter.WriteValueSafe(lang, false);
                    bool flag2 = key != null;
                    bufferWriter.WriteValueSafe(in flag2);
                    if (flag2)
                        bufferWriter.WriteValueSafe(key, false);
                    BytePacker.WriteValueBitPacked(bufferWriter, ind);
                    this.__endSendClientRpc(ref bufferWriter, 788754222U, rpcParams, RpcDelivery.Reliable);
                }
            }
            if (__rpc_exec_stage != __RpcExecStage.Client || !networkManager.IsClient && !networkManager.IsHost)
                return;
            if (IsOwner)
                return;
            var localPlayer = GameNetworkManager.Instance.localPlayerController;
            // Living players who are not the target never get here, so the voice line is private
            // to the target and nearby spectators.
            if (localPlayer != null && localPlayer.isPlayerDead &&
                localPlayer.hasBegunSpectating && localPlayer.spectatedPlayerScript)
            {
                if (localPlayer.spectatedPlayerScript != hauntingPlayer && 
                    Vector3.Distance(localPlayer.spectatedPlayerScript.transform.position,
                        hauntingPlayer.transform.position) >= 10f)
                    return;
                // Looked up by the sender's language rather than the local one, so the same clip
                // is found.
                var clip = Lang.Get(lang, key).GetAudio(ind);
                if (!clip)
                    return;
                PlayAudioAndWait(clip);
            }
        }

        /// <summary>
        /// Enforces one active instance, sets up the shared logger and mirrors every action into
        /// m_Infos with its index and weight. CurrentActions starts empty so Contains checks are
        /// valid before the first game. antiCheatObj is moved to the scene root with an identity
        /// transform and hidden.
        /// </summary>
        private void Awake()
        {
            if (Instance)
            {
                this.gameObject.SetActive(false);
                return;
            }
            Instance = this;

            if (Logger == null)
            {
                Logger = new ManualLogSource("FootballAI");
                BepInEx.Logging.Logger.Sources.Add(Logger);
            }
            
            Logger.LogInfo("Football says hi!");
            for (var i = 0; i < ActionInfos.Length; i++)
            {
                var action = ActionInfos[i];
                // Called once per action, for the first live instance only, because later
                // instances return above.
                action.InitActionListener();
                m_Infos.Add(new WeightedInfo() { index= i, weight= action.Weight });
            }
            CurrentActions = new SSActionInfo[0];

            antiCheatObj.transform.parent = null;
            antiCheatObj.transform.position = Vector3.zero;
            antiCheatObj.transform.rotation = Quaternion.identity;
            antiCheatObj.transform.localScale = Vector3.one;
            antiCheatObj.SetActive(false);
        }

        /// <summary>
        /// Owner-only ServerRpc with no arguments. The server answers by picking a new target with
        /// requested set to true.
        /// </summary>
        [ServerRpc]
        private void RequestNewTargetServerRpc()
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Server)
            {
                if (networkManager.IsClient || networkManager.IsHost)
                {
                    if (OwnerClientId != networkManager.LocalClientId)
                    {
                        if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                            Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
                        return;
                    }
                    ServerRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter =
                        this.__beginSendServerRpc(2987807880U, rpcParams, RpcDelivery.Reliable);
                    this.__endSendServerRpc(ref bufferWriter, 2987807880U, rpcParams, RpcDelivery.Reliable);
                }
            }

            if (__rpc_exec_stage != __RpcExecStage.Server
                || !networkManager.IsServer && !networkManager.IsHost)
                return;
            Logger.LogInfo("Football wants a new target to play with.");
            SetNewTargetOnServer(true);
        }

        /// <summary>
        /// Unscaled time before which SetNewTargetOnServer ignores calls; each pick pushes it 10
        /// seconds ahead.
        /// </summary>
        private float lastTargetRequestServer;

        /// <summary>
        /// Copied from the server's flag in SyncNewTargetClientRpc; CheckHauntingLocal uses it to
        /// jump straight to creeping after a requested re-pick.
        /// </summary>
        private bool lastTargetWasRequested;

        /// <summary>
        /// Coroutine that waits for Start when a target arrives before initialization; it is
        /// cleared once CheckHauntingLocal has run.
        /// </summary>
        private UnityEngine.Coroutine waitForInitCr;
        
        /// <summary>
        /// Server only, and rate-limited to one pick per 10 unscaled seconds. Weights start at 0
        /// for dead or uncontrolled players. A living PlayerSpawnedBy takes weight 100 and everyone
        /// else 0. Otherwise the base is 100, plus 20 outside the ship room, plus 20 inside the
        /// facility, plus 50 for one fixed username; the previous target drops to 1. Example: a
        /// player in the ship has 100, one in the facility has 140, so the second is picked with
        /// probability 140/240.
        /// </summary>
        private void SetNewTargetOnServer(bool requested)
        {
            if (!IsServer || Time.unscaledTime < lastTargetRequestServer)
                return;
            
            Logger.LogInfo("Requesting new target.");
            
            // Seeded from the map seed plus 304, so every machine with the same seed gets the same
            // sequence.
            if (entityRandom == null)
                entityRandom = new System.Random(StartOfRound.Instance.randomMapSeed + 304);

            var highestInsanity = 0f;
            var highestTurnAmount = 0;
            var allPlayerStats = StartOfRound.Instance.gameStats.allPlayerStats;
            var allPlayerScripts = StartOfRound.Instance.allPlayerScripts;

            var playerCount = Mathf.Min(allPlayerStats.Length, allPlayerScripts.Length);
            for (var i = 0; i < playerCount; i++)
            {
                if (allPlayerStats[i].turnAmount > highestTurnAmount)
                    highestTurnAmount = allPlayerStats[i].turnAmount;
                if (allPlayerScripts[i].insanityLevel > highestInsanity)
                    highestInsanity = allPlayerScripts[i].insanityLevel;
            }

            var weights = new int[playerCount];
            for (var i = 0; i < playerCount; i++)
            {
                var playerController = allPlayerScripts[i];

                if(!playerController.isPlayerControlled || playerController.isPlayerDead)
                {
                    weights[i] = 0;
                    continue;
                }

                // If spawned by a player, make ONLY that player the target of the entity.
                if (PlayerSpawnedBy && PlayerSpawnedBy.isPlayerControlled && !PlayerSpawnedBy.isPlayerDead)
                {
                    // Checked per player, so when the spawner is alive and controlled, the spawner
                    // alone gets weight 100 and every other player 0.
                    weights[i] = PlayerSpawnedBy == playerController ? 100 : 0;
                    continue;
                }

                weights[i] += 100;

                if (!playerController.isInHangarShipRoom)
                    weights[i] += 20;
                if (playerController.isInsideFactory)
                    weights[i] += 20;
                if (playerController.playerUsername.Equals("SamplePlayer", StringComparison.OrdinalIgnoreCase))
                    weights[i] += 50;
                
                // A normal pick avoids the player matched by LastHauntedID, while a requested pick
                // avoids the last target by array index. Both keep weight 1 instead of 0, so the
                // player can still be chosen if no one else is left.
                if (!requested && LastHauntedID == (int)playerController.playerClientId)
                    weights[i] = 1;
                if (requested && lastTargetIndex == i) {
                    weights[i] = 1;
                    Logger.LogMessage("Ignoring last target: " + lastTargetIndex);
                }
            }

            // If every weight is 0, this falls back to index 0, and the loop below then moves a
            // dead pick to the first living player.
            var index = GetRandomIndexFromWeights(weights);
            hauntingPlayer = allPlayerScripts[index];
            if (hauntingPlayer.isPlayerDead)
            {
                for (var i = 0; i < allPlayerScripts.Length; i++)
                {
                    if (allPlayerScripts[i].isPlayerDead) continue;
                    hauntingPlayer = allPlayerScripts[i];
                    index = i;
                    break;
                }
            }
            
            Logger.LogInfo("New target: " + (hauntingPlayer)?.ToString());
            
            // The broadcast, lastTargetIndex and LastHauntedID are updated only for a controlled
            // target. The rate limit and the clearing of PlayerSpawnedBy below happen either way,
            // so the spawner bias applies to one pick only.
            if (hauntingPlayer.isPlayerControlled)
            {
                lastTargetIndex = index;
                SyncNewTargetClientRpc((int)hauntingPlayer.playerClientId, requested);
                if(!hasPickedTarget)
                {
                    LastHauntedID = index;
                    hasPickedTarget = true;
                }
            }
            PlayerSpawnedBy = null;
            lastTargetRequestServer = Time.unscaledTime + 10f;
        }

        public PlayerControllerB PlayerSpawnedBy { get; set; }

        /// <summary>
        /// Runs on every client, the host included. It stores the target, gives ownership to the
        /// target's client and sets up local haunting. If Start has not run yet, the setup waits in
        /// CheckAfterInit.
        /// </summary>
        [ClientRpc]
        private void SyncNewTargetClientRpc(int id, bool isReq)
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Client)
            {
                if (networkManager.IsServer || networkManager.IsHost)
                {
                    ClientRpcParams rpcParams = default;
                    var bufferWriter =
                        this.__beginSendClientRpc(118545674U, rpcParams, RpcDelivery.Reliable);
                    BytePacker.WriteValueBitPacked(bufferWriter, id);
                    bufferWriter.WriteValueSafe(in isReq);
                    this.__endSendClientRpc(ref bufferWriter, 118545674U, rpcParams, RpcDelivery.Reliable);
                }
            }

            if (__rpc_exec_stage != __RpcExecStage.Client
                || !networkManager.IsClient && !networkManager.IsHost)
                return;

            lastTargetWasRequested = isReq;
            Logger.LogInfo("Received target from server: " + id);
            var targetPlayer = StartOfRound.Instance.allPlayerScripts[id];
            hauntingPlayer = targetPlayer;
            // Ownership moves to the target's machine, which then runs Update's state machine and
            // sends the owner-only ServerRpcs.
            ChangeOwnershipOfEnemy(targetPlayer.actualClientId);
            if (!IsInitialized && waitForInitCr == null)
            {
                Logger.LogInfo("Not initialized");
                waitForInitCr = StartCoroutine(CheckAfterInit());
                return;
            }
            CheckHauntingLocal();
        }

        private IEnumerator CheckAfterInit()
        {
            while (!IsInitialized)
                yield return null;
            CheckHauntingLocal();
            waitForInitCr = null;
        }

        /// <summary>
        /// Recomputes whether this machine hosts the target, hides the entity, hands AI calculation
        /// to the target's client and restarts at stalking. On the target's client it may play a
        /// special greeting, and after a requested re-pick it jumps to creeping, with a 30 second
        /// delay if this client was also the previous target.
        /// </summary>
        private void CheckHauntingLocal()
        {
            hauntingLocalPlayer = GameNetworkManager.Instance.localPlayerController == hauntingPlayer;
            SetEnemyVisible(false);
            SetClientCalculatingAI(hauntingLocalPlayer);
            SwitchState(0, 0f);
            if (hauntingPlayer)
            {
                if (hauntingLocalPlayer)
                {
                    var username = hauntingPlayer.playerUsername;
                    Logger.LogInfo("Haunting local player: " + username);
                    var isSpecial = VoiceTargets.Any(v => v.name.StartsWith(username, StringComparison.OrdinalIgnoreCase));
                    if (IsSpecialTarget != isSpecial && isSpecial)
                    {
                        IsSpecialTarget = isSpecial;
                        Logger.LogInfo("Is special target: " + IsSpecialTarget);
                        // Picks among the clips whose names start with the username. Example: if
                        // clips 2, 3 and 4 match, minSp is 2, maxSp is 5, and Range(2, 5) draws 2,
                        // 3 or 4.
                        var minSp = Mathf.Clamp(Array.FindIndex(VoiceTargets, v => v.name.StartsWith(username, StringComparison.OrdinalIgnoreCase)), 0, VoiceTargets.Length - 1);
                        var maxSp = Mathf.Clamp(Array.FindLastIndex(VoiceTargets, v => v.name.StartsWith(username, StringComparison.OrdinalIgnoreCase)) + 1, minSp, VoiceTargets.Length);
                        creatureVoice.PlayOneShot(VoiceTargets[UnityEngine.Random.Range(minSp, maxSp)]);
                    }
                    if(lastTargetWasRequested)
                    {
                        Logger.LogInfo("Haunting local was requested!");
                        SwitchState(1, wasHauntedLast ? 30: 0);
                    }
                }
                else
                    Logger.LogInfo("Haunting remote player: " + hauntingPlayer.playerUsername);
            }
            // Remembered so the next requested haunt of the same player waits 30 seconds before
            // creeping.
            wasHauntedLast = hauntingLocalPlayer;
        }

        /// <summary>
        /// Integer weighted pick like GetWeightIndex, but it returns 0 instead of -1 when nothing
        /// is chosen, for example when every weight is 0.
        /// </summary>
        private static int GetRandomIndexFromWeights(int[] weights)
        {
            var sum = weights.Sum();
            var rand = UnityEngine.Random.Range(0, sum);
            var passed = 0;
            for (var i = 0; i < weights.Length; i++)
            {
                passed += weights[i];
                if (rand < passed)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// The player being haunted; set on the server by SetNewTargetOnServer and on clients by
        /// SyncNewTargetClientRpc.
        /// </summary>
        public PlayerControllerB hauntingPlayer;

        /// <summary>
        /// True on the client whose local player is the target; it controls collisions and AI
        /// calculation.
        /// </summary>
        private bool hauntingLocalPlayer;

        /// <summary>
        /// Follows hauntingLocalPlayer in DoAIInterval, but stays false while the target is dead.
        /// </summary>
        private bool isHauntingLocal;

        private bool wasHauntedLast;
        
        /// <summary>
        /// Sightings left before stalking escalates to the next state; reloaded from StateInfo on
        /// each switch.
        /// </summary>
        private int stateActionCounter;
        /// <summary>
        /// Compared with Time.time as the deadline of the current phase; setting it to 0 ends the
        /// phase on the next check.
        /// </summary>
        private float stateActionTimer;
        /// <summary>
        /// In stalking, the distance within which a player who has seen the entity makes it vanish;
        /// in chasing, the deadline for the next relocation check.
        /// </summary>
        private float stateActionTimeout;

        private bool seenByPlayer;
        /// <summary>
        /// True while the entity stands at a haunt position waiting to be seen; false while it is
        /// hidden and waiting to reappear.
        /// </summary>
        private bool stateBusy;
        /// <summary>
        /// Set by TryFindingHauntPosition when no spot was found; stalking then waits a retry
        /// interval.
        /// </summary>
        private bool stareFailed;

        private int totalTimesSeen;

        private float stateStartTime;

        /// <summary>
        /// Seconds since the last SwitchState.
        /// </summary>
        private float stateTime => Time.time - stateStartTime;

        private StateInfo currentStateInfo;

        private const float playerFOV = 60f;
        private float currentAgentSpeed;
        private float relocateTimer;

        private System.Random entityRandom;

        public GameObject antiCheatObj;

        /// <summary>
        /// Raises a ground position by the height of the eye above the body root. Example: eye at y
        /// 2.1 and root at y 0.3 add 1.8.
        /// </summary>
        private Vector3 GetEyeLevelPos(Vector3 pos)
        {
            return pos + Vector3.up * Mathf.Abs(eye.position.y - transform.position.y);
        }

        public GameObject[] EffectPrefabs;

        /// <summary>
        /// Cached across instances and fetched again when Unity's null check reports them
        /// destroyed.
        /// </summary>
        private static EntranceTeleport EntranceTP_Outside;
        private static EntranceTeleport EntranceTP_Inside;

        /// <summary>
        /// Visible only when a linecast from the target's camera hits no collider or room geometry
        /// and the game's line-of-sight test within field, range and proximity also passes.
        /// </summary>
        private bool PlayerCanSeePoint(Vector3 point, bool getEyeLevel = false, int range = 100, float proximity = 1f, float field = playerFOV)
        {
            if (getEyeLevel)
                point = GetEyeLevelPos(point);
            var seeLine = !Physics.Linecast(hauntingPlayer.gameplayCamera.transform.position, point, StartOfRound.Instance.collidersAndRoomMask);
            return seeLine && hauntingPlayer.HasLineOfSightToPosition(point, field, range, proximity);
        }

        private bool PlayerCanSeeTransform(Transform tran)
        {
            return PlayerCanSeePoint(tran.position, field: playerFOV);
        }

        /// <summary>
        /// Both the eye and at least one of VisiblePoints must be in view.
        /// </summary>
        private bool PlayerCanSeeEntity()
        {
            return PlayerCanSeeTransform(eye) && VisiblePoints.Any(PlayerCanSeeTransform);
        }

        /// <summary>
        /// Alternates between a hidden wait and a visible stare. When the timer expires while
        /// hidden, it finds a haunt position and shows itself. While shown, it vanishes when the
        /// timer expires or when the player gets too close. Each sighting counts down
        /// stateActionCounter, and at zero the state moves up by one. Creeping uses the same logic
        /// with higher odds of spots behind the player, light flickers and random sampling.
        /// </summary>
        private void State_Stalking(bool isCreeping = false)
        {
            var time = Time.time;
            if (stateBusy)
            {
                UpdateBodyRotation();
                // A sighting counts once per appearance: it restarts the timer with a staring time
                // and sets the vanish distance from the StateInfo range.
                if(!seenByPlayer && PlayerCanSeeEntity())
                {
                    seenByPlayer = true;
                    hauntingPlayer.JumpToFearLevel(0.3f);
                    stateActionTimer = currentStateInfo.GetStaring();
                    stateActionTimeout = currentStateInfo.GetRange();
                    currentStateInfo.PlayRandomVanishClip(AudioSFX, true, false);
                    ++totalTimesSeen;
                    if (UnityEngine.Random.Range(0, 100) < 40)
                        creatureVoice.PlayOneShot(GetRandomGiggle());
                }
                var distance = Vector3.Distance(hauntingPlayer.transform.position, transform.position);
                // A player who has seen the entity and comes within the vanish distance, or any
                // approach inside MinRange, makes it vanish on the next check.
                if ((seenByPlayer && distance < stateActionTimeout) || distance < currentStateInfo.MinRange)
                {
                    stateActionTimer = 0f;
                }
            }
            if (time > stateActionTimer)
            {
                if (stateBusy)
                {
                    // The next wait is the normal interval after a sighting, or the shorter retry
                    // when the player never looked.
                    stateActionTimer = seenByPlayer ? currentStateInfo.GetInterval() : currentStateInfo.GetRetry();
                    stateBusy = false;
                    if (seenByPlayer)
                    {
                        if (--stateActionCounter <= 0)
                        {
                            if (UnityEngine.Random.Range(0, 100) < 80) {
                                // The RPC makes the other clients flicker; the owner skips its own
                                // relay, so it flickers the lights locally.
                                MessWithLightsServerRpc();
                                RoundManager.Instance.FlickerLights(true, true);
                            }
                            // Stalking (0) moves to creeping (1), and creeping moves to chasing
                            // (2).
                            SwitchState(currentBehaviourStateIndex + 1, 0f);
                            hauntingPlayer.JumpToFearLevel(1f);
                            return;
                        }
                    }
                    SetEnemyVisible(false);
                    if (seenByPlayer)
                    {
                        if (UnityEngine.Random.Range(0, 100) < (isCreeping ? 40 : 15))
                        {
                            RoundManager.Instance.FlickerLights(true, true);
                            MessWithLightsServerRpc();
                        }
                    }
                    return;
                }
                // Behind-player spots are tried 50% of the time when creeping and 5% when
                // stalking. Random direction sampling runs on 40% or 25% of tries, with 3 to 5
                // samples, because the integer Range(3, 6) excludes 6.
                TryFindingHauntPosition(true, true, 
                    (UnityEngine.Random.Range(0, 100) < (isCreeping ? 50 : 5)), 
                    UnityEngine.Random.Range(0, 100) < (isCreeping ? 40 : 25) ? UnityEngine.Random.Range(3, 6) : 0,
                    true);
                seenByPlayer = false;
                if (stareFailed)
                {
                    stateActionTimer = currentStateInfo.GetRetry();
                    return;
                }
                stateBusy = true;
                stateActionTimer = currentStateInfo.GetStalking();

                // Faces the player right after appearing; later frames keep facing through
                // UpdateBodyRotation.
                TurnCompass.LookAt(hauntingPlayer.transform.position);
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, TurnCompass.eulerAngles.y, transform.eulerAngles.z);
            }
        }

        private void State_Creeping()
        {
            State_Stalking(true);
        }

        /// <summary>
        /// Shared out-parameter for NavMesh sampling, also passed to RoundManager lookups.
        /// </summary>
        private NavMeshHit navHit;

        /// <summary>
        /// Set at the end of Start; SyncNewTargetClientRpc defers setup until it is true.
        /// </summary>
        private bool IsInitialized;

        /// <summary>
        /// Chases until the timer from SwitchState expires or the player is more than 100 units
        /// away, then returns to creeping. Every stalking interval it checks whether the player is
        /// over 30 units away or navigation has been stuck more than 8 seconds. If the player can't
        /// see it, or it is stuck, it warps to a new haunt position without staring.
        /// </summary>
        private void State_Chasing()
        {
            var time = Time.time;
            var realDistance = Vector3.Distance(transform.position, hauntingPlayer.transform.position);
            if (time > stateActionTimer || realDistance > 100)
            {
                currentStateInfo.PlayRandomVanishClip(AudioSFX, true, false);
                SwitchState(1, 0f);
                return;
            }
            if (time > stateActionTimeout)
            {
                // navTimeout is 10 seconds after the stuck flag changed, so Time.time + 2 >
                // navTimeout means more than 8 seconds stuck.
                if (realDistance > 30f || (isNavStuck && Time.time + 2f > navTimeout))
                {
                    if (!hauntingPlayer.HasLineOfSightToPosition(eye.position, 70f, 100, 2f) || isNavStuck)
                    {
                        var pos = Vector3.zero;
                        // pos is still zero here, so this reduces to distance over 8 units or
                        // stuck. Stuck searches add behind-player spots and 6 random samples.
                        if (pos == Vector3.zero && realDistance > 8 || isNavStuck)
                            pos = TryFindingHauntPosition(false, false, isNavStuck, isNavStuck ? 6 : 0);
                        if (pos != Vector3.zero)
                            agent.Warp(RoundManager.Instance.GetNavMeshPosition(pos, navHit, 5f));
                    }
                    stateActionTimeout = currentStateInfo.GetStalking();
                }
            }
        }

        /// <summary>
        /// In state 3 it follows the player only while they are far. Over 32 units, at most once a
        /// second, it warps behind the player and forces following. Speed is AgentSpeed when
        /// chasing, 1.5 times that while following in play, and 0 otherwise; the Walk animation
        /// follows the speed.
        /// </summary>
        private void UpdateAgentSpeed()
        {
            if (currentBehaviourStateIndex == 3)
            {
                var realDistance = Vector3.Distance(hauntingPlayer.transform.position, transform.position);
                // The threshold drops to 5 once following, so a player between 5 and 8.6 units
                // keeps it walking.
                var farAway = realDistance > (isDistanced ? 5f : 8.6f);
                if (realDistance > 32f && relocateTimer < Time.time)
                {
                    relocateTimer = Time.time + 1f;
                    TryFindingHauntPosition(true, false, true, 6, false);
                    isDistanced = false;
                    farAway = true;
                }

                if (isDistanced != farAway)
                {
                    isDistanced = farAway; 
                    if (isDistanced)
                    {
                        SetMovingTowardsTargetPlayer(hauntingPlayer);
                    }
                    else
                    {
                        // Aims at its own position so the agent stops in place.
                        SetDestinationToPosition(transform.position);
                    }

                    movingTowardsTargetPlayer = isDistanced;
                    moveTowardsDestination = isDistanced;
                }
            }
            currentAgentSpeed = currentBehaviourStateIndex == 2 ? AgentSpeed :
                currentBehaviourStateIndex == 3 && isDistanced ? AgentSpeed*1.5f : 0f;
            agent.speed = currentAgentSpeed;
            creatureAnimator.SetBool("Walk", currentAgentSpeed > float.Epsilon);
        }

        /// <summary>
        /// Restarts the timers, counter and visibility of a state from its StateInfo, ends any
        /// Simon Says game and stops voice and SFX. Only state 2 is visible, and entering it starts
        /// the chase toward the target with a vanish sound and full fear. The add value pushes the
        /// first deadline later.
        /// </summary>
        private void SwitchState(int index, float add = 0f)
        {
            Logger.LogInfo("Switching State Index: " + index + " | Add: " + add);
            
            currentStateInfo = StateInfos[index];

            // Runs before the state index changes, so a running game and action end before the new
            // state starts.
            ResetSimonSays();
            
            SwitchToBehaviourStateOnLocalClient(index);
            var isVisible = index == 2;
            stateActionTimer = currentStateInfo.GetInterval() + add;
            stateActionCounter = currentStateInfo.GetCounter();
            stateBusy = false;
            // currentBehaviourStateIndex is already updated, so the scan node check inside uses
            // the new state.
            SetEnemyVisible(isVisible);

            MainRenderer.enabled = true;
            MainRenderer.sharedMaterial = IdleMaterial;
            isSpeaking = false;
    
            creatureVoice.Stop();
            creatureSFX.Stop();

            if (isVisible)
            {
                stateActionTimeout = currentStateInfo.GetStalking();
                SetMovingTowardsTargetPlayer(hauntingPlayer);
                currentStateInfo.PlayRandomVanishClip(AudioSFX, true, false);
                hauntingPlayer.JumpToFearLevel(1f);
            }
            
            movingTowardsTargetPlayer = isVisible;
            moveTowardsDestination = isVisible;
            isNavStuck = false;
            navTimeout = 0f;
            isDistanced = false;
            stateStartTime = Time.time;

            UpdateAgentSpeed();
            
            SSDisplayUI.SetVisible(false);
            creatureAnimator.SetInteger("Emote", 0);
        }

        private void UpdateBodyRotation()
        {
            TurnCompass.LookAt(hauntingPlayer.transform);
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, TurnCompass.eulerAngles.y, transform.eulerAngles.z);
        }

        /// <summary>
        /// Exits early when the entity or every player is dead. The owner resets to stalking when
        /// the target dies, loses control or is caught in an animation. The server picks a new
        /// target when none is usable. Non-owners stay hidden, an owner that is not the target
        /// hands ownership to the target's client, and only the target's client runs the state
        /// handlers.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (isEnemyDead || StartOfRound.Instance.allPlayersDead)
            {
                if (lastVisibility)
                    SetEnemyVisible(false);
                return;
            }

            if (IsOwner && currentBehaviourStateIndex > 0 && hauntingPlayer)
            {
                if (hauntingPlayer.isPlayerDead || !hauntingPlayer.isPlayerControlled || hauntingPlayer.inAnimationWithEnemy)
                    SwitchState(0);
            }

            if (IsServer)
                if (!hauntingPlayer || !hauntingPlayer.isPlayerControlled)
                {
                    SetNewTargetOnServer(false);
                    return;
                }
            if (hauntingPlayer != null)
            {
                PlayerFollower.position = hauntingPlayer.transform.position;
                PlayerFollower.rotation = hauntingPlayer.transform.rotation;
            }

            if (!IsOwner)
            {
                // Clients that are not the owner never show the entity, so only the target sees
                // it.
                if (lastVisibility)
                    SetEnemyVisible(false);
                return;
            }

            if (GameNetworkManager.Instance.localPlayerController != hauntingPlayer)
            {
                if (hauntingPlayer)
                    this.ChangeOwnershipOfEnemy(hauntingPlayer.actualClientId);
                return;
            }


            switch (currentBehaviourStateIndex)
            {
                case 0:
                    State_Stalking(false);
                    break;
                case 1:
                    State_Creeping();
                    break;
                case 2:
                    State_Chasing();
                    break;
                case 3:
                    State_Playing();
                    break;
                default:
                    Logger.LogError("Unregistered state: " + currentBehaviourStateIndex);
                    break;
            }
        }

        private Vector3 currentPoint;
        
        /// <summary>
        /// Initializes level randomness if RoundManager has not, caches outside AI nodes for haunt
        /// searches and marks the instance initialized before the server's first target pick. The
        /// base renderer arrays are replaced with empty ones.
        /// </summary>
        public override void Start()
        {
            Logger.LogInfo("Starting");
            base.Start();

            if(!RoundManager.Instance.hasInitializedLevelRandomSeed)
                RoundManager.Instance.InitializeRandomNumberGenerators();

            outsideNodes = GameObject.FindGameObjectsWithTag("OutsideAINode");

            SetEnemyVisible(false);
            
            IsInitialized = true;

            if (IsServer)
                SetNewTargetOnServer(false);
            Logger.LogInfo("Has Started");
            skinnedMeshRenderers = new SkinnedMeshRenderer[0];
            meshRenderers = new MeshRenderer[0];
        }

        /// <summary>
        /// Nodes used by TryFindingHauntPosition when the target is outside the facility.
        /// </summary>
        private GameObject[] outsideNodes;

        private bool isNavStuck;

        /// <summary>
        /// Time ten seconds after isNavStuck last changed; after it passes, the stuck flag is
        /// cleared.
        /// </summary>
        private float navTimeout;
        
        /// <summary>
        /// Called by the base AI loop on the client calculating AI. It flags the path as stuck when
        /// it is incomplete or ends more than 1 unit from the destination, and clears the flag ten
        /// seconds after it last changed. It then syncs position and updates speed.
        /// </summary>
        public override void DoAIInterval()
        {
            if (moveTowardsDestination)
            {
                agent.SetDestination(destination);
                var isStuck = agent.pathStatus != NavMeshPathStatus.PathComplete ||
                           Vector3.Distance(destination, agent.pathEndPosition) > 1f;
                if (isNavStuck != isStuck)
                {
                    isNavStuck = isStuck;
                    navTimeout = Time.time + 10f;
                }

                if (isNavStuck && Time.time > navTimeout)
                {
                    isNavStuck = false;
                    navTimeout = 0f;
                }
            }
            SyncPositionToClients();

            if (hauntingLocalPlayer != isHauntingLocal)
            {
                isHauntingLocal = hauntingLocalPlayer && hauntingPlayer != null && !hauntingPlayer.isPlayerDead;
                if (isHauntingLocal)
                {
                    Logger.LogInfo("Is Haunting Local");
                }
            }

            UpdateAgentSpeed();
        }

        /// <summary>
        /// Only the target's client reacts: touching the entity while it chases starts Simon Says,
        /// and touching it while it stares makes it vanish at once.
        /// </summary>
        public override void OnCollideWithPlayer(Collider other)
        {
            if (!hauntingLocalPlayer)
                return;
            var player = base.MeetsStandardPlayerCollisionConditions(other, false, true);
            if (player == null)
                return;
            if (player == hauntingPlayer)
            {
                if (currentBehaviourStateIndex == 2)
                {
                    StartPlaying();
                }
                else if (stateBusy)
                    stateActionTimer = 0f;
            }
        }

        // Prevent the base implementation from making the entity mesh visible.
        public override void EnableEnemyMesh(bool enable, bool overrideDoNotSet = false)
        {
        }

        /// <summary>
        /// Applies visibility to renderer, layer and hitbox together. The scan node and
        /// antiCheatObj appear only in states 2 and 3, so a hidden entity and an early-state stare
        /// can't be scanned.
        /// </summary>
        private void SetEnemyVisible(bool enable)
        {
            MainRenderer.gameObject.SetActive(enable);
            MainRenderer.gameObject.layer = enable ? 19 : 23;
            MainRenderer.enabled = enable;
            EntityHitbox.enabled = enable;
            ScanNodeHitbox.enabled = enable && currentBehaviourStateIndex > 1;
            antiCheatObj.SetActive(ScanNodeHitbox.enabled);
            if(lastVisibility != enable && enable)
                Logger.LogInfo("I am now visible");
            lastVisibility = enable;
        }

        private bool lastVisibility;

        /// <summary>
        /// Warps to a random NavMesh point within 1 unit of the spot, stops the agent there and
        /// shows the entity.
        /// </summary>
        private void SetHauntStarePosition(Vector3 newPosition)
        {
            stareFailed = false;
            agent.Warp(RoundManager.Instance.GetRandomNavMeshPositionInRadiusSpherical(newPosition, 1f, navHit));
            moveTowardsDestination = false;
            destination = transform.position;
            agent.SetDestination(destination);
            agent.speed = 0f;
            SetEnemyVisible(true);
        }

        /// <summary>
        /// Sums the straight segments between corners. Example: corners (0,0,0), (3,0,0) and
        /// (3,4,0) give 3 + 4 = 7; fewer than two corners give 0.
        /// </summary>
        private static float GetPathDistance(NavMeshPath path)
        {
            Vector3[] corners = path.corners;
            float distance = 0f;
            for (int i = 1; i < corners.Length; i++)
            {
                distance += Vector3.Distance(corners[i - 1], corners[i]);
            }

            return distance;
        }

        /// <summary>
        /// Tries three strategies in order and returns the first spot found, or Vector3.zero with
        /// stareFailed set. First a spot 3 units or more behind the player, then random points 5 to
        /// 15 units away that the camera has a clear line to but is not looking at, then the
        /// nearest AI node under 90 units that is out of view. With staringMode the entity is also
        /// moved and shown there.
        /// </summary>
        private Vector3 TryFindingHauntPosition(bool staringMode = true, bool mustBeInLOS = true, bool behindPlayer = false, int randomDirectionSamples = 0, bool findNodes = true)
        {
            var nodes = hauntingPlayer.isInsideFactory ? allAINodes : outsideNodes;
            
            // Without any AI nodes the entity destroys itself and reports failure.
            if (nodes == null || nodes.Length == 0 || nodes[0] == null)
            {
                Destroy(gameObject);
                return Vector3.zero;
            }
            
            if (behindPlayer)
            {
                var spot = hauntingPlayer.transform.position + Vector3.up;
                var backward = -hauntingPlayer.transform.forward;
                // When nothing is hit within 8 units behind the player, the full 8 is used; a hit
                // at 3 units or closer leaves no room and skips this strategy.
                if (!Physics.Raycast(spot, backward, out RaycastHit hit, 8f, StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore))
                    hit.distance = 8f;
                if (hit.distance > 3)
                {
                    var raylen = UnityEngine.Random.Range(3f, hit.distance);
                    spot += backward * raylen;
                    var pos = RoundManager.Instance.GetNavMeshPosition(spot, RoundManager.Instance.navHit, 2f);
                    if (!RoundManager.Instance.GotNavMeshPositionResult)
                        pos = RoundManager.Instance.GetNavMeshPosition(pos, RoundManager.Instance.navHit, -1f);
                    if (RoundManager.Instance.GotNavMeshPositionResult)
                    {
                        stareFailed = false;
                        if (staringMode) SetHauntStarePosition(pos);
                        return pos;
                    }
                }
            }
            
            if (randomDirectionSamples > 0)
            {
                for (int i = 0; i < randomDirectionSamples; i++)
                {
                    // The direction is normalized and scaled before y is zeroed, so the horizontal
                    // offset is at most 5 to 15 units.
                    var randomDirection = UnityEngine.Random.insideUnitSphere.normalized * UnityEngine.Random.Range(5f, 15f);
                    randomDirection.y = 0f;
                    if (!NavMesh.SamplePosition(hauntingPlayer.transform.position + randomDirection, out navHit, 15, -1)) 
                        continue;
                    if (Physics.Linecast(hauntingPlayer.gameplayCamera.transform.position, GetEyeLevelPos(navHit.position),
                        StartOfRound.Instance.collidersAndRoomMaskAndDefault))
                        continue;
                    // Proximity drops to 1 while stuck, so spots close to the player count as
                    // unseen more often.
                    if(PlayerCanSeePoint(navHit.position, true, 100, isNavStuck ? 1f : 5f, field: 70f))
                        continue;
                    stareFailed = false;
                    if (staringMode) SetHauntStarePosition(navHit.position);
                    return navHit.position;
                }
            }
            
            if (findNodes)
            {
                var playerEyePos = hauntingPlayer.gameplayCamera.transform.position;
                var closestDistance = 999999f;
                Vector3 closestNode = Vector3.zero;

                for (var i = 0; i < nodes.Length; i++)
                {
                    var nodePos = GetEyeLevelPos(nodes[i].transform.position);
                    var distToPlayer = Vector3.Distance(playerEyePos, nodePos);
                    // Keeps the closest node so far and ignores nodes 90 units or more from the
                    // camera.
                    if (distToPlayer >= closestDistance || distToPlayer >= 90)
                        continue;
                    if (mustBeInLOS && Physics.Linecast(hauntingPlayer.gameplayCamera.transform.position, nodePos, StartOfRound.Instance.collidersAndRoomMaskAndDefault))
                        continue;
                    if (PlayerCanSeePoint(nodePos, proximity: 5f, field: 76f))
                        continue;
                    closestDistance = distToPlayer;
                    closestNode = nodePos;
                }
                
                // A node exactly at the origin would count as no result.
                stareFailed = closestNode == Vector3.zero;
                if (!stareFailed)
                {
                    if(staringMode) SetHauntStarePosition(closestNode);
                    return closestNode;
                }
            }

            stareFailed = true;
            return Vector3.zero;
        }

        /// <summary>
        /// Snaps the position to the NavMesh within 1.75 units and checks that a path from the
        /// target exists. On success, it snaps the point again with a -1 radius into location.
        /// </summary>
        private bool GetLocationFromPosition(Vector3 position, out Vector3 location, NavMeshPath path)
        {
            position = RoundManager.Instance.GetNavMeshPosition(position, RoundManager.Instance.navHit, 1.75f);
            if(!NavMesh.CalculatePath(hauntingPlayer.transform.position, position, -1, path))
            {
                location = Vector3.zero;
                return false;
            }

            location = RoundManager.Instance.GetNavMeshPosition(position, RoundManager.Instance.navHit, -1f);
            return true;
        }

        #region SYNC
        #region Sync :: Mess With Lights

        /// <summary>
        /// Owner-only ServerRpc with no arguments; the server passes the flicker to all clients.
        /// </summary>
        [ServerRpc]
        private void MessWithLightsServerRpc()
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Server)
            {
                if (networkManager.IsClient || networkManager.IsHost)
                {
                    if (OwnerClientId != networkManager.LocalClientId)
                    {
                        if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                            Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
                        return;
                    }
                    ServerRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter = this.__beginSendServerRpc(1357969639U, rpcParams, RpcDelivery.Reliable);
                    this.__endSendServerRpc(ref bufferWriter, 1357969639U, rpcParams, RpcDelivery.Reliable);
                }
            }

            if (__rpc_exec_stage != __RpcExecStage.Server
                || !networkManager.IsServer && !networkManager.IsHost)
                return;
            this.MessWithLightsClientRpc();
        }

        /// <summary>
        /// Non-owners flicker their lights and get a small fear bump; the owner flickers locally
        /// when it sends the request.
        /// </summary>
        [ClientRpc]
        private void MessWithLightsClientRpc()
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Client)
            {
                if (networkManager.IsServer || networkManager.IsHost)
                {
                    ClientRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter = this.__beginSendClientRpc(2092296283U, rpcParams, RpcDelivery.Reliable);
                    this.__endSendClientRpc(ref bufferWriter, 2092296283U, rpcParams, RpcDelivery.Reliable);
                }
            }
            
            if (__rpc_exec_stage != __RpcExecStage.Client || !networkManager.IsClient && !networkManager.IsHost)
                return;
            if (IsOwner)
                return;
            RoundManager.Instance.FlickerLights(true, true);
            GameNetworkManager.Instance.localPlayerController.JumpToFearLevel(0.2f);
        }

        #endregion

        #region Sync :: Effect FX

        /// <summary>
        /// Owner-only ServerRpc carrying an effect position and prefab index to relay to all
        /// clients.
        /// </summary>
        [ServerRpc]
        private void SpawnEffectOnServerRpc(Vector3 pos, int index)
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Server)
            {
                if (networkManager.IsClient || networkManager.IsHost)
                {
                    if (OwnerClientId != networkManager.LocalClientId)
                    {
                        if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                            Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
                        return;
                    }
                    ServerRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter = this.__beginSendServerRpc(2028845924U, rpcParams, RpcDelivery.Reliable);
                    bufferWriter.WriteValueSafe(in pos);
                    BytePacker.WriteValueBitPacked(bufferWriter, index);
                    this.__endSendServerRpc(ref bufferWriter, 2028845924U, rpcParams, RpcDelivery.Reliable);
                }
            }
            
            if (__rpc_exec_stage != __RpcExecStage.Server
                || !networkManager.IsServer && !networkManager.IsHost)
                return;
            this.SpawnEffectOnClientRpc(pos, index);
        }

        /// <summary>
        /// Non-owners spawn the effect; the owner already did so in SpawnEffectByIndex.
        /// </summary>
        [ClientRpc]
        private void SpawnEffectOnClientRpc(Vector3 pos, int index)
        {
            var networkManager = this.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpc_exec_stage != __RpcExecStage.Client)
            {
                if (networkManager.IsServer || networkManager.IsHost)
                {
                    ClientRpcParams rpcParams = default;
                    FastBufferWriter bufferWriter = this.__beginSendClientRpc(1435501649U, rpcParams, RpcDelivery.Reliable);
                    bufferWriter.WriteValueSafe(in pos);
                    BytePacker.WriteValueBitPacked(bufferWriter, index);
                    this.__endSendClientRpc(ref bufferWriter, 1435501649U, rpcParams, RpcDelivery.Reliable);
                }
            }
            
            if (__rpc_exec_stage != __RpcExecStage.Client || !networkManager.IsClient && !networkManager.IsHost)
                return;
            if (IsOwner)
                return;
            SpawnEffectByIndex(pos, index);
        }

        /// <summary>
        /// Spawns the effect locally with a random yaw between -180 and 180 degrees. With sync on
        /// the owner, it also spawns the effect on every other client.
        /// </summary>
        public void SpawnEffectByIndex(Vector3 pos, int index, bool sync = false)
        {
            UnityEngine.Object.Instantiate(EffectPrefabs[index], pos, 
                Quaternion.Euler(0f, UnityEngine.Random.Range(-180f, 180f), 0f));
            if (sync && IsOwner)
                SpawnEffectOnServerRpc(pos,index);
        }

        #endregion

        #endregion

        protected override void __initializeVariables()
        {
            base.__initializeVariables();
        }

        /// <summary>
        /// Registers each RPC id with its receive handler when the runtime loads; the ids must
        /// match those in the matching send calls, or messages would not reach their handler.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        internal static void InitializeRPCS_FootballAI()
        {
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(3736966122U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_3736966122));
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(1544376578U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_1544376578));
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(1118763606U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_1118763606));
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(788754222U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_788754222));
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(2987807880U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_2987807880));
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(118545674U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_118545674));
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(1357969639U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_1357969639));
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(2092296283U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_2092296283));
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(2028845924U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_2028845924));
            Unity.Netcode.NetworkManager.__rpc_func_table.Add(1435501649U, new Unity.Netcode.NetworkManager.RpcReceiveHandler(__rpc_handler_1435501649));
        }

        /// <summary>
        /// Receive handlers follow one pattern. Server handlers drop messages whose sender is not
        /// the owner. Each handler reads the arguments in the order they were written, sets the
        /// execution stage so the RPC method runs its body instead of sending again, and then
        /// resets the stage.
        /// </summary>
        private static void __rpc_handler_3736966122(NetworkBehaviour __obj, FastBufferReader __reader, __RpcParams __rpcParams)
        {
            var networkManager = __obj.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpcParams.Server.Receive.SenderClientId != __obj.OwnerClientId)
            {
                if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                    Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
            }
            else
            {
                ByteUnpacker.ReadValueBitPacked(__reader, out int index);
                __obj.__rpc_exec_stage = __RpcExecStage.Server;
                ((FootballAI) __obj).PlayMusicServerRpc(index);
                __obj.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        private static void __rpc_handler_1544376578(NetworkBehaviour __obj, FastBufferReader __reader, __RpcParams __rpcParams)
        {
            NetworkManager networkManager = __obj.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            ByteUnpacker.ReadValueBitPacked(__reader, out int index);
            __obj.__rpc_exec_stage = __RpcExecStage.Client;
            ((FootballAI) __obj).PlayMusicClientRpc(index);
            __obj.__rpc_exec_stage = __RpcExecStage.None;
        }

        private static void __rpc_handler_1118763606(NetworkBehaviour __obj, FastBufferReader __reader, __RpcParams __rpcParams)
        {
            var networkManager = __obj.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpcParams.Server.Receive.SenderClientId != __obj.OwnerClientId)
            {
                if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                    Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
            }
            else
            {
                __reader.ReadValueSafe(out bool flag1);
                string lang = null;
                if (flag1)
                    __reader.ReadValueSafe(out lang, false);
                __reader.ReadValueSafe(out bool flag2);
                string key = null;
                if (flag2)
                    __reader.ReadValueSafe(out key, false);
                ByteUnpacker.ReadValueBitPacked(__reader, out int index);
                __obj.__rpc_exec_stage = __RpcExecStage.Server;
                ((FootballAI) __obj).PlayLangAudioServerRpc(lang, key, index);
                __obj.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        private static void __rpc_handler_788754222(NetworkBehaviour __obj, FastBufferReader __reader,
            __RpcParams __rpcParams)
        {
            var networkManager = __obj.NetworkManager;
            if (networkManager == null)
            {
                return;
            }

            if (!networkManager.IsListening)
            {
                return;
            }

            __reader.ReadValueSafe(out bool flag1);
            string lang = null;
            if (flag1)
                __reader.ReadValueSafe(out lang, false);
            __reader.ReadValueSafe(out bool flag2);
            string key = null;
            if (flag2)
                __reader.ReadValueSafe(out key, false);

            ByteUnpacker.ReadValueBitPacked(__reader, out int index);
            __obj.__rpc_exec_stage = __RpcExecStage.Client;
            ((FootballAI)__obj).PlayLangAudioClientRpc(lang, key, index);
            __obj.__rpc_exec_stage = __RpcExecStage.None;
        }

        private static void __rpc_handler_2987807880(NetworkBehaviour __obj, FastBufferReader __reader, __RpcParams __rpcParams)
        {
            var networkManager = __obj.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpcParams.Server.Receive.SenderClientId != __obj.OwnerClientId)
            {
                if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                    Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
            }
            else
            {
                __obj.__rpc_exec_stage = __RpcExecStage.Server;
                ((FootballAI) __obj).RequestNewTargetServerRpc();
                __obj.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        private static void __rpc_handler_118545674(NetworkBehaviour __obj, FastBufferReader __reader,
            __RpcParams __rpcParams)
        {
            var networkManager = __obj.NetworkManager;
            if (networkManager == null)
            {
                return;
            }

            if (!networkManager.IsListening)
            {
                return;
            }

            ByteUnpacker.ReadValueBitPacked(__reader, out int index);
            __reader.ReadValueSafe(out bool flag);
            __obj.__rpc_exec_stage = __RpcExecStage.Client;
            ((FootballAI) __obj).SyncNewTargetClientRpc(index, flag);
            __obj.__rpc_exec_stage = __RpcExecStage.None;
        }

        private static void __rpc_handler_1357969639(NetworkBehaviour __obj, FastBufferReader __reader, __RpcParams __rpcParams)
        {
            var networkManager = __obj.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpcParams.Server.Receive.SenderClientId != __obj.OwnerClientId)
            {
                if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                    Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
            }
            else
            {
                __obj.__rpc_exec_stage = __RpcExecStage.Server;
                ((FootballAI) __obj).MessWithLightsServerRpc();
                __obj.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        private static void __rpc_handler_2092296283(NetworkBehaviour __obj, FastBufferReader __reader,
            __RpcParams __rpcParams)
        {
            var networkManager = __obj.NetworkManager;
            if (networkManager == null)
            {
                return;
            }

            if (!networkManager.IsListening)
            {
                return;
            }

            __obj.__rpc_exec_stage = __RpcExecStage.Client;
            ((FootballAI) __obj).MessWithLightsClientRpc();
            __obj.__rpc_exec_stage = __RpcExecStage.None;
        }

        private static void __rpc_handler_2028845924(NetworkBehaviour __obj, FastBufferReader __reader, __RpcParams __rpcParams)
        {
            var networkManager = __obj.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            if (__rpcParams.Server.Receive.SenderClientId != __obj.OwnerClientId)
            {
                if (networkManager.LogLevel <= Unity.Netcode.LogLevel.Normal)
                    Debug.LogError("Only the owner can invoke a ServerRpc that requires ownership!");
            }
            else
            {
                __reader.ReadValueSafe(out Vector3 pos);
                ByteUnpacker.ReadValueBitPacked(__reader, out int index);
                __obj.__rpc_exec_stage = __RpcExecStage.Server;
                ((FootballAI) __obj).SpawnEffectOnServerRpc(pos, index);
                __obj.__rpc_exec_stage = __RpcExecStage.None;
            }
        }

        private static void __rpc_handler_1435501649(NetworkBehaviour __obj, FastBufferReader __reader, __RpcParams __rpcParams)
        {
            var networkManager = __obj.NetworkManager;
            if (networkManager == null)
                return;
            if (!networkManager.IsListening)
                return;
            __reader.ReadValueSafe(out Vector3 pos);
            ByteUnpacker.ReadValueBitPacked(__reader, out int index);
            __obj.__rpc_exec_stage = __RpcExecStage.Client;
            ((FootballAI) __obj).SpawnEffectOnClientRpc(pos, index);
            __obj.__rpc_exec_stage = __RpcExecStage.None;
        }

        protected internal override string __getTypeName()
        {
            return nameof(FootballAI);
        }
        
        /// <summary>
        /// Pairs a pick weight with an index into ActionInfos for GetWeightIndex.
        /// </summary>
        public struct WeightedInfo
        {
            public int weight;
            public int index;
        }
        
        /// <summary>
        /// Chase speed, scaled by 1.5 while following in the play state.
        /// </summary>
        public float AgentSpeed = 6f;

        /// <summary>
        /// Moves a player to a position, first passing through the main entrance when their inside
        /// or outside status differs from the destination's. A player inside going out uses the
        /// inside entrance's teleport, and the other way round. The player then gets a random yaw
        /// and a long camera shake.
        /// </summary>
        public static void TryRelocatePlayer(PlayerControllerB targetPlayer, Vector3 position, bool isInside)
        {
            if (targetPlayer.isInsideFactory != isInside)
            {
                if (!EntranceTP_Outside)
                    EntranceTP_Outside = RoundManager.FindMainEntranceScript(true);
                if (!EntranceTP_Inside)
                    EntranceTP_Inside = RoundManager.FindMainEntranceScript(false);
                if (!isInside)
                    EntranceTP_Inside.TeleportPlayer();
                else
                    EntranceTP_Outside.TeleportPlayer();
            }
            targetPlayer.transform.position = position;
            targetPlayer.transform.eulerAngles = new Vector3(0f, UnityEngine.Random.Range(-180f, 180f), 0f);
            HUDManager.Instance.ShakeCamera(ScreenShakeType.Long);
        }
    }
}
