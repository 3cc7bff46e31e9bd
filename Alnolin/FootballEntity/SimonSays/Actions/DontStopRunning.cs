/*
 * Simon Says action in which the haunted player must keep moving. OnStart calls
 * PlayRandomMusicSync(true), raises movement speed by half and resets a meter. OnUpdate fills the
 * meter with time and turning and drains it by distance covered. OnEnd restores the speed and
 * returns true only if the meter never passed 100.
 */
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays.Actions;

public class DontStopRunning : ActionListenerBase
{
    public float runMeter;
    public float distanceThisFrame;
    public float angleThisFrame;

    static readonly string SPEED_STRING = new string('|', 80);

    /// <summary>
    /// -1 means no speed is saved, so OnEnd restores only a speed that OnStart stored.
    /// </summary>
    float movementSpeed = -1;

    Vector3 prevFwd;
    float nextTextUpdate;
    Vector3 positionLastFrame;

    public override void OnAwake(SSActionInfo info, FootballAI entity)
    {
        completed = false;
    }

    public override bool OnEnd(SSActionInfo info, FootballAI entity)
    {
        entity.PlayRandomMusicSync(false);

        if (movementSpeed > 0)
        {
            entity.hauntingPlayer.movementSpeed = movementSpeed;
            movementSpeed = -1;
        }
        return !completed;
    }

    public override void OnStart(SSActionInfo info, FootballAI entity)
    {
        entity.PlayRandomMusicSync(true);

        positionLastFrame = entity.hauntingPlayer.transform.position;
        runMeter = 0;
        prevFwd = entity.hauntingPlayer.transform.forward;

        movementSpeed = entity.hauntingPlayer.movementSpeed;
        entity.hauntingPlayer.movementSpeed = movementSpeed * 1.5f;
    }

    public override bool OnUpdate(SSActionInfo info, FootballAI entity)
    {
        var player = entity.hauntingPlayer;

        // Refilling stamina below 0.8 keeps the player able to sprint for the whole action.
        if (player.sprintMeter < 0.8f)
        {
            player.sprintMeter = 1;
        }

        distanceThisFrame = Vector3.Distance(player.transform.position, positionLastFrame) * (player.isSprinting ? 1 : 0.5f);
        // Movement over 1 unit in a single frame is discarded instead of draining the meter.
        if (distanceThisFrame > 1f)
        {
            distanceThisFrame = 0;
        }
        positionLastFrame = player.transform.position;

        var forward = entity.hauntingPlayer.transform.forward;
        var angle = Mathf.Abs(Vector3.SignedAngle(prevFwd, forward, Vector3.up));
        prevFwd = forward;

        // Example: at 60 fps, time adds about 0.58 per frame; a 15° turn while sprinting adds 2;
        // moving 0.1 units while sprinting removes 0.5.
        runMeter += Time.deltaTime * 35 + Mathf.Abs(angle) / (player.isSprinting ? 7.5f : 15f) - distanceThisFrame * 5f;

        if (runMeter < 0)
        {
            runMeter = 0;
        }

        if (nextTextUpdate < Time.time)
        {
            // The bar shows the room left: at meter 50, 40 of the 80 bars are cut, leaving 40.
            var numberOfDashes = Mathf.FloorToInt(runMeter / 100f * SPEED_STRING.Length);
            SSDisplayUI.SetDesc(info.Help + "\n" + SPEED_STRING.Substring(Mathf.Clamp(numberOfDashes, 0, SPEED_STRING.Length)));
            nextTextUpdate = Time.time + 0.35f;
        }

        return completed = runMeter > 100;
    }
}
