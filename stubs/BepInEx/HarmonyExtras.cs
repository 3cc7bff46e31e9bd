// Stand-in for the mod loader's own Harmony additions, on top of the real Lib.Harmony: PatchAll(Type), UnpatchSelf and [HarmonyWrapSafe].
using System;
using System.Linq;
using System.Reflection;

namespace HarmonyLib
{
    /// <summary>A patch that must not let its exceptions reach the game: they are logged instead.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class HarmonyWrapSafe : Attribute { }

    public static class LoaderHarmonyExtensions
    {
        /// <summary>Applies the patches of one class, whether it carries [HarmonyPatch] at class level or only on its methods.</summary>
        public static void PatchAll(this Harmony harmony, Type type)
        {
            harmony.CreateClassProcessor(type).Patch();
        }

        /// <summary>Removes every patch made under this instance's id.</summary>
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
