// Stand-in for the game's player controller.
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

namespace GameNetcodeStuff
{
    public class PlayerControllerB : NetworkBehaviour, IHittable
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
        public bool isCrouching;
        public bool isSprinting;
        public int playerLevelNumber;
        public float fearLevel;

        public bool criticallyInjured;
        public CauseOfDeath causeOfDeath;
        public Animator playerBodyAnimator;
        public bool activatingItem;
        public bool twoHanded;
        public bool equippedUsableItemQE;
        public bool isClimbingLadder;
        public int statusEffectAudioIndex;
        public int sourcesCausingSinking;
        public bool isSinking;
        public float sinkingValue;
        public float sinkingSpeedMultiplier;
        public int isMovementHindered;
        public float hinderedMultiplier = 1f;

        public float averageVelocity;
        public bool jetpackControls;
        private bool grabInvalidated;

        public ulong playerSteamId;
        public CharacterController thisController;
        public Transform[] bodyParts = new Transform[0];
        public GrabbableObject[] ItemSlots = new GrabbableObject[4];
        public bool isHoldingObject;
        public bool isGrabbingObjectAnimation;
        public InteractTrigger hoveringOverTrigger;
        public EnemyAI inAnimationWithEnemy;
        public DeadBodyInfo deadBody;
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

        public PlayerControllerB spectatedPlayerScript;
        public bool hasBegunSpectating;
        public bool isJumping;
        public bool isFallingFromJump;
        public float timeSinceStartingEmote;
        public float timeSincePlayerMoving;
        public float cameraUp;
        public float insanityLevel;

        /// <summary>While something makes the player sink, the sinking value rises to 1; otherwise it falls back.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            if (jetpackControls)
            {
                Debug.Log(string.Format("Average velocity: {0}", averageVelocity));
            }
            isSinking = sourcesCausingSinking > 0 && !isPlayerDead;
            sinkingValue = Mathf.Clamp01(sinkingValue + (isSinking ? sinkingSpeedMultiplier : -1f) * Time.deltaTime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckConditionsForSinkingInQuicksand() => !isPlayerDead && !isClimbingLadder;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TeleportPlayer(Vector3 pos, bool withRotation = false, float rot = 0f, bool allowInteractTrigger = false, bool enableController = true)
        {
            Debug.Log("Called teleport function on " + base.gameObject.name);
            // Only the position is set in this stub, and withRotation, rot and the other flags are
            // ignored. The game's player also turns to rot when withRotation is true.
            base.transform.position = pos;
        }

        /// <summary>Lowers health; at 0 the player dies, under 10 they are critically injured.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DamagePlayer(int damageNumber, bool hasDamageSFX = true, bool callRPC = true, CauseOfDeath causeOfDeath = CauseOfDeath.Unknown, int deathAnimation = 0, bool fallDamage = false, Vector3 force = default)
        {
            if (isPlayerDead) return;
            health = Mathf.Clamp(health - damageNumber, 0, 100);
            if (health <= 0) KillPlayer(force, true, causeOfDeath, deathAnimation);
            else if (health < 10) criticallyInjured = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillPlayer(Vector3 bodyVelocity, bool spawnBody = true, CauseOfDeath causeOfDeath = CauseOfDeath.Unknown, int deathAnimation = 0, Vector3 positionOffset = default)
        {
            if (isPlayerDead) return;
            isPlayerDead = true;
            isPlayerControlled = false;
            health = 0;
            isSinking = false;
            this.causeOfDeath = causeOfDeath;
            DropAllHeldItems();
            if (!spawnBody) return;
            // Here the body is a bare object with eleven empty limbs, and deathAnimation goes
            // unused. The game instead spawns the body from a ragdoll prefab chosen by
            // deathAnimation.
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

        /// <summary>Raises the player's fear, and the round's for the local player, to at least this level.</summary>
        public void JumpToFearLevel(float targetFearLevel, bool onlyGoUp = true)
        {
            if (!onlyGoUp || targetFearLevel > fearLevel) fearLevel = targetFearLevel;
            if (StartOfRound.Instance == null || this != StartOfRound.Instance.localPlayerController) return;
            if (!onlyGoUp || targetFearLevel > StartOfRound.Instance.fearLevel) StartOfRound.Instance.fearLevel = targetFearLevel;
        }

        /// <summary>A weapon hit hurts the player by its force.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Hit(int force, Vector3 hitDirection, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1)
        {
            DamagePlayer(force, true, true, CauseOfDeath.Bludgeoning);
            return true;
        }

        public GrabbableObject currentlyHeldObjectServer;

        /// <summary>Picks the item up and takes it in hand.</summary>
        public void BeginGrabObject(GrabbableObject item)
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

        /// <summary>Another player hits this one: the damage lowers health and kills at zero.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DamagePlayerFromOtherClientServerRpc(int damageAmount, Vector3 hitDirection, int playerWhoHit)
        {
            if (isPlayerDead) return;
            health -= damageAmount;
            if (health <= 0) KillPlayer(hitDirection, true, CauseOfDeath.Bludgeoning);
        }

        /// <summary>The point is within range and inside the camera's view cone (or within proximity), and nothing of the level is in between.</summary>
        public bool HasLineOfSightToPosition(Vector3 pos, float width = 45f, int range = 60, float proximityAwareness = -1f)
        {
            var eye = gameplayCamera.position;
            float distance = Vector3.Distance(eye, pos);
            if (distance >= range) return false;
            if (Vector3.Angle(gameplayCamera.forward, pos - eye) > width && distance >= proximityAwareness) return false;
            return !Physics.Linecast(eye, pos, StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore);
        }
    }
}
