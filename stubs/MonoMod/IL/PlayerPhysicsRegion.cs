// Stand-in for MonoMod's generated IL hook events of the game's PlayerPhysicsRegion: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class PlayerPhysicsRegion
    {
        public static event ILContext.Manipulator OnTriggerStay { add => ILHookEvents.Add(typeof(global::PlayerPhysicsRegion), "OnTriggerStay", value); remove => ILHookEvents.Remove(typeof(global::PlayerPhysicsRegion), "OnTriggerStay", value); }
    }
}
