/*
 * Simon Says actions that complete while the haunted player performs an emote: Dance checks emote
 * 1, and Point overrides it with 2.
 */
using GameNetcodeStuff;

namespace Alnolin.FootballEntity.SimonSays.Actions;

public class Dance : ActionListenerBase
{
    public virtual int EmoteID => 1;

    public override bool OnUpdate(SSActionInfo info, FootballAI entity)
    {
        return completed = EmoteHandler.IsEmoting(entity.hauntingPlayer, EmoteID);
    }
}

public class Point : Dance
{
    public override int EmoteID => 2;
}

public static class EmoteHandler
{
    static bool IsEmotingMod(bool isDance)
    {
        return Compatibility.CustomEmotesAPI_Compatibility.isEmoting;
    }

    public static bool IsEmoting(PlayerControllerB player, int index)
    {
        // The built-in emote counts only after 0.1 s with a matching animator number; the custom
        // emote flag counts for either id.
        return (player.performingEmote && player.timeSinceStartingEmote > 0.1f && player.playerBodyAnimator.GetInteger("emoteNumber") == index) || IsEmotingMod(index == 1);
    }
}
