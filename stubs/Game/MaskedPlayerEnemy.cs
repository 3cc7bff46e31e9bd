// Stand-in for the game's masked enemy.
using System.Runtime.CompilerServices;
using UnityEngine;

public class MaskedPlayerEnemy : EnemyAI
{
    public Vector3 lastHeardNoise;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DetectNoise(Vector3 noisePosition, float noiseLoudness, int timesPlayedInOneSpot = 0, int noiseID = 0)
    {
        float num = Vector3.Distance(base.transform.position, noisePosition);
        if (isEnemyDead || num > 60f)
        {
            Debug.Log("Can't hear noise reason A");
            return;
        }
        float num2 = noiseLoudness / num;
        Debug.Log(string.Format("Noise heard relative loudness: {0}", num2));
        if (num2 < 0.12f)
        {
            Debug.Log("Can't hear noise reason B");
            return;
        }
        lastHeardNoise = noisePosition;
    }
}
