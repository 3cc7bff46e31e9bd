/*
 * Exposes the component through a static Instance that Awake sets and OnDestroy clears; if there
 * are several copies, the last to wake wins.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using static Unity.Netcode.CustomMessagingManager;

namespace Alnolin.FootballEntity.Networking;

public class NetworkObjectManager : MonoBehaviour
{
    public static NetworkObjectManager Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
