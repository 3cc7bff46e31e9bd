/*
 * Relays the spawn audio to every client. A call from any client goes to the server, which
 * broadcasts it. Each client then creates an object at the position, starts its AudioSource and
 * destroys the object after five seconds. Awake makes the latest instance the static Instance.
 */
using Unity.Netcode;
using UnityEngine;

namespace ScarletMansion
{
    public class ScarletNetworkManager : NetworkBehaviour
    {
        public static ScarletNetworkManager Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>Plays the arrival sound on every client where a player reappeared.</summary>
        public void CreateSpawnAudioPrefab(Vector3 position, ulong playerClientId)
        {
            CreateSpawnAudioPrefabServerRpc(position, playerClientId);
        }

        /// <summary>
        /// RequireOwnership false lets clients that do not own this object invoke it.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void CreateSpawnAudioPrefabServerRpc(Vector3 position, ulong playerClientId)
        {
            CreateSpawnAudioPrefabClientRpc(position, playerClientId);
        }

        [ClientRpc]
        public void CreateSpawnAudioPrefabClientRpc(Vector3 position, ulong playerClientId)
        {
            var audio = new GameObject($"SpawnAudio ({playerClientId})");
            audio.transform.position = position;
            audio.AddComponent<AudioSource>().Play();
            Destroy(audio, 5f);
        }
    }
}
