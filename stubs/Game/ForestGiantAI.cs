// Stand-in for the game's forest giant enemy.
using System.Runtime.CompilerServices;
using UnityEngine;

public class ForestGiantAI : EnemyAI
{
    public bool lostPlayerInChase;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Update()
    {
        base.Update();
        if (lostPlayerInChase)
        {
            agent.speed = Mathf.Max(agent.speed - Time.deltaTime, 0f);
            Debug.Log(string.Format("agent speed: {0}", agent.speed));
        }
    }
}
