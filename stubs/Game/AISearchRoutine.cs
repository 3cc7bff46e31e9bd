// Stand-in for the game's AISearchRoutine: an enemy's search of the level's nodes.
public class AISearchRoutine
{
    public bool inProgress;
}
