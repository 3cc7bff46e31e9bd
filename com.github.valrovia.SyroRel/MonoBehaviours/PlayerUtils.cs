/*
 * True only for a non-null player that is the round's local player controller.
 */
using GameNetcodeStuff;

namespace com.github.valrovia.SyroRel.MonoBehaviours;

public static class PlayerUtils
{
    public static bool IsLocalPlayer(PlayerControllerB player)
    {
        return player != null && player == StartOfRound.Instance.localPlayerController;
    }
}
