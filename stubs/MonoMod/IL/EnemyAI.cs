// Stand-in for MonoMod's generated IL hook events of the game's EnemyAI: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class EnemyAI
    {
        public static event ILContext.Manipulator PlayerIsTargetable { add => ILHookEvents.Add(typeof(global::EnemyAI), "PlayerIsTargetable", value); remove => ILHookEvents.Remove(typeof(global::EnemyAI), "PlayerIsTargetable", value); }
        public static event ILContext.Manipulator Update { add => ILHookEvents.Add(typeof(global::EnemyAI), "Update", value); remove => ILHookEvents.Remove(typeof(global::EnemyAI), "Update", value); }
        public static event ILContext.Manipulator SwitchToBehaviourStateOnLocalClient { add => ILHookEvents.Add(typeof(global::EnemyAI), "SwitchToBehaviourStateOnLocalClient", value); remove => ILHookEvents.Remove(typeof(global::EnemyAI), "SwitchToBehaviourStateOnLocalClient", value); }
        public static event ILContext.Manipulator MeetsStandardPlayerCollisionConditions { add => ILHookEvents.Add(typeof(global::EnemyAI), "MeetsStandardPlayerCollisionConditions", value); remove => ILHookEvents.Remove(typeof(global::EnemyAI), "MeetsStandardPlayerCollisionConditions", value); }
    }
}
