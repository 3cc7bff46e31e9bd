// Stand-in for MonoMod's generated IL hook events of the game's BushWolfEnemy: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class BushWolfEnemy
    {
        public static event ILContext.Manipulator Update { add => ILHookEvents.Add(typeof(global::BushWolfEnemy), "Update", value); remove => ILHookEvents.Remove(typeof(global::BushWolfEnemy), "Update", value); }
        public static event ILContext.Manipulator GetBiggestWeedPatch { add => ILHookEvents.Add(typeof(global::BushWolfEnemy), "GetBiggestWeedPatch", value); remove => ILHookEvents.Remove(typeof(global::BushWolfEnemy), "GetBiggestWeedPatch", value); }
    }
}
