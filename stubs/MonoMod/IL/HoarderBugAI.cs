// Stand-in for MonoMod's generated IL hook events of the game's HoarderBugAI: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class HoarderBugAI
    {
        public static event ILContext.Manipulator SetGoTowardsTargetObject { add => ILHookEvents.Add(typeof(global::HoarderBugAI), "SetGoTowardsTargetObject", value); remove => ILHookEvents.Remove(typeof(global::HoarderBugAI), "SetGoTowardsTargetObject", value); }
    }
}
