// Stand-in for MonoMod's generated IL hook events of the game's FlowerSnakeEnemy: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class FlowerSnakeEnemy
    {
        public static event ILContext.Manipulator DoAIInterval { add => ILHookEvents.Add(typeof(global::FlowerSnakeEnemy), "DoAIInterval", value); remove => ILHookEvents.Remove(typeof(global::FlowerSnakeEnemy), "DoAIInterval", value); }
    }
}
