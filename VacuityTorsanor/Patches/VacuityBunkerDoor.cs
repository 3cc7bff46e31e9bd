/*
 * Opens a networked bunker door: OpenDoor asks the server, which tells every client to play the
 * open animation, switch off the button light and run the door sound, after which a prop lift
 * starts.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;

namespace VacuityTorsanor.Patches
{
    public class VacuityBunkerDoor : NetworkBehaviour
    {
        [Header("Bunker Door Settings")]
        [Space]
        public Animator bunkerDoorAnimator;
        public Animator propLiftAnimator;
        public AudioSource bunkerDoorAudio;
        public Light doorButtonLight;
        public bool isOpen = false;
        public void OpenDoor()
        {
            OpenDoor_ServerRpc();
        }
        [ServerRpc(RequireOwnership = false)]
        public void OpenDoor_ServerRpc()
        {
            OpenDoor_ClientRpc();
        }

        [ClientRpc]
        public void OpenDoor_ClientRpc()
        {
            // Each client ignores repeat opens once isOpen is set, so a second press replays
            // nothing.
            if (isOpen) return;
            bunkerDoorAnimator.SetTrigger("Open");
            doorButtonLight.enabled = false;
            StartCoroutine(DoorAudioCoroutine());
            isOpen = true;
        }
        /// <summary>
        /// The sound starts 0.3 s after the open trigger and stops at 6.3 s, the same moment the
        /// lift's start trigger fires.
        /// </summary>
        IEnumerator DoorAudioCoroutine()
        {
            yield return new WaitForSeconds(0.3f);
            bunkerDoorAudio.Play();
            yield return new WaitForSeconds(6f);
            propLiftAnimator.SetTrigger("start");
            bunkerDoorAudio.Stop();
        }
    }
}
