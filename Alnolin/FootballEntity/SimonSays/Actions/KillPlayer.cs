/*
 * Like HitPlayer, but completes only when the last player hit after the start is dead or no longer
 * controlled.
 */
namespace Alnolin.FootballEntity.SimonSays.Actions;

public class KillPlayer : HitPlayer
{
    public override bool OnUpdate(SSActionInfo info, FootballAI entity)
    {
        return completed = hitTimestamp < PlayerControllerBPatch.lastHitTimestamp 
            && PlayerControllerBPatch.lastHitPlayer
            && (PlayerControllerBPatch.lastHitPlayer.isPlayerDead || !PlayerControllerBPatch.lastHitPlayer.isPlayerControlled);
    }

    public override bool OnValidate(SSActionInfo info, FootballAI entity)
    {
        return ValidateWeapon(entity);
    }
}
