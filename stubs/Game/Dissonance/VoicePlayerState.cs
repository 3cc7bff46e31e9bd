// Stand-in for the game's voice chat (Dissonance): one player's speaking state.
namespace Dissonance
{
    public class VoicePlayerState
    {
        public string Name { get; internal set; }
        public bool IsSpeaking { get; set; }
        public float Amplitude { get; set; }
    }
}
