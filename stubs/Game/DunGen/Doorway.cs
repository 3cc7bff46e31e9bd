// Stand-in for the dungeon generator's Doorway: a tile's opening and the doorway of the tile it joins.
using UnityEngine;

namespace DunGen
{
    public class Doorway : MonoBehaviour
    {
        public Tile Tile;
        public Doorway ConnectedDoorway;
    }
}
