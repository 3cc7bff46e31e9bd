// Stand-in for MonoMod's generated On.RoundManager hooks.
using MonoMod.RuntimeDetour;

namespace On
{
    public static class RoundManager
    {
        public delegate void orig_UnloadSceneObjectsEarly(global::RoundManager self);
        public delegate void hook_UnloadSceneObjectsEarly(orig_UnloadSceneObjectsEarly orig, global::RoundManager self);

        public static event hook_UnloadSceneObjectsEarly UnloadSceneObjectsEarly
        {
            add => OnHooks.Add(OnHooks.Method(typeof(global::RoundManager), nameof(global::RoundManager.UnloadSceneObjectsEarly)), value);
            remove => OnHooks.Remove(OnHooks.Method(typeof(global::RoundManager), nameof(global::RoundManager.UnloadSceneObjectsEarly)), value);
        }
    }
}
