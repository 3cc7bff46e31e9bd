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
        public Animator playerBodyAnimator;
        public GrabbableObject[] ItemSlots = new GrabbableObject[4];
        public EnemyAI inAnimationWithEnemy;
        public PlayerControllerB spectatedPlayerScript;
        public bool hasBegunSpectating;
        public bool isCrouching;
        public bool isJumping;
        public bool isFallingFromJump;
        public bool isSprinting;
        public bool performingEmote;
        public float timeSinceStartingEmote;
        public float timeSincePlayerMoving;
        public float movementSpeed = 4.6f;
        public float sprintMeter = 1f;
        public float cameraUp;
        public float insanityLevel;
        public CauseOfDeath causeOfDeath;

        /// <summary>Raises the local player's fear to at least this level.</summary>
        public void JumpToFearLevel(float targetFearLevel, bool onlyGoUp = true)
        {
            if (StartOfRound.Instance == null || this != StartOfRound.Instance.localPlayerController) return;
            if (!onlyGoUp || targetFearLevel > StartOfRound.Instance.fearLevel) StartOfRound.Instance.fearLevel = targetFearLevel;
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

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillPlayer(Vector3 bodyVelocity, bool spawnBody = true, CauseOfDeath causeOfDeath = CauseOfDeath.Unknown, int deathAnimation = 0, Vector3 positionOffset = default)
        {
            if (isPlayerDead) return;
            health = 0;
            isPlayerDead = true;
            isPlayerControlled = false;
            this.causeOfDeath = causeOfDeath;
        }

        /// <summary>Another player hits this one: the damage lowers health and kills at zero.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DamagePlayerFromOtherClientServerRpc(int damageAmount, Vector3 hitDirection, int playerWhoHit)
        {
            if (isPlayerDead) return;
            health -= damageAmount;
            if (health <= 0) KillPlayer(hitDirection, true, CauseOfDeath.Bludgeoning);
        }
    }
}
