// Stand-in for the game's SoundManager: the level's ambience currently playing.
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    public LevelAmbienceLibrary currentLevelAmbience;

    private void Awake()
    {
        Instance = this;
    }
}
