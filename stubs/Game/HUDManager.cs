// Stand-in for the game's HUD: remembers the tips and messages it was told to show.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class HUDManager : MonoBehaviour
{
    public static HUDManager Instance { get; private set; }

    /// <summary>Every tip shown, as "header: body".</summary>
    public readonly List<string> tips = new List<string>();
    /// <summary>Every chat message sent, as "playerId: text".</summary>
    public readonly List<string> chatMessages = new List<string>();
    public TMPro.TextMeshProUGUI typingIndicator;
    public GameNetcodeStuff.PlayerControllerB localPlayer => GameNetworkManager.Instance?.localPlayerController;

    /// <summary>Every camera shake asked for.</summary>
    public readonly List<ScreenShakeType> shakes = new List<ScreenShakeType>();

    public void ShakeCamera(ScreenShakeType shakeType) => shakes.Add(shakeType);

    public void ClearControlTips() { }

    /// <summary>A creature seen for the first time is added to the terminal's scanned creatures.</summary>
    public void AttemptScanNewCreature(int enemyID)
    {
        var terminal = FindObjectOfType<Terminal>();
        if (enemyID >= 0 && terminal != null && !terminal.scannedEnemyIDs.Contains(enemyID)) terminal.scannedEnemyIDs.Add(enemyID);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        Instance = this;
        if (typingIndicator == null)
        {
            var canvas = new GameObject("Canvas");
            canvas.transform.SetParent(transform, false);
            typingIndicator = new GameObject("TypingIndicator").AddComponent<TMPro.TextMeshProUGUI>();
            typingIndicator.transform.SetParent(canvas.transform, false);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DisplayTip(string headerText, string bodyText, bool isWarning = false, bool useSave = false, string prefsKey = "LC_Tip1")
    {
        tips.Add(headerText + ": " + bodyText);
    }

    /// <summary>The control tip lines shown for the held item.</summary>
    public string[] controlTipLines = new string[0];

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ChangeControlTipMultiple(string[] allLines, bool holdingItem = false, Item itemProperties = null)
    {
        controlTipLines = allLines;
    }

    public int localPlayerXP;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private System.Collections.IEnumerator SetPlayerLevelSmoothly(int XPGain)
    {
        float timeAtStart = Time.time;
        while (Time.time - timeAtStart < 3f)
        {
            Debug.Log(string.Format("Level up timer: {0}", Time.time - timeAtStart));
            yield return null;
        }
        localPlayerXP += XPGain;
    }

    /// <summary>The end-of-round experience: the level bar moves to the new value over a few seconds.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetPlayerLevel(bool isDead, bool mostProfitable, bool allPlayersDead)
    {
        StartCoroutine(SetPlayerLevelSmoothly(allPlayersDead ? -50 : isDead ? -3 : mostProfitable ? 15 : 10));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddTextToChatOnServer(string chatMessage, int playerId = -1)
    {
        chatMessages.Add(playerId + ": " + chatMessage);
    }
}
