// Stand-in for MonoMod's generated IL hook events of the game's InteractTrigger: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class InteractTrigger
    {
        public static event ILContext.Manipulator HoldInteractNotFilled { add => ILHookEvents.Add(typeof(global::InteractTrigger), "HoldInteractNotFilled", value); remove => ILHookEvents.Remove(typeof(global::InteractTrigger), "HoldInteractNotFilled", value); }
    }
}
