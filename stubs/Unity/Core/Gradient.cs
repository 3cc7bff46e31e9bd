// Stand-in for the engine's Gradient: colour keys evaluated linearly between them.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];

        /// <summary>
        /// Alpha comes from the colour keys; Unity takes it from separate alpha keys, absent here.
        /// </summary>
        public Color Evaluate(float time)
        {
            if (colorKeys.Length == 0) return Color.white;
            if (time <= colorKeys[0].time) return colorKeys[0].color;
            for (int i = 1; i < colorKeys.Length; i++)
                if (time <= colorKeys[i].time)
                    return Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, (time - colorKeys[i - 1].time) / Math.Max(colorKeys[i].time - colorKeys[i - 1].time, 1e-6f));
            return colorKeys[colorKeys.Length - 1].color;
        }
    }
}
