// Stand-in for MonoMod's generated IL hook events of the game's MoldSpreadManager: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class MoldSpreadManager
    {
        public static event ILContext.Manipulator DestroyMoldAtPosition { add => ILHookEvents.Add(typeof(global::MoldSpreadManager), "DestroyMoldAtPosition", value); remove => ILHookEvents.Remove(typeof(global::MoldSpreadManager), "DestroyMoldAtPosition", value); }
        public static event ILContext.Manipulator GenerateMold { add => ILHookEvents.Add(typeof(global::MoldSpreadManager), "GenerateMold", value); remove => ILHookEvents.Remove(typeof(global::MoldSpreadManager), "GenerateMold", value); }
    }
}
