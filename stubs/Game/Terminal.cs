// Stand-in for the game's terminal: bestiary files, keywords and the store lists.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class Terminal : MonoBehaviour
{
    public TerminalNodesList terminalNodes;
    public List<TerminalNode> enemyFiles = new List<TerminalNode>();
    public List<int> scannedEnemyIDs = new List<int>();
    public Item[] buyableItemsList = new Item[0];
    public int groupCredits = 60;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        terminalNodes ??= ScriptableObject.CreateInstance<TerminalNodesList>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
    }
}

public class TerminalNodesList : ScriptableObject
{
    public List<TerminalNode> terminalNodes = new List<TerminalNode>();
    public List<TerminalNode> specialNodes = new List<TerminalNode>();
    public TerminalKeyword[] allKeywords = new TerminalKeyword[0];
}

public class TerminalNode : ScriptableObject
{
    public string displayText = "";
    public string terminalEvent = "";
    public bool clearPreviousText;
    public int maxCharactersToType = 25;
    public int buyItemIndex = -1;
    public int buyUnlockable = -1;
    public int itemCost;
    public int creatureFileID = -1;
    public string creatureName = "";
    public int storyLogFileID = -1;
    public bool isConfirmationNode;
    public int shipUnlockableID = -1;
}

public class TerminalKeyword : ScriptableObject
{
    public string word = "";
    public bool isVerb;
    public CompatibleNoun[] compatibleNouns = new CompatibleNoun[0];
    public TerminalNode specialKeywordResult;
    public TerminalKeyword defaultVerb;
}

[Serializable]
public class CompatibleNoun
{
    public TerminalKeyword noun;
    public TerminalNode result;
}
