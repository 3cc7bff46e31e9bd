using Unity.Netcode;
using UnityEngine;

namespace ScarletMansion.GamePatch.Components
{
    /// <summary>The door leaf, which can be broken out of its frame.</summary>
    public class ScarletDoorBreak : NetworkBehaviour
    {
        [ClientRpc]
        public void DestroyDoorClientRpc(Vector3 direction)
        {
            Destroy(gameObject);
        }
    }
}
