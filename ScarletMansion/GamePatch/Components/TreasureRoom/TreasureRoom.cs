/*
 * Base class for a room that guards neighbouring treasure rooms. When dungeon generation
 * completes, it collects the used doorways that lead into tiles whose names contain "treasure",
 * and once the main entrance teleport spawns, the host locks the doors there. Each frame on the
 * host, the subclass's CanOpen decides when to unlock and destroy those doors, which happens only
 * once. Subclasses can also report a status value, which is pushed to door status objects spawned
 * at chosen doorways.
 */
using System.Collections.Generic;
using DunGen;
using DunGenPlus.Managers;
using ScarletMansion.DunGenPatch;
using DunGenPlus.Generation;
using ScarletMansion.GamePatch.Managers;
using Unity.Netcode;
using UnityEngine;

namespace ScarletMansion.GamePatch.Components.TreasureRoom;

public abstract class TreasureRoom : MonoBehaviour, IDungeonCompleteReceiver
{
    [Header("Door Statuses")]
    public GameObject doorStatusPrefab;
    /// <summary>
    /// Filled by CreateDoorStatuses; UpdateTreasureDoorStatus sends the current value to each
    /// entry.
    /// </summary>
    protected List<TreasureRoomDoorStatus> treasureDoorStatuses;
    
    /// <summary>
    /// Created from Patch.CreateSystemRandom only when a treasure room is found.
    /// </summary>
    protected System.Random systemRandom;


    /// <summary>
    /// Stays null until LockTreasureDoor runs on the host, which keeps Update idle on clients and
    /// before locking.
    /// </summary>
    protected List<ScarletDoor> treasureDoorLocks;

    /// <summary>
    /// Set after the doors open, so the unlock runs only once.
    /// </summary>
    protected bool opened = false;

    public abstract bool CanOpen();

    public void Update()
    {
        if (treasureDoorLocks == null)
            return;
        
        // Only the host opens doors, since it issues the client RPCs for every client.
        if (!StartOfRound.Instance.IsHost || opened)
            return;
        

        var (hour, minute, second) = Utility.GetTime();
        
        
        if (CanOpen())
        {
            foreach (var doorLock in treasureDoorLocks)
            {
                if (doorLock == null)
                {
                    Plugin.logger.LogWarning(
                        $"Scarlet door was null for {this.GetType()}: {transform.GetComponentInParent<Tile>().gameObject.name}. Report to Mr. Dev");
                    continue;
                }
                
                // Clears the lock override first, then destroys the attached door, if any, along
                // the lock's forward direction.
                doorLock.LockDoorOverrideClientRpc(false);
                if(doorLock.door != null)
                    doorLock.door.DestroyDoorClientRpc(doorLock.transform.forward);
            }

            opened = true;
        }
    }

    /// <summary>
    /// Returns 0 by default; subclasses override this to report their own status.
    /// </summary>
    public virtual int GetDoorStatusValue()
    {
        return 0;
    }

    public void UpdateTreasureDoorStatus()
    {
        int statusValue = GetDoorStatusValue();
        foreach (var status in treasureDoorStatuses)
        {
            status.UpdateDoorStatusClientRpc(statusValue);
        }
    }

    protected GameObject GetMapPropsContainer()
    {
        var roundManager = RoundManager.Instance;
        // Looks the container up by tag once and caches it on the round manager.
        if (roundManager.mapPropsContainer == null)
        {
            roundManager.mapPropsContainer = GameObject.FindGameObjectWithTag("MapPropsContainer");
        }
        return roundManager.mapPropsContainer;

    }

    protected void CreateDoorStatuses(List<Doorway> doorways)
    {
        treasureDoorStatuses = new List<TreasureRoomDoorStatus>();
        
        GameObject propsContainer = GetMapPropsContainer();
        foreach (var doorway in doorways)
        {
            // Places each status object at the doorway's position and rotation under the props
            // container, then spawns it on the network.
            var doorStatusObject = Object.Instantiate(doorStatusPrefab, doorway.transform.position, doorway.transform.rotation, propsContainer.transform);
            var networkObj = doorStatusObject.GetComponent<NetworkObject>();
            var status = doorStatusObject.GetComponentInChildren<TreasureRoomDoorStatus>();
            
            treasureDoorStatuses.Add(status);
            // Netcode's Spawn(true) sets destroyWithScene, so the object is removed along with the
            // scene.
            networkObj.Spawn(true);
        }
        
    }

    public virtual void OnDungeonComplete(Dungeon dungeon)
    {
        Patch.active = true;
        ScarletGenericManager.Instance.AddRoomOfInterest(transform);
        
        var currentTile = GetComponentInParent<Tile>();
        var usedDoorways = currentTile.UsedDoorways;
        var targetDoorways = new List<Doorway>();
        foreach (var doorway in usedDoorways)
        {
            var otherDoorway = doorway.ConnectedDoorway;
            var otherTile = otherDoorway.Tile;
            // Lowercased so the "treasure" match ignores case; for example, "TreasureRoom_A"
            // matches.
            string tileName = otherTile.gameObject.name.ToLowerInvariant();

            if (tileName.Contains("treasure"))
            {
                // Stores this tile's side of the connection, not the treasure tile's doorway.
                targetDoorways.Add(doorway);
            }
        }

        bool hasTreasureRoom = targetDoorways.Count > 0;
        if (hasTreasureRoom)
        {
            systemRandom = Patch.CreateSystemRandom();
            Plugin.logger.LogInfo(
                $"Adding treasure room event {this.GetType().ToString()}");

            // Locking waits until the main entrance teleport has spawned, registered as a
            // temporary event under the "TreasureRoom" key.
            DunGenPlus.Managers.DoorwayManager.onMainEntranceTeleportSpawnedEvent.AddTemporaryEvent("TreasureRoom", () => LockTreasureDoor(targetDoorways));
        }

        // Subclasses are notified whether or not a treasure room was found.
        OnTreasureRoomSetup(hasTreasureRoom);
    }

    protected virtual void OnTreasureRoomSetup(bool hasTreasureRoom)
    {
    }

    protected virtual void LockTreasureDoor(List<Doorway> doorways)
    {
        if (!StartOfRound.Instance.IsHost)
            return;
        
        Plugin.logger.LogDebug($"Setting up lock for treasure room ({this.GetType().ToString()})");
        treasureDoorLocks = new List<ScarletDoor>();
        foreach (var doorway in doorways)
        {
            if (doorway == null)
            {
                Plugin.logger.LogWarning($"For some reason, a doorway is null");
                continue;
            }
            
            var pos = doorway.transform.position;
            // Looks up the door placed at this doorway's position.
            var scarletDoor = ScarletGenericManager.Instance.GetScarletDoor(pos);
            scarletDoor.LockDoorOverrideClientRpc(true);
            treasureDoorLocks.Add(scarletDoor);
        }
    }
}
