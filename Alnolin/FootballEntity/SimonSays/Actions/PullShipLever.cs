/*
 * Simon Says action about the ship lever. OnValidate finds the lever and caches it in a static
 * field. It requires a landed ship, with the player outside the facility and within 37 units of
 * the lever.
 */
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays.Actions;

public class PullShipLever : ActionListenerBase
{
    static StartMatchLever ShipLever;

    public override bool OnUpdate(SSActionInfo info, FootballAI entity)
    {
        // Reads ShipLever without a check, so OnValidate must have found the lever first.
        return completed = !ShipLever.leverHasBeenPulled;
    }

    public override bool OnValidate(SSActionInfo info, FootballAI entity)
    {
        if (!ShipLever)
        {
            ShipLever = Object.FindObjectOfType<StartMatchLever>();
        }

        return ShipLever && ShipLever.playersManager.shipHasLanded && !entity.hauntingPlayer.isInsideFactory && Vector3.Distance(ShipLever.transform.position, entity.hauntingPlayer.transform.position) < 37f;
    }
}
