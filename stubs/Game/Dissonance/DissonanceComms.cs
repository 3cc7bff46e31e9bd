// Stand-in for the game's voice chat (Dissonance): the comms component and the players it hears.
using System.Collections.Generic;
using UnityEngine;

namespace Dissonance
{
    public class DissonanceComms : MonoBehaviour
    {
        private readonly Dictionary<string, VoicePlayerState> players = new Dictionary<string, VoicePlayerState>();
        public string LocalPlayerName { get; set; } = "Player #0";

        /// <summary>The voice state of a player by name, created silent on first use.</summary>
        public VoicePlayerState FindPlayer(string playerId) =>
            players.TryGetValue(playerId, out var p) ? p : players[playerId] = new VoicePlayerState { Name = playerId };
    }
}
