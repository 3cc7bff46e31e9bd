// Stand-in for the game's enemy behaviour state: a named state with its sound.
using System;
using UnityEngine;

[Serializable]
public class EnemyBehaviourState
{
    public string name = "";
    public AudioClip SFXClip;
}
