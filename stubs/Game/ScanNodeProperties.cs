// Stand-in for the game's ScanNodeProperties: what the scanner shows for an object.
using UnityEngine;

public class ScanNodeProperties : MonoBehaviour
{
    public string headerText = "";
    public string subText = "";
    public int nodeType;
    public int minRange = 5;
    public int maxRange = 7;
    public bool requiresLineOfSight = true;
    public int scrapValue;
    public int creatureScanID = -1;
}
