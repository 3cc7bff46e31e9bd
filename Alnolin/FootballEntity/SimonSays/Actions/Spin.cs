/*
 * Completes when the haunted player turns a net 180 degrees about the vertical axis, measured from
 * the facing stored by OnStart.
 */
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays.Actions;

public class Spin : ActionListenerBase
{
    Vector3 _prevFwd;
    float _angle;

    public override void OnStart(SSActionInfo info, FootballAI entity)
    {
        _prevFwd = entity.hauntingPlayer.transform.forward;
        _angle = 0;
    }

    public override bool OnUpdate(SSActionInfo info, FootballAI entity)
    {
        var newFwd = entity.hauntingPlayer.transform.forward;
        // Signed per-frame angles cancel out, so turning 90° right then 90° left leaves 0; once
        // set, completed stays true here.
        _angle += Vector3.SignedAngle(_prevFwd, newFwd, Vector3.up);
        _prevFwd = newFwd;

        if (Mathf.Abs(_angle) >= 180)
        {
            completed = true;
        }

        return completed;
    }
}
