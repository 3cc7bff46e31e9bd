// Stand-in for the dungeon generator's Dungeon: the root of a generated dungeon, its tiles as children.
using UnityEngine;

namespace DunGen
{
    public class Dungeon : MonoBehaviour
    {
    }
}
