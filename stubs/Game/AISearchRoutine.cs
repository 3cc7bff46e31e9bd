// Stand-in for the game's AI search routine: the AI nodes an enemy still has to visit.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AISearchRoutine
{
    public List<GameObject> unsearchedNodes = new List<GameObject>();
    public GameObject currentTargetNode;
    public bool inProgress;
}
