// Stand-in for the engine's blend shape weights on a skinned mesh renderer: remembered per renderer and shape.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class BlendShapeWeights
    {
        private static readonly ConditionalWeakTable<SkinnedMeshRenderer, Dictionary<int, float>> weights = new ConditionalWeakTable<SkinnedMeshRenderer, Dictionary<int, float>>();

        public static void SetBlendShapeWeight(this SkinnedMeshRenderer renderer, int index, float value) => weights.GetOrCreateValue(renderer)[index] = value;

        public static float GetBlendShapeWeight(this SkinnedMeshRenderer renderer, int index) => weights.GetOrCreateValue(renderer).TryGetValue(index, out var w) ? w : 0f;
    }
}
