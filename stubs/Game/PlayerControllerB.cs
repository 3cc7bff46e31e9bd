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
        public ulong playerSteamId;
        public CharacterController thisController;
        public Animator playerBodyAnimator;
        public Transform[] bodyParts = new Transform[0];
        public GrabbableObject[] ItemSlots = new GrabbableObject[4];
        public GrabbableObject currentlyHeldObjectServer;
        public bool isHoldingObject;
        public bool twoHanded;
        public bool isGrabbingObjectAnimation;
        public InteractTrigger hoveringOverTrigger;
        public EnemyAI inAnimationWithEnemy;
        public DeadBodyInfo deadBody;
        public CauseOfDeath causeOfDeath;
        public bool performingEmote;
        public float grabDistance = 3f;
        public int interactableObjectsMask = 832;
        public Vector3 externalForces;
        public Vector3 velocityLastFrame;
        public float fallValue;
        public float fallValueUncapped;
        public float jumpForce = 13f;
        public float movementSpeed = 4.6f;
        public float sprintMeter = 1f;
        public float drunkness;
        public bool disableLookInput;
        public bool disableMoveInput;

        /// <summary>Health goes down (up for negative damage) within 0..100; at 0 the player dies.</summary>
        public void DamagePlayer(int damageNumber, bool hasDamageSFX = true, bool callRPC = true, CauseOfDeath causeOfDeath = CauseOfDeath.Unknown, int deathAnimation = 0, bool fallDamage = false, Vector3 force = default)
        {
            if (isPlayerDead) return;
            health = Mathf.Clamp(health - damageNumber, 0, 100);
            if (health <= 0) KillPlayer(force, true, causeOfDeath, deathAnimation);
        }

        /// <summary>The player dies, drops what it holds and leaves a body.</summary>
        public void KillPlayer(Vector3 bodyVelocity, bool spawnBody = true, CauseOfDeath causeOfDeath = CauseOfDeath.Unknown, int deathAnimation = 0, Vector3 positionOffset = default)
        {
            if (isPlayerDead) return;
            isPlayerDead = true;
            health = 0;
            this.causeOfDeath = causeOfDeath;
            DropAllHeldItems();
            if (!spawnBody) return;
            deadBody = new GameObject($"{playerUsername} body").AddComponent<DeadBodyInfo>();
            deadBody.transform.position = transform.position + positionOffset;
            deadBody.playerScript = this;
            deadBody.causeOfDeath = causeOfDeath;
            deadBody.bodyParts = new Rigidbody[11];
            for (int i = 0; i < deadBody.bodyParts.Length; i++)
            {
                deadBody.bodyParts[i] = new GameObject($"Limb {i}").AddComponent<Rigidbody>();
                deadBody.bodyParts[i].transform.SetParent(deadBody.transform, false);
                deadBody.bodyParts[i].velocity = bodyVelocity;
            }
        }

        /// <summary>Drops every held item where the player stands.</summary>
        public void DropAllHeldItems(bool itemsFall = true, bool disconnecting = false)
        {
            for (int i = 0; i < ItemSlots.Length; i++)
            {
                if (ItemSlots[i] != null) { ItemSlots[i].isHeld = false; ItemSlots[i].playerHeldBy = null; }
                ItemSlots[i] = null;
            }
            if (currentlyHeldObjectServer != null) { currentlyHeldObjectServer.isHeld = false; currentlyHeldObjectServer.playerHeldBy = null; }
            currentlyHeldObjectServer = null;
        }

        /// <summary>The discard key: the held item is dropped.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Discard_performed()
        {
            if (currentlyHeldObjectServer == null) return;
            currentlyHeldObjectServer.isHeld = false;
            currentlyHeldObjectServer.playerHeldBy = null;
            for (int i = 0; i < ItemSlots.Length; i++) if (ItemSlots[i] == currentlyHeldObjectServer) ItemSlots[i] = null;
            currentlyHeldObjectServer = null;
            isHoldingObject = false;
            twoHanded = false;
        }

        /// <summary>The player lands: a long fall hurts.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayerHitGroundEffects()
        {
            if (fallValueUncapped < -38f) DamagePlayer(fallValueUncapped < -48.5f ? 100 : fallValueUncapped < -45f ? 80 : fallValueUncapped < -40f ? 50 : 30, true, true, CauseOfDeath.Gravity, 0, true);
            fallValue = fallValueUncapped = 0f;
        }

        public void ResetFallGravity()
        {
            fallValue = 0f;
            fallValueUncapped = 0f;
        }

        public void SetHoverTipAndCurrentInteractTrigger() => hoveringOverTrigger = null;
    }
}
