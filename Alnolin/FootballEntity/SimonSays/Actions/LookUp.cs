/*
 * Completes once the haunted player's cameraUp value drops below -32.
 */
namespace Alnolin.FootballEntity.SimonSays.Actions;

public class LookUp : ActionListenerBase
{
    public override bool OnUpdate(SSActionInfo info, FootballAI entity)
    {
        return completed = entity.hauntingPlayer.cameraUp < -32;
    }
}
