// Stand-in for the game's EntranceTeleport: a door between the facility and outside.
using UnityEngine;

public class EntranceTeleport : MonoBehaviour
{
    public int entranceId;
    public bool isEntranceToBuilding;
    public Transform entrancePoint;
}
