// Stand-in for MonoMod's generated IL hook events of the game's PatcherTool: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class PatcherTool
    {
        public static event ILContext.Manipulator GunMeetsConditionsToShock { add => ILHookEvents.Add(typeof(global::PatcherTool), "GunMeetsConditionsToShock", value); remove => ILHookEvents.Remove(typeof(global::PatcherTool), "GunMeetsConditionsToShock", value); }
        public static event ILContext.Manipulator ItemActivate { add => ILHookEvents.Add(typeof(global::PatcherTool), "ItemActivate", value); remove => ILHookEvents.Remove(typeof(global::PatcherTool), "ItemActivate", value); }
    }
}
