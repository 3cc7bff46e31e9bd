using Unity.Netcode;

namespace ScarletMansion.GamePatch.Components
{
    /// <summary>A mansion doorway's door, which an event can hold locked.</summary>
    public class ScarletDoor : NetworkBehaviour
    {
        public ScarletDoorBreak door;
        public bool overrideLocked;

        [ClientRpc]
        public void LockDoorOverrideClientRpc(bool locked)
        {
            overrideLocked = locked;
        }
    }
}
