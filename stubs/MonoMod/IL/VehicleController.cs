// Stand-in for MonoMod's generated IL hook events of the game's VehicleController: adding a manipulator hooks the method at once.
using MonoMod.Cil;

namespace IL
{
    public static class VehicleController
    {
        public static event ILContext.Manipulator CollectItemsInTruck { add => ILHookEvents.Add(typeof(global::VehicleController), "CollectItemsInTruck", value); remove => ILHookEvents.Remove(typeof(global::VehicleController), "CollectItemsInTruck", value); }
        public static event ILContext.Manipulator PlayCollisionAudio { add => ILHookEvents.Add(typeof(global::VehicleController), "PlayCollisionAudio", value); remove => ILHookEvents.Remove(typeof(global::VehicleController), "PlayCollisionAudio", value); }
    }
}
