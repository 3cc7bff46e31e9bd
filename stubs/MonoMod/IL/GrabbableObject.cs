// Stand-in for MonoMod's generated IL hook events of the game's GrabbableObject: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class GrabbableObject
    {
        public static event ILContext.Manipulator EnableItemMeshes { add => ILHookEvents.Add(typeof(global::GrabbableObject), "EnableItemMeshes", value); remove => ILHookEvents.Remove(typeof(global::GrabbableObject), "EnableItemMeshes", value); }
        public static event ILContext.Manipulator ActivateItemClientRpc { add => ILHookEvents.Add(typeof(global::GrabbableObject), "ActivateItemClientRpc", value); remove => ILHookEvents.Remove(typeof(global::GrabbableObject), "ActivateItemClientRpc", value); }
    }
}
