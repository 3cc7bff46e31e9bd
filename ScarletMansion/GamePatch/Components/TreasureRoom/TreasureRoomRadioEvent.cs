/*
 * A treasure room opened by tuning its radio. On setup the room's systemRandom picks a target clip
 * and volume. When locking, the host links the radio to this room. The status counts how many of
 * three conditions hold.
 */
using System.Collections.Generic;
using DunGen;

namespace ScarletMansion.GamePatch.Components.TreasureRoom
{
    /// <summary>Opens when the room's radio plays the chosen song at the chosen volume.</summary>
    public class TreasureRoomRadioEvent : TreasureRoom
    {
        public ScarletRadio radio;

        public int targetAudioIndex;
        public int targetVolume;

        protected override void OnTreasureRoomSetup(bool hasTreasureRoom)
        {
            // With no treasure room, the targets keep their current values.
            if (!hasTreasureRoom)
                return;

            targetAudioIndex = systemRandom.Next(radio.audioClips.Length);
            // Next's upper bound is exclusive, so the target volume is 1 to 10.
            targetVolume = systemRandom.Next(1, 11);
        }

        protected override void LockTreasureDoor(List<Doorway> doorways)
        {
            base.LockTreasureDoor(doorways);
            if (!StartOfRound.Instance.IsHost)
                return;

            CreateDoorStatuses(doorways);
            radio.treasureRoomEvent = this;
            UpdateTreasureDoorStatus();
        }

        public override bool CanOpen()
        {
            // Status 3 means the radio is playing, on the target clip, at the target volume.
            return GetDoorStatusValue() == 3;
        }

        /// <summary>One for each of: playing, the song, the volume.</summary>
        public override int GetDoorStatusValue()
        {
            int value = radio.playing ? 1 : 0;
            if (radio.audioIndex == targetAudioIndex) value++;
            if (radio.volume == targetVolume) value++;
            return value;
        }
    }
}
