/*
 * A localized line: its text, info and audio clips, with helpers that pick a clip by index or at
 * random.
 */
using UnityEngine;

namespace Alnolin.FootballEntity.Language;

[CreateAssetMenu(menuName = "Football Entity/Language Token Base")]
public class LanguageToken : ScriptableObject
{
    public LanguagePack Parent { get; set; }

    [TextArea]
    public string Text;
    [TextArea]
    public string Info;

    public AudioClip[] Audio;

    public AudioClip GetAudio(int index = -1)
    {
        if (Audio == null || Audio.Length == 0)
        {
            return null;
        }
        // A negative index picks at random; other indexes wrap, so index 5 with 3 clips gives clip
        // 2.
        return Audio[index < 0 ? Random.Range(0, Audio.Length) : (index % Audio.Length)];
    }

    public int GetRandomAudioIndex()
    {
        if (Audio == null || Audio.Length == 0)
        {
            return -1;
        }

        return Random.Range(0, Audio.Length);
    }
}
