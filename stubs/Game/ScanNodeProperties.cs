// Stand-in for the game's ScanNodeProperties: what the scanner shows for an object.
using UnityEngine;

public class ScanNodeProperties : MonoBehaviour
{
    public int creatureScanID = -1;
}
