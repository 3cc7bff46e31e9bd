/*
 * Raises a static event after each RoundManager.FinishGeneratingLevel, so subscribers can act once
 * the level is built; with no subscribers the postfix does nothing.
 */
using System;
using HarmonyLib;

namespace Bozoros.Patches
{
    [HarmonyPatch(typeof(RoundManager), "FinishGeneratingLevel")]
    internal class LoadPatch
    {
        public static event Action? OnFinishGeneratingLevelPost;
        
        [HarmonyPostfix]
        private static void FinishGeneratingLevelPost()
        {
            OnFinishGeneratingLevelPost?.Invoke();
        }
    }
}
