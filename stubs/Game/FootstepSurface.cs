// Stand-in for the game's FootstepSurface: a floor tag and the sound hitting it makes.
using System;
using UnityEngine;

[Serializable]
public class FootstepSurface
{
    public string surfaceTag = "";
    public AudioClip hitSurfaceSFX;
}
