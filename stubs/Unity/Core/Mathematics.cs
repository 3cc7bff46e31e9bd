// Stand-in for the engine's Unity.Mathematics package: the math functions the parts call.
using UnityEngine;

namespace Unity.Mathematics
{
    public static class math
    {
        public static float dot(Vector3 x, Vector3 y) => Vector3.Dot(x, y);
        public static float max(float x, float y) => x > y ? x : y;
    }
}
