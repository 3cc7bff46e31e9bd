// Stand-in for the game's unlockables (ship upgrades and decor) and item lists.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnlockablesList : ScriptableObject
{
    public List<UnlockableItem> unlockables = new List<UnlockableItem>();
}

[Serializable]
public class UnlockableItem
{
    public string unlockableName = "";
    public GameObject prefabObject;
    public int unlockableType;
    public TerminalNode shopSelectionNode;
    public bool alwaysInStock;
    public bool IsPlaceable;
    public bool hasBeenMoved;
    public bool canBeStored = true;
    public int maxNumber = 1;
    public bool hasBeenUnlockedByPlayer;
    public bool alreadyUnlocked;
    public bool unlockedInChallengeFile;
    public bool spawnPrefab = true;
}

public class AllItemsList : ScriptableObject
{
    public List<Item> itemsList = new List<Item>();
}
