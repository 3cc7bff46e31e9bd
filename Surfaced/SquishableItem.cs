/*
 * Plays a squeeze sound on use and animates one blend shape on the item's mesh from 0 to 100 and
 * back. A single stored coroutine handle stops a new squish from starting until the current one
 * finishes, and clearing that handle at the end re-enables use. Each ramp eases with SmoothStep
 * over duration seconds, with a 0.2 second hold between the two ramps.
 */
using System.Collections;
using System.Collections.Generic;
using SolidLib.Components.Sound;
using Unity.Netcode;
using UnityEngine;

namespace Surfaced
{
    public class SquishableItem : GrabbableObject
    {
        public float duration = 0.01f;
        public SkinnedMeshRenderer skinnedMeshRenderer;
        public int squishBlendShapeIndex;
        [SerializeField]
        private AudioSource squishSource;

        private Coroutine squishCoroutine;

        public override void Start()
        {
            base.Start();
            // Replaces any serialized value with the AudioSource on this same object.
            squishSource = GetComponent<AudioSource>();
        }

        public override void ItemActivate(bool used, bool buttonDown = true)
        {
            // The handle stays non-null until the coroutine ends, so repeated presses during a
            // squish are ignored.
            if (squishCoroutine == null) {
                squishSource.pitch = 1.2f;
                squishSource.volume = 0.6f;
                squishSource.PlayOneShot(SSoundManager.GetAudioClipFromNameRegistrar("Squeeze"));
                squishCoroutine = StartCoroutine(SquishBlendShapeCoroutine());
            }            
        }

        private IEnumerator SquishBlendShapeCoroutine()
        {
            float elapsedTime = 0f;

            // Define start and end values for the blend shape weight
            float startValue = 0f;
            float endValue = 100f;

            // Start
            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;

                // Apply the SmoothStep function to the interpolation parameter 't'
                float smoothT = Mathf.SmoothStep(0f, 1f, t);

                // Use Mathf.Lerp to smoothly interpolate between startValue and endValue
                float weight = Mathf.Lerp(startValue, endValue, smoothT);

                skinnedMeshRenderer.SetBlendShapeWeight(squishBlendShapeIndex, weight);

                elapsedTime += Time.deltaTime;

                yield return null;
            }

            // Sets the exact end weight, since the loop exits before t reaches 1.
            skinnedMeshRenderer.SetBlendShapeWeight(squishBlendShapeIndex, endValue);



            yield return new WaitForSeconds(0.2f);
            elapsedTime = 0f;

            while (elapsedTime < duration)
            {
                float t = elapsedTime / duration;

                // Apply the SmoothStep function to the interpolation parameter 't'
                float smoothT = Mathf.SmoothStep(0f, 1f, t);

                // Use Mathf.Lerp to smoothly interpolate between endValue and startValue
                float weight = Mathf.Lerp(endValue, startValue, smoothT);

                skinnedMeshRenderer.SetBlendShapeWeight(squishBlendShapeIndex, weight);

                elapsedTime += Time.deltaTime;

                yield return null;
            }

            skinnedMeshRenderer.SetBlendShapeWeight(squishBlendShapeIndex, startValue);

            // Cleared last so that ItemActivate can start the next squish only after the shape has
            // returned to 0.
            squishCoroutine = null;
        }
    }
}
