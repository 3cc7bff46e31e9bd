// Stand-in for MonoMod's generated On.SprayPaintItem hooks.
using MonoMod.RuntimeDetour;

namespace On
{
    public static class SprayPaintItem
    {
        public delegate void orig_LateUpdate(global::SprayPaintItem self);
        public delegate void hook_LateUpdate(orig_LateUpdate orig, global::SprayPaintItem self);

        public static event hook_LateUpdate LateUpdate
        {
            add => OnHooks.Add(OnHooks.Method(typeof(global::SprayPaintItem), nameof(global::SprayPaintItem.LateUpdate)), value);
            remove => OnHooks.Remove(OnHooks.Method(typeof(global::SprayPaintItem), nameof(global::SprayPaintItem.LateUpdate)), value);
        }
    }
}
