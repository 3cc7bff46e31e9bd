// Stand-in for MonoMod's generated IL hook events of the game's SandSpiderWebTrap: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class SandSpiderWebTrap
    {
        public static event ILContext.Manipulator PlayerLeaveWeb { add => ILHookEvents.Add(typeof(global::SandSpiderWebTrap), "PlayerLeaveWeb", value); remove => ILHookEvents.Remove(typeof(global::SandSpiderWebTrap), "PlayerLeaveWeb", value); }
    }
}
