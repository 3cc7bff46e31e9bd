using GameNetcodeStuff;
using UnityEngine;

namespace ScarletMansion.GamePatch.Components
{
    /// <summary>The mansion's state kept on each player.</summary>
    public class ScarletPlayerControllerB : MonoBehaviour
    {
        public PlayerControllerB player;
        public bool fellInPit;
        public bool stabbedSelf;

        /// <summary>The player's mansion state, added the first time it is asked for.</summary>
        public static ScarletPlayerControllerB GetScarletPlayerScript(PlayerControllerB player)
        {
            var script = player.GetComponent<ScarletPlayerControllerB>();
            if (script == null)
            {
                script = player.gameObject.AddComponent<ScarletPlayerControllerB>();
                script.player = player;
            }
            return script;
        }
    }
}
