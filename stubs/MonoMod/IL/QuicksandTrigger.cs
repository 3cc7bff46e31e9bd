// Stand-in for MonoMod's generated IL hook events of the game's QuicksandTrigger: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class QuicksandTrigger
    {
        public static event ILContext.Manipulator OnTriggerStay { add => ILHookEvents.Add(typeof(global::QuicksandTrigger), "OnTriggerStay", value); remove => ILHookEvents.Remove(typeof(global::QuicksandTrigger), "OnTriggerStay", value); }
        public static event ILContext.Manipulator OnExit { add => ILHookEvents.Add(typeof(global::QuicksandTrigger), "OnExit", value); remove => ILHookEvents.Remove(typeof(global::QuicksandTrigger), "OnExit", value); }
    }
}
