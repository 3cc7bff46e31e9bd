// Stand-in for the game's EndOfGameStats: the round's statistics, one entry a player slot.
using System.Linq;

public class EndOfGameStats
{
    public PlayerStats[] allPlayerStats = Enumerable.Range(0, 4).Select(_ => new PlayerStats()).ToArray();
}
