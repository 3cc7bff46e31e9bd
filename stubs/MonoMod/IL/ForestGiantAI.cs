// Stand-in for MonoMod's generated IL hook events of the game's ForestGiantAI: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class ForestGiantAI
    {
        public static event ILContext.Manipulator Update { add => ILHookEvents.Add(typeof(global::ForestGiantAI), "Update", value); remove => ILHookEvents.Remove(typeof(global::ForestGiantAI), "Update", value); }
    }
}
