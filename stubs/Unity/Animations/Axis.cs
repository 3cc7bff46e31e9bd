// Stand-in for the engine's animation constraints namespace (UnityEngine.Animations): the axis flags.
using System;

namespace UnityEngine.Animations
{
    [Flags]
    public enum Axis { None = 0, X = 1, Y = 2, Z = 4 }
}
