// Stand-in for MonoMod's generated IL hook events of the game's DepositItemsDesk: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class DepositItemsDesk
    {
        public static event ILContext.Manipulator Update { add => ILHookEvents.Add(typeof(global::DepositItemsDesk), "Update", value); remove => ILHookEvents.Remove(typeof(global::DepositItemsDesk), "Update", value); }
    }
}
