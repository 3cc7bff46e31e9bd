using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using ScarletMansion.GamePatch.Components;
using Unity.Netcode;
using UnityEngine;

namespace ScarletMansion.GamePatch.Managers
{
    public class ScarletGenericManager : MonoBehaviour
    {
        public static ScarletGenericManager Instance { get; private set; }

        public List<Transform> roomsOfInterest = new List<Transform>();

        void Awake()
        {
            Instance = this;
        }

        public void AddRoomOfInterest(Transform room)
        {
            roomsOfInterest.Add(room);
        }

        /// <summary>The mansion door nearest to the given position.</summary>
        public ScarletDoor GetScarletDoor(Vector3 position)
        {
            return FindObjectsOfType<ScarletDoor>().OrderBy(d => Vector3.Distance(d.transform.position, position)).FirstOrDefault();
        }

        /// <summary>Once the game has started, the mansion's managers are set going for the session.</summary>
        [HarmonyPatch(typeof(StartOfRound), "Start")]
        [HarmonyPostfix]
        public static void StartOfRoundStartPatch()
        {
            var managers = new GameObject("ScarletMansionManagers", typeof(NetworkObject));
            managers.AddComponent<ScarletGenericManager>();
            managers.AddComponent<ScarletNetworkManager>();
            managers.GetComponent<NetworkObject>().Spawn();
        }

        /// <summary>When the ship leaves, the round and its dungeon are over.</summary>
        [HarmonyPatch(typeof(StartOfRound), "ShipLeave")]
        [HarmonyPostfix]
        public static void ShipLeavePatch() => DunGenPatch.Patch.active = false;
    }
}
