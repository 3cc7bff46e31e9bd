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

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddTextToChatOnServer(string chatMessage, int playerId = -1)
    {
        chatMessages.Add(playerId + ": " + chatMessage);
    }

    public void ShakeCamera(ScreenShakeType shakeType)
    {
    }
}
