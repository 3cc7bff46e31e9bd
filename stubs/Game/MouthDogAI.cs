// Stand-in for the game's blind dog enemy, which hunts by sound.
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class MouthDogAI : EnemyAI
{
    private Vector3 lastHeardNoisePosition;
    public bool inLunge;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DetectNoise(Vector3 noisePosition, float noiseLoudness, int timesPlayedInOneSpot = 0, int noiseID = 0)
    {
        float num = Vector3.Distance(base.transform.position, noisePosition);
        Debug.Log(string.Format("dog '{0}': Heard noise! Distance: {1} meters", base.gameObject.name, num));
        if (num > noiseLoudness * 60f) return;
        EnrageDogOnLocalClient(noisePosition, num);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EnrageDogOnLocalClient(Vector3 targetPosition, float distanceToNoise, bool approximatePosition = true, bool fullyEnrage = false)
    {
        Debug.Log(string.Format("Mouth dog targetPos 1: {0}; distanceToNoise: {1}", targetPosition, distanceToNoise));
        if (approximatePosition)
        {
            targetPosition.y = base.transform.position.y;
            Debug.Log(string.Format("Mouth dog targetPos 2: {0}", targetPosition));
        }
        lastHeardNoisePosition = targetPosition;
        Debug.Log(string.Format("Dog lastheardnoisePosition: {0}", lastHeardNoisePosition));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ReactToOtherDogHowl(Vector3 howlPosition)
    {
        lastHeardNoisePosition = howlPosition;
        Debug.Log(string.Format("Setting lastHeardNoisePosition to {0}", howlPosition));
    }

    [ClientRpc]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void EndLungeClientRpc()
    {
        Debug.Log("Ending lunge");
        inLunge = false;
    }
}
