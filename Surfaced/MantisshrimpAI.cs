/*
 * An enemy AI for a Unity Netcode game that wanders, stops to warn a nearby player, and kills that
 * player with a punch when provoked. DoAIInterval runs a three-state machine (Wander, Warn,
 * Attack) held in currentBehaviourStateIndex and changed through SwitchToBehaviourClientRpc.
 * Update drives the walk animation from frame-to-frame movement and turns the body toward the
 * target while warning. An attack starts when the enemy is hit at close range, when a player
 * collides with it during Warn, or when the target emotes face-to-face; each path runs
 * PerformAttack, which ends by going back to Wander. On the owner's first spawn, Start spawns more
 * enemies of the same type around itself.
 */
using System;
using System.Collections;
using System.Diagnostics;
using SolidLib.Components;
using SolidLib.Components.Sound;
using Unity.Mathematics;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Surfaced;

internal class MantisshrimpAI : ExtendedEnemyAI
{
    /// <summary>
    /// Helper transform aimed at the target's camera; only its yaw is copied to the body.
    /// </summary>
    public Transform turnCompass;

    /// <summary>
    /// Seconds since the last attack started; OnCollideWithPlayer needs more than 1 before it
    /// attacks again.
    /// </summary>
    private float timeSinceHittingLocalPlayer;
    /// <summary>
    /// Seconds since the last wander point; Wander picks a new one once this passes 2.
    /// </summary>
    private float timeSinceNewRandPos;
    private Vector3 wanderTarget;
    private System.Random enemyRandom;
    private bool isDeadAnimationDone;

    /// <summary>
    /// Movement in animationHolder's local space, recomputed every frame from the change in
    /// position.
    /// </summary>
    [Header("Velocity Stuff")]
    private Vector3 agentLocalVelocity;

    private Vector3 previousPosition;
    /// <summary>
    /// Smoothed forward speed that feeds the animator's MoveZ.
    /// </summary>
    private float velZ = 0;

    private enum State
    {
        Wander,
        Warn,
        Attack
    }

    /// <summary>
    /// Grows only while in Warn, and resets when the state changes or the target changes.
    /// </summary>
    private float timeInWarnState = 0f;

    public Transform animationHolder;

    [Header("Other shiat")]
    public AudioClip warnsfx;

    public AudioClip hitsfx;
    public AudioClip parrysfx;

    public ParticleSystem StarBlastPS;
    public ParticleSystem SparkBlastPS;
    /// <summary>
    /// Non-null while an emote check is pending, so Warn never runs two at once.
    /// </summary>
    private Coroutine? PerformNoEmotesAllowedCoroutine;
    
    /// <summary>
    /// Read from config once, when the instance is created.
    /// </summary>
    int MantisSpawnGroupSize = Plugin.BoundConfig.MantisGroupSize.Value;

    /// <summary>
    /// After this many seconds in Warn, Update slides the enemy backward.
    /// </summary>
    private float timeTillBackoff = 30f;

    [Header("SoundSets")] [SerializeField] private SoundSet footStepSet;
    SoundSet.UniqueRandomizer stepRandomizer;

    /// <summary>
    /// Cleared on group members so their own Start does not spawn another group.
    /// </summary>
    private bool isInitialSpawn = true;
    
    [Conditional("DEBUG")] private void LogIfDebugBuild(string text)
    {
        Plugin.Logger.LogInfo(text);
    }

    public override void Start()
    {
        base.Start();
        stepRandomizer = new SoundSet.UniqueRandomizer(footStepSet);
        timeSinceHittingLocalPlayer = 0;
        timeSinceNewRandPos = 0;
        // The seed is the map seed plus the enemy index, so the same seed and index give the same
        // wander offsets.
        enemyRandom = new System.Random(StartOfRound.Instance.randomMapSeed + thisEnemyIndex);
        isDeadAnimationDone = false;
        currentBehaviourStateIndex = (int)State.Wander;

        if (IsOwner && isInitialSpawn)
        {
            for (int i = 0; i < MantisSpawnGroupSize; i++)
            {
                // Each extra enemy is placed on the navmesh within a 4-unit box of this one and
                // shares its yaw.
                NetworkObjectReference instantiatedMantis = RoundManager.Instance.SpawnEnemyGameObject(
                    RoundManager.Instance.GetRandomNavMeshPositionInBoxPredictable(
                        transform.position, 4f, default,
                        new System.Random(), -1), transform.eulerAngles.y, -1, enemyType);
                instantiatedMantis.TryGet(out NetworkObject instantiatedMantisObject);
                MantisshrimpAI instantiatedMantisAI = instantiatedMantisObject.gameObject.GetComponent<MantisshrimpAI>();
                instantiatedMantisAI.isInitialSpawn = false;
            }
        }
    }

    public void PlayFootstepSound()
    {
        int index = stepRandomizer.GetNextStableRandomIndex();
        PlayMovementAudioServerRpc(footStepSet.GetAudioClipName(index), 0.4f, Random.Range(0.9f, 1.1f), 25);
        // The step is also sent to walkie-talkies.
        WalkieTalkie.TransmitOneShotAudio(creatureSFX, footStepSet.GetAudioClip(index), 0.4f);
    }

