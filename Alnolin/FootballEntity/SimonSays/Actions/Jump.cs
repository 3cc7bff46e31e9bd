/*
 * Completes while the haunted player is jumping or falling from a jump.
 */
namespace Alnolin.FootballEntity.SimonSays.Actions;

public class Jump : ActionListenerBase
{
    public override bool OnUpdate(SSActionInfo info, FootballAI entity)
    {
        var player = entity.hauntingPlayer;
        return completed = player.isJumping || player.isFallingFromJump;
    }
}
