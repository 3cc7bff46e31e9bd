// Stand-in for the game's causes of a player's death.
public enum CauseOfDeath
{
    Unknown
}