    public override void AnimationEventA()
    {
        base.AnimationEventA();
        PlayFootstepSound();
    }

    public override void Update()
    {
        base.Update();

        if (currentBehaviourStateIndex == (int)State.Warn)
        {
            timeInWarnState += Time.deltaTime;
        }
        else
        {
            timeInWarnState = 0f;
        }

        // The enemy backs off at 0.3 units per second, in addition to any agent movement.
        if (timeInWarnState > timeTillBackoff)
        {
            transform.position += transform.forward * -0.3f * Time.deltaTime;
        }

        // Displacement is capped at 1 unit and divided by twice the frame time. Example: moving
        // 0.05 in a 0.016 s frame gives 0.05 / 0.032 ≈ 1.56, which the clamp below caps at 1.
        agentLocalVelocity =
            animationHolder.InverseTransformDirection(
                Vector3.ClampMagnitude(transform.position - previousPosition, 1f) / (Time.deltaTime * 2));

        // At 60 fps the blend factor is about 0.17 per frame, which smooths out jitter.
        velZ = Mathf.Lerp(velZ, agentLocalVelocity.z, 10f * Time.deltaTime);

        // Backward motion, such as the backoff, clamps to 0 and shows as idle.
        creatureAnimator.SetFloat("MoveZ", Mathf.Clamp(velZ, 0f, 1f));

        previousPosition = transform.position;

        timeSinceHittingLocalPlayer += Time.deltaTime;
        timeSinceNewRandPos += Time.deltaTime;
        var state = currentBehaviourStateIndex;

        // Only yaw is blended in, at 4 × deltaTime per frame, so the body never tilts toward the
        // camera height.
        if (targetPlayer != null && state == (int)State.Warn)
        {
            turnCompass.LookAt(targetPlayer.gameplayCamera.transform.position);

            transform.rotation = Quaternion.Lerp(
                transform.rotation,
                Quaternion.Euler(new Vector3(0, turnCompass.eulerAngles.y, 0)),
                4f * Time.deltaTime);
        }
    }

    public override void DoAIInterval()
    {
        base.DoAIInterval();

        // Once the enemy is dead or every player is dead, no more decisions are made.
        if (isEnemyDead || StartOfRound.Instance.allPlayersDead) return;

        switch (currentBehaviourStateIndex)
        {
            case (int)State.Wander:
                agent.speed = 3f;
                Wander();

                // Enters Warn when a seen player is within 7 units or a sensed one is within 3.
                if (FoundClosestPlayerInRange(7, 3))
                {
                    // An already playing voice is not restarted.
                    if (!creatureVoice.isPlaying)
                        PlayCreatureSFXServerRpc(warnsfx.name, 0.7f, Random.Range(0.8f, 1.2f), 25f);

                    creatureVoice.pitch = Random.Range(0.8f, 1.2f);
                    SwitchToBehaviourClientRpc((int)State.Warn);
                }

                break;

            case (int)State.Warn:
                agent.speed = 0;
                Warn();
                break;

            // The enemy stands still; PerformAttack returns it to Wander.
            case (int)State.Attack:
                agent.speed = 0;
                break;
        }
    }

    private void Wander()
    {
        // Offsets come from Next(-10, 10), which gives -10 to 9 on x and z. Example: (3, 0, -7)
        // sends the agent 3 along world x and 7 back along world z.
        if (timeSinceNewRandPos > 2)
        {
            timeSinceNewRandPos = 0;
            wanderTarget = new Vector3(enemyRandom.Next(-10, 10), 0, enemyRandom.Next(-10, 10));
            SetDestinationToPosition(transform.position + wanderTarget);
        }
    }

    /// <summary>
    /// After 0.5 s the target must still emote within 2 units. The dot of the two forward vectors
    /// must be below -0.85, meaning the forwards are more than about 148 degrees apart.
    /// </summary>
    private IEnumerator PerformNoEmotesAllowedAttack()
    {
        yield return new WaitForSeconds(0.5f);

        float distance = Vector3.Distance(targetPlayer.transform.position, transform.position);
        if (distance < 2f && targetPlayer.performingEmote &&
            math.dot(transform.forward, targetPlayer.transform.forward) < -0.85f)
        {
            timeSinceHittingLocalPlayer = 0;
            SwitchToBehaviourClientRpc((int)State.Attack);

            StartCoroutine(PerformAttack(targetPlayer));
        }

        // Cleared whether or not it attacked, so Warn can start a new check.
        PerformNoEmotesAllowedCoroutine = null;
    }

