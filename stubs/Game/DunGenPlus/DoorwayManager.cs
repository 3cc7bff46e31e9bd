// Stand-in for the dungeon-generation extension's DoorwayManager: the event raised when the main entrance teleport has spawned.
using DunGenPlus.Generation;

namespace DunGenPlus.Managers
{
    public static class DoorwayManager
    {
        public static ActionList onMainEntranceTeleportSpawnedEvent = new ActionList();
    }
}
