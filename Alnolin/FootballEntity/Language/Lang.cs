/*
 * Static front end to the plugin's language database. Get looks up a token by key, either in the
 * configured language or in a given one. TestLanguageAudio plays one intro line through an audio
 * source that it creates on first use and sets to play in 2D.
 */
using UnityEngine;

namespace Alnolin.FootballEntity.Language;

public static class Lang
{
    static AudioSource TestLangSource;
    public static string LanguageKey => Plugin.LanguageKey.Value;
    static LanguageDatabase Instance => Plugin.LangDatabase;

    public static LanguageToken Get(string key)
        => Instance.GetToken(LanguageKey, key);

    public static LanguageToken Get(string lang, string key)
        => Instance.GetToken(lang, key);

    public static void TestLanguageAudio()
    {
        if (!TestLangSource)
        {
            TestLangSource = new GameObject("Football_Audio_Test").AddComponent<AudioSource>();
            TestLangSource.spatialBlend = 0;
            TestLangSource.volume = 1;
            TestLangSource.loop = false;
            TestLangSource.playOnAwake = false;
        }

        // Random.Range with ints never returns 10, so 8 of the 10 possible values pick SS_INTRO:
        // an 80% chance, otherwise the fake intro.
        var token = Get(Random.Range(0, 10) < 8 ? "SS_INTRO" : "SS_INTRO_FAKE");
        var clip = token ? token.GetAudio() : null;
        // A missing token or one with no audio is reported, and nothing plays.
        if (!clip)
        {
            Log.Warning("No audio to test for the intro line.");
            return;
        }
        Log.Info($"Testing Lang Audio: {clip.name}");

        // Stopping first lets a repeated test restart with the newly picked clip.
        if (TestLangSource.isPlaying)
        {
            TestLangSource.Stop();
        }

        TestLangSource.clip = clip;
        TestLangSource.Play();
    }
}