    private void Warn()
    {
        if (targetPlayer != null)
        {
            if (targetPlayer.performingEmote && PerformNoEmotesAllowedCoroutine == null)
            {
                PerformNoEmotesAllowedCoroutine = StartCoroutine(PerformNoEmotesAllowedAttack());
            }

            // The RPC is sent only when the local flag differs, so it is not repeated every
            // interval.
            if (!creatureAnimator.GetBool("IsWarning"))
                DoAnimationBoolClientRpc("IsWarning", true);

            // The 10-unit exit range is wider than the 7-unit entry range, so a player standing
            // near the edge does not toggle the state.
            if (Vector3.Distance(transform.position, targetPlayer.transform.position) > 10)
            {
                SwitchToBehaviourClientRpc((int)State.Wander);

                if (creatureAnimator.GetBool("IsWarning"))
                    DoAnimationBoolClientRpc("IsWarning", false);
            }
        }
    }

    private bool FoundClosestPlayerInRange(float range, float senseRange)
    {
        PlayerControllerB oldTarget = targetPlayer;

        // First it targets with line of sight required; if that fails it targets without it, and
        // then only the smaller senseRange counts. Example: a player 5 units away behind cover is
        // targeted but returns false, because 5 > 3.
        TargetClosestPlayer(5, true, viewWidth: 70);

        if (targetPlayer == null)
        {
            TargetClosestPlayer(5, false, viewWidth: 70);
            range = senseRange;
        }

        // A new target restarts the backoff timer.
        if (oldTarget != null && oldTarget != targetPlayer)
        {
            timeInWarnState = 0f;
        }

        return targetPlayer != null && Vector3.Distance(transform.position, targetPlayer.transform.position) < range;
    }

    public override void HitEnemy(int force = 1, PlayerControllerB playerWhoHit = null, bool playHitSFX = false,
        int hitID = -1)
    {
        base.HitEnemy(force, playerWhoHit, playHitSFX, hitID);

        // A hit from within 4 units triggers the lethal attack. A hit from farther away plays a
        // parry punch with sound and particles instead.
        if (playerWhoHit != null)
        {
            float distance = Vector3.Distance(playerWhoHit.transform.position, transform.position);
            if (distance < 4f)
            {
                timeSinceHittingLocalPlayer = 0;
                SwitchToBehaviourClientRpc((int)State.Attack);
                StartCoroutine(PerformAttack(playerWhoHit));
            }
            else
            {
                DoAnimationClientRpc("Punch");
                PlayCreatureSFXClientRpc(parrysfx.name, 2f, 1f, 25f);
                EmitPSClientRpc();
            }
        }
    }

    public override void OnCollideWithPlayer(Collider other)
    {
        // Contact only matters during Warn, and at most once per second.
        if (currentBehaviourStateIndex == (int)State.Warn)
        {
            if (timeSinceHittingLocalPlayer > 1)
            {
                var player = MeetsStandardPlayerCollisionConditions(other);

                if (player != null)
                {
                    timeSinceHittingLocalPlayer = 0;
                    SwitchToBehaviourClientRpc((int)State.Attack);
                    StartCoroutine(PerformAttack(player));
                }
            }
        }
    }

    /// <summary>
    /// The effects run on every client. The camera shake uses the local player of the machine
    /// running this coroutine: very strong under 14 units, small from 14 to 24, none beyond that.
    /// </summary>
    private IEnumerator PerformAttack(PlayerControllerB playerControllerB)
    {
        DoAnimationClientRpc("Punch");
        PlayCreatureSFXClientRpc(hitsfx.name, 1f, 1f, 25f);
        EmitPSClientRpc();

        float distance = Vector3.Distance(GameNetworkManager.Instance.localPlayerController.transform.position,
            transform.position);

        if (distance < 14f)
        {
            HUDManager.Instance.ShakeCamera(ScreenShakeType.VeryStrong);
        }
        else if (distance < 24f)
        {
            HUDManager.Instance.ShakeCamera(ScreenShakeType.Small);
        }

        yield return new WaitForSeconds(0.1f);
        // If the enemy dies during the 0.1 s windup, the kill is skipped.
        if (isEnemyDead) yield break;


        Vector3 normalized = (playerControllerB.transform.position - transform.position).normalized;
        playerControllerB.GetComponent<Rigidbody>().AddForce(normalized * 500f);
        // The body is launched at a speed of 150 toward a point 0.75 above the player's feet.
        Vector3 bodyVelocity = Vector3.Normalize(
            (playerControllerB.transform.position + Vector3.up * 0.75f - transform.position) * 100f) * 150f;

        playerControllerB.KillPlayer(bodyVelocity, true, CauseOfDeath.Burning, 6);

        // Back to Wander with the warning pose cleared.
        SwitchToBehaviourClientRpc((int)State.Wander);
        DoAnimationBoolClientRpc("IsWarning", false);
    }

    [ClientRpc]
    public void EmitPSClientRpc()
    {
        // Emits one star particle and restarts the spark system.
        StarBlastPS.Emit(1);
        SparkBlastPS.Play();
    }

    [ClientRpc]
    public void DoAnimationClientRpc(string animationName)
    {
        creatureAnimator.SetTrigger(animationName);
    }

    [ClientRpc]
    public void DoAnimationBoolClientRpc(string animationName, bool value)
    {
        creatureAnimator.SetBool(animationName, value);
    }
}
