// Stand-in for MonoMod's generated On.GameNetcodeStuff.PlayerControllerB hooks.
using MonoMod.RuntimeDetour;

namespace On.GameNetcodeStuff
{
    public static class PlayerControllerB
    {
        public delegate void orig_PlayerHitGroundEffects(global::GameNetcodeStuff.PlayerControllerB self);
        public delegate void hook_PlayerHitGroundEffects(orig_PlayerHitGroundEffects orig, global::GameNetcodeStuff.PlayerControllerB self);

        public static event hook_PlayerHitGroundEffects PlayerHitGroundEffects
        {
            add => OnHooks.Add(OnHooks.Method(typeof(global::GameNetcodeStuff.PlayerControllerB), nameof(global::GameNetcodeStuff.PlayerControllerB.PlayerHitGroundEffects)), value);
            remove => OnHooks.Remove(OnHooks.Method(typeof(global::GameNetcodeStuff.PlayerControllerB), nameof(global::GameNetcodeStuff.PlayerControllerB.PlayerHitGroundEffects)), value);
        }
    }
}
