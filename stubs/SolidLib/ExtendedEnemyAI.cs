// Stand-in for the content library's enemy base: the game's EnemyAI with a seeded random, sound effects played by clip
// name on every client, and animation event hooks.
using SolidLib.Components.Sound;
using Unity.Netcode;
using UnityEngine;

namespace SolidLib.Components
{
    public class ExtendedEnemyAI : EnemyAI
    {
        protected System.Random enemyRandom;

        public override void Start()
        {
            base.Start();
            enemyRandom = new System.Random(StartOfRound.Instance.randomMapSeed + thisEnemyIndex);
        }

        [ServerRpc(RequireOwnership = false)]
        public void PlayCreatureSFXServerRpc(string clipName, float volume = 1f, float pitch = 1f, float range = 25f, bool transmitToWalkies = false) =>
            PlayCreatureSFXClientRpc(clipName, volume, pitch, range, transmitToWalkies);

        [ClientRpc]
        public void PlayCreatureSFXClientRpc(string clipName, float volume = 1f, float pitch = 1f, float range = 25f, bool transmitToWalkies = false) =>
            PlayCreatureSFX(clipName, volume, pitch, range, transmitToWalkies);

        public void PlayCreatureSFX(string clipName, float volume = 1f, float pitch = 1f, float range = 25f, bool transmitToWalkies = false) =>
            Play(creatureSFX, clipName, volume, pitch, range, transmitToWalkies);

        [ServerRpc(RequireOwnership = false)]
        public void PlayMovementAudioServerRpc(string clipName, float volume = 1f, float pitch = 1f, float range = 25f) => PlayMovementAudioClientRpc(clipName, volume, pitch, range);

        [ClientRpc]
        public void PlayMovementAudioClientRpc(string clipName, float volume = 1f, float pitch = 1f, float range = 25f) => Play(creatureSFX, clipName, volume, pitch, range, false);

        private static void Play(AudioSource source, string clipName, float volume, float pitch, float range, bool transmitToWalkies)
        {
            var clip = SSoundManager.GetAudioClipFromNameRegistrar(clipName);
            if (source == null || clip == null) return;
            source.pitch = pitch;
            source.maxDistance = range;
            source.PlayOneShot(clip, volume);
            if (transmitToWalkies) WalkieTalkie.TransmitOneShotAudio(source, clip, volume);
        }

        protected void LogIfDebugBuild(string text)
        {
            if (Debug.isDebugBuild) Debug.Log(text);
        }

        public virtual void AnimationEventA() { }
        public virtual void AnimationEventFloatA(float value) { }
    }
}
