/*
 * Fails a Simon Says action if the haunted player moves. Here completed means "moved", and OnEnd
 * inverts it into success.
 */
using GameNetcodeStuff;
using Alnolin.FootballEntity.Compatibility;
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays.Actions
{
    public class DontMove : ActionListenerBase
    {
        float localPlayerTurnDistance;
        float localPlayerWalkDistance;
        Vector3 positionLastFrame;

        /// <summary>
        /// Resets the look and movement timestamps and adds 5 to timeSincePlayerMoving. This keeps
        /// the timing checks from counting movement made before the action started.
        /// </summary>
        public override void OnStart(SSActionInfo info, FootballAI entity)
        {
            localPlayerTurnDistance = 0;
            localPlayerWalkDistance = 0;
            positionLastFrame = entity.hauntingPlayer.transform.position;
            StartOfRound.Instance.playerLookMagnitudeThisFrame = 0;
            StartOfRound.Instance.timeAtMakingLastPersonalMovement = 0;
            entity.hauntingPlayer.timeSincePlayerMoving += 5;
        }
        public override bool OnEnd(SSActionInfo info, FootballAI entity)
        {
            return !base.OnEnd(info, entity);
        }
        public override bool OnUpdate(SSActionInfo info, FootballAI entity)
        {
            var player = entity.hauntingPlayer;
            completed = IsPlayerMoving(player);
            return base.OnUpdate(info, entity);
        }
        /// <summary>
        /// Turn and walk totals build up over the action, so once either passes its threshold every
        /// later frame counts as moving. For example, walking 0.1 per frame passes 0.24 on the
        /// third frame. The emote and timing checks look only at the current frame.
        /// </summary>
        private bool IsPlayerMoving(PlayerControllerB player)
        {
            localPlayerTurnDistance += StartOfRound.Instance.playerLookMagnitudeThisFrame;
            localPlayerWalkDistance += Vector3.Distance(player.transform.position, positionLastFrame);

            positionLastFrame = player.transform.position;
            if (localPlayerTurnDistance > 0.2f || localPlayerWalkDistance > 0.24f)
                return true;

            // Plain emotes count as moving only when CustomEmotesAPI is absent; when it is
            // present, its emote state is checked instead.
            if (!CustomEmotesAPI_Compatibility.enabled && player.performingEmote)
                return true;

            if (Time.realtimeSinceStartup - StartOfRound.Instance.timeAtMakingLastPersonalMovement < 0.1f || player.timeSincePlayerMoving < 0.02f)
                return true;

            if (CustomEmotesAPI_Compatibility.isEmoting)
                return true;

            return false;
        }
    }
}
