// Stand-in for the game's IHittable: anything a player's weapon or a blast can hit.
using GameNetcodeStuff;
using UnityEngine;

public interface IHittable
{
    bool Hit(int force, Vector3 hitDirection, PlayerControllerB playerWhoHit = null, bool playHitSFX = false, int hitID = -1);
}
