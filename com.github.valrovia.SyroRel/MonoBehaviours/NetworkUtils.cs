/*
 * Network checks that return false when no NetworkManager singleton exists, so they can be called
 * before networking starts.
 */
using Unity.Netcode;

namespace com.github.valrovia.SyroRel.MonoBehaviours;

public static class NetworkUtils
{
    public static bool IsServer => NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer;

    public static bool IsLocalClientId(ulong clientId)
    {
        return NetworkManager.Singleton != null && clientId == NetworkManager.Singleton.LocalClientId;
    }
}
