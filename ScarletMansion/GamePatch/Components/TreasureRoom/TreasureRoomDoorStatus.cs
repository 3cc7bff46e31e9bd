using Unity.Netcode;

namespace ScarletMansion.GamePatch.Components.TreasureRoom
{
    /// <summary>The display beside a treasure door showing how far its puzzle is solved.</summary>
    public class TreasureRoomDoorStatus : NetworkBehaviour
    {
        public int status;

        [ClientRpc]
        public void UpdateDoorStatusClientRpc(int status)
        {
            this.status = status;
        }
    }
}
