// Stand-in for MonoMod's generated IL hook events of the game's ItemDropship: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class ItemDropship
    {
        public static event ILContext.Manipulator Update { add => ILHookEvents.Add(typeof(global::ItemDropship), "Update", value); remove => ILHookEvents.Remove(typeof(global::ItemDropship), "Update", value); }
    }
}
