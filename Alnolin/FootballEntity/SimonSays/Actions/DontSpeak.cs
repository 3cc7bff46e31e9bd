/*
 * Fails the action if the local player talks or sends chat. hasTexted is set from the chat patch,
 * and OnEnd turns silence into success.
 */
using Dissonance;
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays.Actions
{
    public class DontSpeak : ActionListenerBase
    {
        public static bool hasTexted;

        public override void OnStart(SSActionInfo info, FootballAI entity)
        {
            hasTexted = false;
        }
        public override bool OnEnd(SSActionInfo info, FootballAI entity)
        {
            return !base.OnEnd(info, entity);
        }
        public override bool OnUpdate(SSActionInfo info, FootballAI entity)
        {
            completed = IsSpeakingAloud() || hasTexted;
            return base.OnUpdate(info, entity);
        }
        bool IsSpeakingAloud()
        {
            // Spectator Kidnapped bug fix
            if (StartOfRound.Instance == null || GameNetworkManager.Instance == null
               || GameNetworkManager.Instance.localPlayerController == null
               || GameNetworkManager.Instance.localPlayerController.isPlayerDead)
            {
                return false;
            }

            DissonanceComms comms = StartOfRound.Instance.voiceChatModule;
            VoicePlayerState vcState = comms.FindPlayer(comms.LocalPlayerName);
            // Amplitude is compared against the average voice level, clamped to 0.008–0.5, and
            // must exceed 3 times it. For example, 0.2 over an average of 0.05 gives 4, which
            // counts as speaking.
            float amplitude = (vcState.Amplitude / Mathf.Clamp(StartOfRound.Instance.averageVoiceAmplitude, 0.008f, 0.5f));

            return vcState.IsSpeaking && amplitude > 3f;
        }
    }
}
