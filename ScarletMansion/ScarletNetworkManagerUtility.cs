using GameNetcodeStuff;
using UnityEngine;

namespace ScarletMansion
{
    public static class ScarletNetworkManagerUtility
    {
        /// <summary>
        /// The damage that leaves the player at 5 health, critically injured; when asked to finish
        /// them, all their health.
        /// </summary>
        public static int GetCriticalDamageToPlayer(PlayerControllerB player, bool forceKill = false)
        {
            if (forceKill)
                return player.health;
            return Mathf.Max(player.health - 5, 0);
        }
    }
}
