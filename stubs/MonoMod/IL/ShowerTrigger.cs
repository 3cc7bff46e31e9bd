// Stand-in for MonoMod's generated IL hook events of the game's ShowerTrigger: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class ShowerTrigger
    {
        public static event ILContext.Manipulator Update { add => ILHookEvents.Add(typeof(global::ShowerTrigger), "Update", value); remove => ILHookEvents.Remove(typeof(global::ShowerTrigger), "Update", value); }
    }
}
