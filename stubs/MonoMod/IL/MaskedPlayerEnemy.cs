// Stand-in for MonoMod's generated IL hook events of the game's MaskedPlayerEnemy: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class MaskedPlayerEnemy
    {
        public static event ILContext.Manipulator DetectNoise { add => ILHookEvents.Add(typeof(global::MaskedPlayerEnemy), "DetectNoise", value); remove => ILHookEvents.Remove(typeof(global::MaskedPlayerEnemy), "DetectNoise", value); }
    }
}
