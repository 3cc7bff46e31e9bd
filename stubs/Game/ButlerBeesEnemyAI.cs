// Stand-in for the game's ButlerBeesEnemyAI: the hornet swarm let out by a butler.
using System.Runtime.CompilerServices;

public class ButlerBeesEnemyAI : EnemyAI
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Start()
    {
        base.Start();
    }
}
