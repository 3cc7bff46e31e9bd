// Stand-in for MonoMod's generated IL hook events of the game's PlayerControllerB: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL.GameNetcodeStuff
{
    public static class PlayerControllerB
    {
        public static event ILContext.Manipulator Update { add => ILHookEvents.Add(typeof(global::GameNetcodeStuff.PlayerControllerB), "Update", value); remove => ILHookEvents.Remove(typeof(global::GameNetcodeStuff.PlayerControllerB), "Update", value); }
        public static event ILContext.Manipulator TeleportPlayer { add => ILHookEvents.Add(typeof(global::GameNetcodeStuff.PlayerControllerB), "TeleportPlayer", value); remove => ILHookEvents.Remove(typeof(global::GameNetcodeStuff.PlayerControllerB), "TeleportPlayer", value); }
        public static event ILContext.Manipulator ItemSecondaryUse_performed { add => ILHookEvents.Add(typeof(global::GameNetcodeStuff.PlayerControllerB), "ItemSecondaryUse_performed", value); remove => ILHookEvents.Remove(typeof(global::GameNetcodeStuff.PlayerControllerB), "ItemSecondaryUse_performed", value); }
    }
}
