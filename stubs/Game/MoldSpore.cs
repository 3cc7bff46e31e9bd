// Stand-in for the game's mold spore (one weed of a weed patch).
using UnityEngine;

public class MoldSpore
{
    public Vector3 spawnPosition;
    public bool markedForDestruction;
    public int generationId;
}
