// Stand-in for the dungeon generator's Tile: a placed room and the doorways it connects through.
using System.Collections.Generic;
using UnityEngine;

namespace DunGen
{
    public class Tile : MonoBehaviour
    {
        public List<Doorway> UsedDoorways = new List<Doorway>();
    }
}
