// Stand-in for MonoMod's generated IL hook events of the game's ShipAlarmCord: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class ShipAlarmCord
    {
        public static event ILContext.Manipulator HoldCordDown { add => ILHookEvents.Add(typeof(global::ShipAlarmCord), "HoldCordDown", value); remove => ILHookEvents.Remove(typeof(global::ShipAlarmCord), "HoldCordDown", value); }
    }
}
