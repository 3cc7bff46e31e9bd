// Stand-in for MonoMod's generated IL hook events of the game's WalkieTalkie: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    /// <summary>
    /// The stub looks each target up by its name alone, whereas MonoMod's generated events are each
    /// bound to one exact overload.
    /// </summary>
    public static class WalkieTalkie
    {
        public static event ILContext.Manipulator SetLocalClientSpeaking { add => ILHookEvents.Add(typeof(global::WalkieTalkie), "SetLocalClientSpeaking", value); remove => ILHookEvents.Remove(typeof(global::WalkieTalkie), "SetLocalClientSpeaking", value); }
        public static event ILContext.Manipulator SendWalkieTalkieStartTransmissionSFX { add => ILHookEvents.Add(typeof(global::WalkieTalkie), "SendWalkieTalkieStartTransmissionSFX", value); remove => ILHookEvents.Remove(typeof(global::WalkieTalkie), "SendWalkieTalkieStartTransmissionSFX", value); }
        public static event ILContext.Manipulator PlayerIsHoldingAnotherWalkieTalkie { add => ILHookEvents.Add(typeof(global::WalkieTalkie), "PlayerIsHoldingAnotherWalkieTalkie", value); remove => ILHookEvents.Remove(typeof(global::WalkieTalkie), "PlayerIsHoldingAnotherWalkieTalkie", value); }
    }
}
