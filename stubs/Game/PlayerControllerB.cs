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
        public GrabbableObject currentlyHeldObjectServer;
        /// <summary>The held item takes Q and E.</summary>
        public bool equippedUsableItemQE;

        /// <summary>Picks the item up and takes it in hand.</summary>
        public void GrabObject(GrabbableObject item)
        {
            currentlyHeldObjectServer = item;
            item.playerHeldBy = this;
            item.isHeld = true;
            item.GrabItem();
            item.EquipItem();
        }

        /// <summary>LMB: uses the held item.</summary>
        public void ActivateItem(bool buttonDown = true)
        {
            if (currentlyHeldObjectServer != null) currentlyHeldObjectServer.ItemActivate(true, buttonDown);
        }

        /// <summary>Q (left) or E (right): reaches the held item only when it takes them.</summary>
        public void InteractLeftRight(bool right)
        {
            if (equippedUsableItemQE && currentlyHeldObjectServer != null) currentlyHeldObjectServer.ItemInteractLeftRight(right);
        }

        /// <summary>Drops the held item.</summary>
        public void DiscardHeldObject()
        {
            var item = currentlyHeldObjectServer;
            currentlyHeldObjectServer = null;
            if (item != null) item.DiscardItem();
        }
    }
}
