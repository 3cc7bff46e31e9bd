// Stand-in for MonoMod's generated IL hook events of the game's RoundManager: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class RoundManager
    {
        public static event ILContext.Manipulator GetRandomNavMeshPositionInRadius { add => ILHookEvents.Add(typeof(global::RoundManager), "GetRandomNavMeshPositionInRadius", value); remove => ILHookEvents.Remove(typeof(global::RoundManager), "GetRandomNavMeshPositionInRadius", value); }
    }
}
