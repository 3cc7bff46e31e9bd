/*
 * Connects the interact triggers on spawned cruiser lever and switch objects to existing game
 * actions. Pulling the lever replays the interaction on the ship's magnet lever. Flipping the
 * switch toggles the headlights of the vehicle nearest to the player.
 */
using System.Linq;
using GameNetcodeStuff;
using UnityEngine;

namespace pelnoren
{
    public class cruiser_magnet_lever_component : MonoBehaviour
    {
        public string guid = Plugin.harmony.Id;
        public void Awake()
        {
            // Unity appends "(Clone)" to instantiated copies, so only spawned objects with this
            // exact name get the listener.
            if (name == "cruiser_magnet_lever(Clone)")
            {
                GetComponentInChildren<InteractTrigger>().onInteract.AddListener(pull_magnet_lever);
            }
         }

        public void pull_magnet_lever(PlayerControllerB player)
        {
            // Passes the same player along, so the magnet lever's listeners run as if that player
            // had used it.
            StartOfRound.Instance.magnetLever.GetComponent<InteractTrigger>().onInteract.Invoke(player);
        }
    }

    public class cruiser_light_switch_component : MonoBehaviour
    {
        public string guid = Plugin.harmony.Id;
        public void Awake()
        {
            if (name == "cruiser_light_switch(Clone)")
            {
                GetComponentInChildren<InteractTrigger>().onInteract.AddListener(flip_light_switch);
            }
        }

        public void flip_light_switch(PlayerControllerB player)
        {
            cruiser_additions.switch_light_event(player);
        }
    }
}

namespace pelnoren
{
    public static class cruiser_additions
    {
        /// <summary>
        /// Toggles the headlights of the cruiser nearest to the player who flipped the switch.
        /// </summary>
        public static void switch_light_event(PlayerControllerB player)
        {
            // Sorts every loaded VehicleController by distance to the player. If none exist,
            // FirstOrDefault returns null and nothing is toggled.
            VehicleController cruiser = Object.FindObjectsOfType<VehicleController>()
                .OrderBy(v => Vector3.Distance(v.transform.position, player.transform.position)).FirstOrDefault();
            if (cruiser != null)
            {
                cruiser.ToggleHeadlightsLocalClient();
            }
        }
    }
}
