// Stand-in for MonoMod's generated IL hook events of the game's SprayPaintItem: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class SprayPaintItem
    {
        public static event ILContext.Manipulator LateUpdate { add => ILHookEvents.Add(typeof(global::SprayPaintItem), "LateUpdate", value); remove => ILHookEvents.Remove(typeof(global::SprayPaintItem), "LateUpdate", value); }
        public static event ILContext.Manipulator ItemActivate { add => ILHookEvents.Add(typeof(global::SprayPaintItem), "ItemActivate", value); remove => ILHookEvents.Remove(typeof(global::SprayPaintItem), "ItemActivate", value); }
    }
}
