// Stand-in for the custom emotes library's plug-in: tells listeners when a body's animation changes.
using BepInEx;
using UnityEngine;

namespace EmotesAPI
{
    [BepInPlugin(PluginGUID, PluginName, VERSION)]
    public class CustomEmotesAPI : BaseUnityPlugin
    {
        public const string PluginGUID = "com.weliveinasociety.CustomEmotesAPI";
        public const string PluginName = "Custom Emotes API";
        public const string VERSION = "1.0.0";

        public delegate void AnimationChanged(string newAnimation, BoneMapper mapper);
        public static event AnimationChanged animChanged;

        internal static void Changed(string newAnimation, BoneMapper mapper) => animChanged?.Invoke(newAnimation, mapper);
    }

    /// <summary>The emote rig of one player's body.</summary>
    public class BoneMapper : MonoBehaviour
    {
        public bool local;
        public string currentClipName = "none";

        /// <summary>The body starts an emote ("none" stops it).</summary>
        public void PlayAnim(string animationName)
        {
            currentClipName = animationName;
            CustomEmotesAPI.Changed(animationName, this);
        }
    }
}
