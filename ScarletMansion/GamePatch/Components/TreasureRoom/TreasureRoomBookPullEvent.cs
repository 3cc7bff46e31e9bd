/*
 * A treasure room whose door opens once all its book switches are pulled. After the base lock,
 * only the host sets up the door statuses, and the status value is the count of pulled books.
 */
using System.Collections.Generic;
using System.Linq;
using DunGen;

namespace ScarletMansion.GamePatch.Components.TreasureRoom
{
    /// <summary>Opens when every one of the room's books is pulled.</summary>
    public class TreasureRoomBookPullEvent : TreasureRoom
    {
        public List<TreasureRoomBookSwitch> bookSwitches = new List<TreasureRoomBookSwitch>();

        protected override void LockTreasureDoor(List<Doorway> doorways)
        {
            base.LockTreasureDoor(doorways);
            if (!StartOfRound.Instance.IsHost)
                return;

            CreateDoorStatuses(doorways);
            UpdateTreasureDoorStatus();
        }

        public override bool CanOpen()
        {
            // All returns true for an empty list, so a room with no switches can open at once.
            return bookSwitches.All(b => b.pulled);
        }

        /// <summary>The number of books pulled.</summary>
        public override int GetDoorStatusValue()
        {
            return bookSwitches.Count(b => b.pulled);
        }
    }
}
