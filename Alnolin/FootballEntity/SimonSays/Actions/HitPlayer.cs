/*
 * Simon Says action in which the haunted player must hit someone. OnValidate allows it only with a
 * whitelisted defensive weapon and another player nearby. OnUpdate completes once
 * PlayerControllerBPatch records a hit by the local player later than hitTimestamp.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays.Actions;

public class HitPlayer : ActionListenerBase
{
    static readonly string[] WeaponWhitelist = ["Shovel", "StopSign", "YieldSign"];

    public float hitTimestamp;

    public override void OnStart(SSActionInfo info, FootballAI entity)
    {
        // Any hit recorded before OnStart, or within info.Delay after it, is ignored. Example:
        // start at 10.0, Delay 2 means only hits after 12.0 count.
        hitTimestamp = Time.time + info.Delay;
    }

    public override bool OnUpdate(SSActionInfo info, FootballAI entity)
    {
        return completed = hitTimestamp < PlayerControllerBPatch.lastHitTimestamp;
    }

    public override bool OnValidate(SSActionInfo info, FootballAI entity)
    {
        return ValidateWeapon(entity);
    }

    public bool ValidateWeapon(FootballAI entity)
    {
        // The item's name must match a whitelist entry exactly; the other player must be
        // controlled, alive, not in an enemy animation, and within 18 units.
        return entity.hauntingPlayer.ItemSlots.Any(s => s && s.itemProperties && s.itemProperties.isDefensiveWeapon && Array.IndexOf(WeaponWhitelist, s.itemProperties.name) > -1)
            && StartOfRound.Instance && StartOfRound.Instance.allPlayerScripts.Any(p => p.isPlayerControlled && !p.isPlayerDead && !p.inAnimationWithEnemy && Vector3.Distance(p.transform.position, entity.hauntingPlayer.transform.position) < 18 && p != entity.hauntingPlayer);
    }
}
