// Stand-in for the game's PlayerStats: one player's round statistics.
public class PlayerStats
{
    public int turnAmount;
}
