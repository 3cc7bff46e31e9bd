/*
 * Swaps one landing clip on the scene's HangarShip animator for a custom clip while this component
 * exists, and puts the original controller back when it is destroyed. Start finds the object, its
 * Animator and the clip named HangarShipLandB, and stops with a logged error at the first one that
 * is missing. ReplaceAnimationClip then installs an override controller, and OnDestroy restores
 * the controller saved in Start.
 */
using UnityEngine;

namespace BusTorsanor.Patches
{
    public class VHangarShipReplacer : MonoBehaviour
    {
        /// <summary>
        /// Clip played in place of HangarShipLandB; if it is left unassigned, Start still finds
        /// everything but no replacement happens.
        /// </summary>
        public AnimationClip customClip;
        private Animator hangarShipAnimator;
        private AnimationClip originalClip;
        /// <summary>
        /// The ship's controller as found in Start, kept so OnDestroy can restore it after the
        /// override has taken its place.
        /// </summary>
        private RuntimeAnimatorController animatorController;

        private void Start()
        {
            GameObject hangarShip = GameObject.Find("HangarShip");
            if (hangarShip == null)
            {
                Debug.LogError("HangarShip GameObject not found.");
                return;
            }

            hangarShipAnimator = hangarShip.GetComponent<Animator>();
            if (hangarShipAnimator == null)
            {
                Debug.LogError("Animator component not found on HangarShip.");
                return;
            }

            animatorController = hangarShipAnimator.runtimeAnimatorController;
            foreach (AnimationClip clip in animatorController.animationClips)
            {
                if (clip.name == "HangarShipLandB")
                {
                    originalClip = clip;
                    break;
                }
            }

            if (originalClip == null)
            {
                Debug.LogError("Animation clip HangarShipLand not found in the Animator.");
                return;
            }

            ReplaceAnimationClip(customClip);
        }

        private void ReplaceAnimationClip(AnimationClip newClip)
        {
            if (newClip != null && animatorController != null && originalClip != null)
            {
                // The override wraps the existing controller, so every state and every other clip
                // stays as it was and only this one clip mapping changes.
                AnimatorOverrideController overrideController = new AnimatorOverrideController(animatorController);
                overrideController[originalClip] = newClip;
                hangarShipAnimator.runtimeAnimatorController = overrideController;
                Debug.Log("Replaced HangarShipLand with the custom animation clip.");
            }
        }

        private void OnDestroy()
        {
            if (hangarShipAnimator != null && animatorController != null && originalClip != null)
            {
                hangarShipAnimator.runtimeAnimatorController = animatorController;
                Debug.Log("Reverted to the original HangarShipLand animation clip.");
            }
        }
    }
}
