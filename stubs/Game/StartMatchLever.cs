// Stand-in for the game's StartMatchLever: the ship's lever that lands and leaves.
using UnityEngine;

public class StartMatchLever : MonoBehaviour
{
    public bool leverHasBeenPulled;
    public StartOfRound playersManager;
}
