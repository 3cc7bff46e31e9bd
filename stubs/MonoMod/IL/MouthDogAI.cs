// Stand-in for MonoMod's generated IL hook events of the game's MouthDogAI: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class MouthDogAI
    {
        public static event ILContext.Manipulator DetectNoise { add => ILHookEvents.Add(typeof(global::MouthDogAI), "DetectNoise", value); remove => ILHookEvents.Remove(typeof(global::MouthDogAI), "DetectNoise", value); }
        public static event ILContext.Manipulator EnrageDogOnLocalClient { add => ILHookEvents.Add(typeof(global::MouthDogAI), "EnrageDogOnLocalClient", value); remove => ILHookEvents.Remove(typeof(global::MouthDogAI), "EnrageDogOnLocalClient", value); }
        public static event ILContext.Manipulator ReactToOtherDogHowl { add => ILHookEvents.Add(typeof(global::MouthDogAI), "ReactToOtherDogHowl", value); remove => ILHookEvents.Remove(typeof(global::MouthDogAI), "ReactToOtherDogHowl", value); }
        public static event ILContext.Manipulator EndLungeClientRpc { add => ILHookEvents.Add(typeof(global::MouthDogAI), "EndLungeClientRpc", value); remove => ILHookEvents.Remove(typeof(global::MouthDogAI), "EndLungeClientRpc", value); }
    }
}
