// Stand-in for the game's LevelAmbienceLibrary: a level's ambient sounds.
using UnityEngine;

public class LevelAmbienceLibrary : ScriptableObject
{
    public AudioClip[] insideAmbience = new AudioClip[0];
}
