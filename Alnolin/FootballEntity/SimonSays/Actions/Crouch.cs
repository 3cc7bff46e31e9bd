/*
 * Completes on any frame the haunted player crouches, and reverts when they stand.
 */
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays.Actions
{
    public class Crouch : ActionListenerBase
    {
        public override bool OnUpdate(SSActionInfo info, FootballAI entity)
        {
            return completed = entity.hauntingPlayer.isCrouching;
        }
    }
}
