/*
 * Builds small DunGen dungeons by hand and drives the mansion's treasure-room events through them.
 * Room<T> links a library tile to a neighbour tile and a hallway, puts a ScarletDoor at each
 * doorway, and adds event T with a door-status prefab. Complete replays the generator's two
 * signals in order: dungeon complete, then main entrance teleport spawned. Tests then work the
 * room's radio or book switches, advance time with FrameClock, and check the neighbour door's
 * lock, its door leaf and the TreasureRoomDoorStatus value. Each room gets its own x offset so
 * lookups by position never cross tests.
 */
using System.Linq;
using DunGen;
using DunGenPlus.Managers;
using ScarletMansion.GamePatch.Components;
using ScarletMansion.GamePatch.Components.TreasureRoom;
using ScarletMansion.GamePatch.Managers;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace Tests.ScarletMansionPart
{
    public class MansionRoomTests
    {
        /// <summary>A room tile with its event, joined to a neighbour tile and a hallway, each doorway holding a mansion door.</summary>
        private class Room<T> where T : TreasureRoom
        {
            public Dungeon dungeon;
            public T ev;
            /// <summary>
            /// The library-side doorway into the neighbour tile; its position is also where Status
            /// looks for the spawned status object.
            /// </summary>
            public Doorway toNeighbour;
            public ScarletDoor neighbourDoor, hallDoor;

            public Room(Vector3 at, string neighbour = "TreasureRoom")
            {
                // ??= creates a tagged props container only when the round has none, so an
                // existing one is kept.
                GameFixture.Round.Rounds.mapPropsContainer ??= new GameObject("MapPropsContainer") { tag = "MapPropsContainer" };
                dungeon = new GameObject("Dungeon").AddComponent<Dungeon>();
                dungeon.transform.position = at;
                var room = Tile("Library", at);
                // Tiles sit 10 units apart, and the link's doorways sit at the midpoint. For
                // example, a room at (1000,0,0) has its neighbour at (1000,0,10) and both doorways
                // at (1000,0,5).
                toNeighbour = Link(room, Tile(neighbour, at + new Vector3(0, 0, 10)), at + new Vector3(0, 0, 5));
                var toHall = Link(room, Tile("Hallway", at + new Vector3(10, 0, 0)), at + new Vector3(5, 0, 0));
                // Each door stands exactly on its doorway's position; neighbourDoor is the one
                // whose lock and leaf the tests check.
                neighbourDoor = Door(toNeighbour.transform.position);
                hallDoor = Door(toHall.transform.position);
                var evObject = new GameObject("Event");
                evObject.transform.SetParent(room.transform);
                ev = evObject.AddComponent<T>();
                // The status prefab carries a NetworkObject. It stays away from every doorway
                // position, so Status can match only a copy placed at the neighbour doorway.
                var statusPrefab = new GameObject("DoorStatus", typeof(NetworkObject));
                statusPrefab.transform.SetParent(dungeon.transform);
                statusPrefab.AddComponent<TreasureRoomDoorStatus>();
                ev.doorStatusPrefab = statusPrefab;
            }

            private Tile Tile(string name, Vector3 position)
            {
                var tile = new GameObject(name).AddComponent<Tile>();
                tile.transform.SetParent(dungeon.transform);
                tile.transform.position = position;
                return tile;
            }

            private static Doorway Link(Tile a, Tile b, Vector3 position)
            {
                // Side makes one doorway under tile t, points it back at the tile and records it
                // in UsedDoorways. Both sides of a link share the given position.
                Doorway Side(Tile t)
                {
                    var d = new GameObject("Doorway").AddComponent<Doorway>();
                    d.transform.SetParent(t.transform);
                    d.transform.position = position;
                    d.Tile = t;
                    t.UsedDoorways.Add(d);
                    return d;
                }
                var (da, db) = (Side(a), Side(b));
                (da.ConnectedDoorway, db.ConnectedDoorway) = (db, da);
                // After the two doorways are linked to each other, the library-side one is
                // returned.
                return da;
            }

            private ScarletDoor Door(Vector3 position)
            {
                var go = new GameObject("ScarletDoor", typeof(NetworkObject));
                go.transform.SetParent(dungeon.transform);
                go.transform.position = position;
                var door = go.AddComponent<ScarletDoor>();
                var leaf = new GameObject("Door");
                leaf.transform.SetParent(go.transform, false);
                // door holds the breakable leaf; tests expect it to become null once the treasure
                // room opens.
                door.door = leaf.AddComponent<ScarletDoorBreak>();
                return door;
            }

            /// <summary>The generator reports the dungeon complete, then the main entrance teleport spawns.</summary>
            public void Complete(bool entranceSpawned = true)
            {
                // Receivers are collected from the dungeon's children, which include the event
                // object, so the event sees the completed dungeon.
                foreach (var receiver in dungeon.GetComponentsInChildren<IDungeonCompleteReceiver>()) receiver.OnDungeonComplete(dungeon);
                // Passing false lets a test look at the room between the two signals.
                if (entranceSpawned) DoorwayManager.onMainEntranceTeleportSpawnedEvent.Call();
            }

            /// <summary>
            /// SingleOrDefault gives null when no status object sits at the neighbour doorway, and
            /// throws if two do.
            /// </summary>
            public TreasureRoomDoorStatus Status => Object.FindObjectsOfType<TreasureRoomDoorStatus>().SingleOrDefault(s => s.transform.position == toNeighbour.transform.position);

            /// <summary>
            /// Object.Destroy takes effect at the end of the frame, not at once.
            /// </summary>
            public void Destroy() => Object.Destroy(dungeon.gameObject);
        }

        /// <summary>
        /// Links the book and the room both ways and adds the book to bookSwitches; with two books
        /// placed, the door opens only after both are pulled.
        /// </summary>
        private static TreasureRoomBookSwitch PlaceBook(TreasureRoomBookPullEvent room)
        {
            var go = new GameObject("Book", typeof(NetworkObject));
            go.transform.SetParent(room.transform);
            var book = go.AddComponent<TreasureRoomBookSwitch>();
            book.treasureRoom = room;
            book.trigger = go.AddComponent<InteractTrigger>();
            book.modelTransform = new GameObject("Model").transform;
            book.modelTransform.SetParent(go.transform, false);
            room.bookSwitches.Add(book);
            return book;
        }

        /// <summary>
        /// Builds a radio with three one-minute mono clips of 44100 samples a second, and four
        /// child transforms for its switches.
        /// </summary>
        private static ScarletRadio PlaceRadio(Transform parent)
        {
            var go = new GameObject("ScarletRadio", typeof(NetworkObject));
            go.transform.SetParent(parent);
            var radio = go.AddComponent<ScarletRadio>();
            radio.audioSource = go.AddComponent<AudioSource>();
            radio.audioClips = Enumerable.Range(0, 3).Select(i => AudioClip.Create("Song" + i, 44100 * 60, 1, 44100, false)).ToArray();
            Transform Switch() { var t = new GameObject("Switch").transform; t.SetParent(go.transform, false); return t; }
            (radio.onOffSwitchTransform, radio.volumeSwitchTransform, radio.volumeDialTransform, radio.tuneSwitchTransform) = (Switch(), Switch(), Switch(), Switch());
            // Spawning lets the radio pick its starting song, volume and on-off state, which the
            // next test checks straight away.
            go.GetComponent<NetworkObject>().Spawn();
            return radio;
        }

        [Fact]
        public void RadioSwitchesDriveTheSourceAndRefreshTheDoorStatus()
        {
            var room = new Room<TreasureRoomRadioEvent>(new Vector3(1000, 0, 0));
            var radio = room.ev.radio = PlaceRadio(room.ev.transform);
            var source = radio.audioSource;
            // The starting volume falls in 3 to 6, and the source plays at a tenth of it; for
            // example, 4 gives 0.4.
            Assert.InRange(radio.volume, 3, 6);
            Assert.Same(radio.audioClips[radio.audioIndex], source.clip);
            Assert.Equal(radio.volume * 0.1f, source.volume, 3);
            Assert.Equal(radio.playing, source.isPlaying);

            room.Complete();
            // The radio is switched off only if it started on, so the next steps always begin from
            // silence.
            if (radio.playing) radio.ToggleOnOffSwitch();
            Assert.False(source.isPlaying);
            int song = radio.audioIndex;
            radio.ToggleSongSwitch();
            // The song switch wraps with three clips, so index 2 goes to 0. Changing the song must
            // not start playback.
            Assert.Equal((song + 1) % 3, radio.audioIndex);
            Assert.Same(radio.audioClips[radio.audioIndex], source.clip);
            Assert.False(source.isPlaying);

            radio.ToggleOnOffSwitch();
            Assert.True(radio.playing && source.isPlaying);
            // Twelve presses go past either end, so the volume clamps at 10, giving source volume
            // 1, and at 0, giving 0.
            for (int i = 0; i < 12; i++) radio.ToggleVolumeSwitchRight();
            Assert.Equal((10, 1f), (radio.volume, source.volume));
            for (int i = 0; i < 12; i++) radio.ToggleVolumeSwitchLeft();
            Assert.Equal((0, 0f), (radio.volume, source.volume));
            // After these changes, the spawned status object must carry the value the event
            // reports.
            Assert.Equal(room.ev.GetDoorStatusValue(), room.Status.status);
            room.Destroy();
        }

        [Fact]
        public void RadioRoomOpensOnTheChosenSongAndVolume()
        {
            var room = new Room<TreasureRoomRadioEvent>(new Vector3(1100, 0, 0));
            var radio = room.ev.radio = PlaceRadio(room.ev.transform);
            room.Complete();
            Assert.True(room.neighbourDoor.overrideLocked);
            // The song switch is stepped until the target song plays. The volume RPC is then
            // passed the remaining difference; for example, going from 4 to a target of 7 asks for
            // +3.
            if (radio.playing) radio.ToggleOnOffSwitch();
            while (radio.audioIndex != room.ev.targetAudioIndex) radio.ToggleSongSwitch();
            while (radio.volume != room.ev.targetVolume) radio.ToggleVolumeSwitchServerRpc(room.ev.targetVolume - radio.volume);
            FrameClock.Run(0.1f);
            // The right song and volume while switched off give status 2, and the door stays
            // locked.
            Assert.Equal(2, room.Status.status);
            Assert.True(room.neighbourDoor.overrideLocked);

            // Switching on with both set gives status 3. After a short run the door is unlocked
            // and its leaf destroyed.
            radio.ToggleOnOffSwitch();
            Assert.Equal(3, room.Status.status);
            FrameClock.Run(0.1f);
            Assert.False(room.neighbourDoor.overrideLocked);
            Assert.True(room.neighbourDoor.door == null);
            room.Destroy();
        }

        [Fact]
        public void TreasureDoorsLockAtTheEntranceAndOpenWhenTheBooksArePulled()
        {
            var room = new Room<TreasureRoomBookPullEvent>(new Vector3(1200, 0, 0));
            var books = new[] { PlaceBook(room.ev), PlaceBook(room.ev) };
            // After dungeon completion alone, the room is listed as of interest but its door is
            // not yet locked.
            room.Complete(entranceSpawned: false);
            Assert.Contains(room.ev.transform, ScarletGenericManager.Instance.roomsOfInterest);
            Assert.False(room.neighbourDoor.overrideLocked);

            // The entrance signal locks only the door toward the treasure neighbour, and its
            // status starts at 0.
            DoorwayManager.onMainEntranceTeleportSpawnedEvent.Call();
            Assert.True(room.neighbourDoor.overrideLocked);
            Assert.False(room.hallDoor.overrideLocked);
            Assert.Equal(0, room.Status.status);

            // One of two books leaves the door locked. The second unlocks it, destroying the
            // neighbour door's leaf and leaving the hallway door's leaf in place.
            books[0].PullBook();
            FrameClock.Run(0.1f);
            Assert.True(room.neighbourDoor.overrideLocked);
            books[1].PullBook();
            FrameClock.Run(0.1f);
            Assert.False(room.neighbourDoor.overrideLocked);
            Assert.True(room.neighbourDoor.door == null);
            Assert.True(room.hallDoor.door != null);
            room.Destroy();
        }

        [Fact]
        public void RoomWithoutTreasureNeighbourLocksNothing()
        {
            // With a neighbour tile named "Bedroom" instead of "TreasureRoom", no door is locked
            // and no status object is spawned.
            var room = new Room<TreasureRoomBookPullEvent>(new Vector3(1300, 0, 0), neighbour: "Bedroom");
            PlaceBook(room.ev);
            room.Complete();
            Assert.False(room.neighbourDoor.overrideLocked || room.hallDoor.overrideLocked);
            Assert.Null(room.Status);
            room.Destroy();
        }

        [Fact]
        public void PulledBookIsDisabledMovedAndCounted()
        {
            var room = new Room<TreasureRoomBookPullEvent>(new Vector3(1400, 0, 0));
            var books = new[] { PlaceBook(room.ev), PlaceBook(room.ev) };
            room.Complete();
            // Pulling a book marks it pulled, disables its trigger and raises the status count to
            // 1, while the other book is untouched.
            books[0].PullBook();
            Assert.True(books[0].pulled);
            Assert.False(books[0].trigger.interactable);
            Assert.False(books[1].pulled);
            Assert.Equal(1, room.Status.status);
            // After 0.6 s the pulled book's model is expected at local z 0.1, tipped 10 degrees
            // about x; the unpulled book's model stays at the origin.
            FrameClock.Run(0.6f);
            Assert.Equal(0.1f, books[0].modelTransform.localPosition.z, 3);
            Assert.Equal(10f, books[0].modelTransform.localEulerAngles.x, 1);
            Assert.Equal(Vector3.zero, books[1].modelTransform.localPosition);
            room.Destroy();
        }
    }
}
