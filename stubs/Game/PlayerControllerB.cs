// Stand-in for the game's player controller.
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour
    {
        public string playerUsername = "Player";
        public ulong playerClientId;
        public ulong actualClientId;
        public int health = 100;
        public bool isPlayerControlled;
        public bool isPlayerDead;
        public bool isInsideFactory;
        public bool isInHangarShipRoom;
        public bool isInElevator;
        public Transform gameplayCamera;
        public float averageVelocity;
        public bool jetpackControls;
        private bool grabInvalidated;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            if (jetpackControls)
            {
                Debug.Log(string.Format("Average velocity: {0}", averageVelocity));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TeleportPlayer(Vector3 pos, bool withRotation = false, float rot = 0f, bool allowInteractTrigger = false, bool enableController = true)
        {
            Debug.Log("Called teleport function on " + base.gameObject.name);
            base.transform.position = pos;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ItemSecondaryUse_performed()
        {
            Debug.Log("secondary use A");
            Debug.Log("secondary use B");
            Debug.Log("secondary use C");
            Debug.Log("secondary use D");
            Debug.Log("secondary use E");
            Debug.Log("secondary use F");
            Debug.Log("secondary use G");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private System.Collections.IEnumerator GrabObject()
        {
            grabInvalidated = false;
            yield return null;
            Debug.Log(string.Format("grabInvalidated: {0}", grabInvalidated));
        }
    }
}
