/*
 * Payload of the mansion's player-death event: the player who died and the cause, both set by the
 * constructor.
 */
using GameNetcodeStuff;

namespace ScarletMansion.ModPatch.Patches
{
    public class CoronerParameters
    {
        public PlayerControllerB player;
        public CoronerDeathEnum death;

        public CoronerParameters(PlayerControllerB player, CoronerDeathEnum death)
        {
            this.player = player;
            this.death = death;
        }
    }
}
