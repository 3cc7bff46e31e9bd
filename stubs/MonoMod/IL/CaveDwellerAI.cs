// Stand-in for MonoMod's generated IL hook events of the game's CaveDwellerAI: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class CaveDwellerAI
    {
        public static event ILContext.Manipulator BabyUpdate { add => ILHookEvents.Add(typeof(global::CaveDwellerAI), "BabyUpdate", value); remove => ILHookEvents.Remove(typeof(global::CaveDwellerAI), "BabyUpdate", value); }
    }
}
