// Stand-in for the game's weed (mold) spreading: grows weed patches from a starting point and destroys weeds where they are sprayed.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AI;

public class MoldSpreadManager : MonoBehaviour
{
    public List<MoldSpore> generatedMold = new List<MoldSpore>();
    public List<MoldSpore> destroyedMold = new List<MoldSpore>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DestroyMoldAtPosition(Vector3 pos, bool playEffect = false)
    {
        int num = 0;
        MoldSpore spore;
        for (int i = generatedMold.Count - 1; i >= 0; i--)
        {
            spore = generatedMold[i];
            if (Vector3.Distance(spore.spawnPosition, pos) < 1f)
            {
                Debug.Log(string.Format("Index: {0}", i));
                num++;
                spore.markedForDestruction = true;
                generatedMold.RemoveAt(i);
                destroyedMold.Add(spore);
            }
        }
        Debug.Log(string.Format("weeds found at pos {0}: {1}", pos, num));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GenerateMold(Vector3 startingPosition, int iterations)
    {
        System.Random random = new System.Random(StartOfRound.Instance.randomMapSeed + 2);
        float minDistance = 1f;
        float spread = 3f;
        MoldSpore spore = null;
        List<MoldSpore> previousSpores = new List<MoldSpore>();
        List<MoldSpore> nextSpores = new List<MoldSpore>();
        Vector3 position = startingPosition;
        int nearby = 0;
        NavMeshHit hit;
        Vector3 offset;
        bool foundPosition = false;
        int j;
        List<MoldSpore> destroyed = destroyedMold;
        int iteration;
        float distance;
        int generation = generatedMold.Count;
        bool stemmed;
        int added = 0;
        int i;
        int duplicationCount;
        int d;
        float angle;
        Vector3 direction;
        bool tooClose;
        int k;
        previousSpores.Add(new MoldSpore { spawnPosition = startingPosition, generationId = generation });
        for (iteration = 0; iteration < iterations; iteration++)
        {
            Debug.Log(string.Format("Mold iteration {0}", iteration));
            for (i = 0; i < previousSpores.Count; i++)
            {
                Debug.Log(string.Format("previousSpores[{0}]: pos {1}, marked {2}", i, previousSpores[i].spawnPosition, previousSpores[i].markedForDestruction));
                duplicationCount = random.Next(1, 4);
                Debug.Log(string.Format("Spore duplication count: {0}", duplicationCount));
                for (d = 0; d < duplicationCount; d++)
                {
                    angle = (float)random.NextDouble() * 360f;
                    direction = Quaternion.Euler(0f, angle, 0f) * Vector3.forward;
                    offset = direction * spread;
                    position = previousSpores[i].spawnPosition + offset;
                    foundPosition = NavMesh.SamplePosition(position, out hit, spread, -1);
                    if (foundPosition) position = hit.position;
                    Debug.Log(string.Format("Mold #{0} of it#{1} pos: {2} ; {3}", new object[4] { i, iteration, position, foundPosition }));
                    nearby = 0;
                    tooClose = false;
                    for (j = 0; j < generatedMold.Count; j++)
                    {
                        distance = Vector3.Distance(generatedMold[j].spawnPosition, position);
                        if (distance < minDistance)
                        {
                            nearby++;
                            tooClose = true;
                        }
                    }
                    Debug.Log(string.Format("{0}; {1}; too close?: {2}", i, nearby, tooClose));
                    stemmed = previousSpores[i].markedForDestruction && iteration + 1 == iterations;
                    if (!foundPosition || stemmed || tooClose)
                    {
                        Debug.Log(string.Format("Spore #{0} of iteration #{1} marked for deletion; \n found spore position?: {2}; \n stemmed from destroyed spore?: {3}; \n too close to other?: {4}", new object[5] { i, iteration, foundPosition, previousSpores[i].markedForDestruction && iteration + 1 == iterations, tooClose }));
                        continue;
                    }
                    spore = new MoldSpore { spawnPosition = position, generationId = generation + added };
                    added++;
                    generatedMold.Add(spore);
                    nextSpores.Add(spore);
                    Debug.Log("Added spore");
                }
            }
            previousSpores = new List<MoldSpore>(nextSpores);
            nextSpores.Clear();
        }
        for (k = 0; k < destroyed.Count; k++)
        {
            if (Vector3.Distance(destroyed[k].spawnPosition, startingPosition) < spread * (iterations + 1))
            {
                Debug.Log("Adding mold to previously destroyed mold");
                Debug.Log(string.Format("Growing back mold at index {0}", destroyed[k].generationId));
                destroyed[k].markedForDestruction = false;
                generatedMold.Add(destroyed[k]);
            }
        }
        destroyed.RemoveAll(s => !s.markedForDestruction);
    }
}
