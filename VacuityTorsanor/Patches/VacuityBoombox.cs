/*
 * Networked boombox that any client can switch on or off. Each public call sends a ServerRpc,
 * which the server relays as a ClientRpc, so every client runs ToggleBoombox locally. Turning it
 * off starts a coroutine that plays a stop-and-restart sequence on the user's animator and then
 * has the server switch it back on, so a disabled boombox returns to playing on its own.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;

namespace VacuityTorsanor.Patches
{
    public class VacuityBoombox : NetworkBehaviour
    {
        [Header("Vacuity Boombox Settings")]
        [Space]
        public AudioSource boomboxAudio;
        public AudioClip boomboxUseSound;
        public AudioClip boomboxDisableSound;
        public bool boomboxEnabled = true;

        /// <summary>
        /// Animator of the character using the boombox; BoomboxAnimWorker drives its vibing bool
        /// and useBoombox trigger.
        /// </summary>
        [SerializeField] private Animator boomboxUser;
        [SerializeField] private Animator boomboxAnimator;
        bool alreadyShuttingDown = false;
        bool calledOnce = false;
        void Awake()
        {
            VacuityTorsanor.Logger.LogWarning("! Boombox woke up !");
        }
        public void Start()
        {
            VacuityTorsanor.Logger.LogWarning("! Boombox on Start method !");
        }
        public void CallLaterOnceBoombox()
        {
            // ToggleBoombox uses this animator, so this lookup or an inspector value must be in
            // place before any enable or disable arrives.
            boomboxAnimator = GetComponentInChildren<Animator>();
            VacuityTorsanor.Logger.LogWarning("! Have to turn on boombox !");
            EnableBoomboxServerRpc();
            calledOnce = true;
        }
        public void DisableBoombox()
        {
            DisableBoomboxServerRpc();
        }
        /// <summary>
        /// RequireOwnership = false lets a client that doesn't own this object still ask the server
        /// to act.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void DisableBoomboxServerRpc()
        {
            DisableBoomboxClientRpc();
        }
        [ClientRpc]
        public void DisableBoomboxClientRpc()
        {
            ToggleBoombox(false);
        }
        [ServerRpc(RequireOwnership = false)]
        public void EnableBoomboxServerRpc()
        {
            EnableBoomboxClientRpc();
        }
        [ClientRpc]
        public void EnableBoomboxClientRpc()
        {
            ToggleBoombox(true);
        }
        public void ToggleBoombox(bool enable)
        {
            if (enable)
            {
                VacuityTorsanor.Logger.LogWarning("Enable Boombox");
                // The one-shot use sound plays on top of the looping main clip that Play starts on
                // the same AudioSource.
                boomboxAnimator.SetBool("play", true);
                boomboxAudio.loop = true;
                boomboxAudio.PlayOneShot(boomboxUseSound);
                boomboxAudio.Play();
                boomboxEnabled = true;
            }
            else
            {
                VacuityTorsanor.Logger.LogWarning("Disable Boombox");
                boomboxAnimator.SetBool("play", false);
                boomboxAudio.PlayOneShot(boomboxDisableSound);
                boomboxAudio.Stop();
                // Disabling a playing boombox schedules a re-enable, so it turns itself back on
                // after about 6.4 seconds; one already waiting for that schedules no second one.
                if (boomboxEnabled) EnableBackBoombox();
                boomboxEnabled = false;
            }
        }
        public void EnableBackBoombox()
        {
            StartCoroutine(BoomboxAnimWorker());
        }
        /// <summary>
        /// Timeline after a disable: vibing goes off at once, the useBoombox trigger fires at 4.4
        /// s, the enable request goes out at 5.4 s, and vibing comes back on at 6.4 s.
        /// </summary>
        IEnumerator BoomboxAnimWorker()
        {
            alreadyShuttingDown = true;
            boomboxUser.SetBool("vibing", false);
            yield return new WaitForSeconds(4.4f);
            boomboxUser.SetTrigger("useBoombox");
            yield return new WaitForSeconds(1f);
            // Every client runs this coroutine, but only the server sends the enable, so it goes
            // out once.
            if (IsServer) EnableBoomboxServerRpc();
            yield return new WaitForSeconds(1f);
            boomboxUser.SetBool("vibing", true);
            alreadyShuttingDown = false;
            yield break;
        }
    }
}
