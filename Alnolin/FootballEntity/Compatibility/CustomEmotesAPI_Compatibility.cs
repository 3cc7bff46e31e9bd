/*
 * Tracks whether the local player is playing a custom emote: once Initialize runs, enabled is set,
 * and each animation change on the local player's mapper updates isEmoting.
 */
using UnityEngine;

namespace Alnolin.FootballEntity.Compatibility;

internal static class CustomEmotesAPI_Compatibility
{
    public static bool enabled;
    public static bool isEmoting;

    private static void Initialize()
    {
        enabled = true;
        EmotesAPI.CustomEmotesAPI.animChanged += (animName, mapper) =>
        {
            if(mapper && mapper.local)
            {
                isEmoting = !string.IsNullOrEmpty(animName) && animName != "none";
            }
        };
    }
}
