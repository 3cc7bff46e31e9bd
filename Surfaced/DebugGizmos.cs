using UnityEngine;
using UnityEngine.AI;

namespace Surfaced
{
    /// <summary>
    /// Runs in edit mode too, so the arrow shows without entering play mode.
    /// </summary>
    [ExecuteAlways]
    public class DebugGizmos : MonoBehaviour
    {
        public float arrowHeadLength = 0.25f;
        public float arrowHeadAngle = 20f;
        public float arrowLineLength = 1f;

        private void OnDrawGizmos()
        {
            // Define the direction of the arrow
            Vector3 forward = transform.forward * arrowLineLength;
            Gizmos.color = Color.green;

            // Draw the main arrow direction
            Gizmos.DrawRay(transform.position, forward);

            // Calculate the positions for the arrowhead
            Vector3 right = Quaternion.LookRotation(forward) * Quaternion.Euler(0, 180 + arrowHeadAngle, 0) * new Vector3(0, 0, 1);
            Vector3 left = Quaternion.LookRotation(forward) * Quaternion.Euler(0, 180 - arrowHeadAngle, 0) * new Vector3(0, 0, 1);

            // Draw the arrowhead
            Gizmos.DrawRay(transform.position + forward, right * arrowHeadLength);
            Gizmos.DrawRay(transform.position + forward, left * arrowHeadLength);
        }
    }
}
