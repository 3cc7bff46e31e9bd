// Stand-in for MonoMod's generated IL hook events of the game's FlashlightItem: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class FlashlightItem
    {
        public static event ILContext.Manipulator SwitchFlashlight { add => ILHookEvents.Add(typeof(global::FlashlightItem), "SwitchFlashlight", value); remove => ILHookEvents.Remove(typeof(global::FlashlightItem), "SwitchFlashlight", value); }
    }
}
