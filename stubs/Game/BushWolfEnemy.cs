// Stand-in for the game's fox enemy (the bush wolf), which hides in weed patches and drags players in.
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public class BushWolfEnemy : EnemyAI
{
    public float spottedMeter;
    public PlayerControllerB watchedPlayer;
    public GameObject mostProminentSpore;

    /// <summary>
    /// The game's fox hides in weeds and drags players in, but this Update only tracks who watches
    /// it and whom it targets, and never moves or attacks.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Update()
    {
        base.Update();
        Vector3 position = base.transform.position;
        Vector3 forward = base.transform.forward;
        PlayerControllerB[] players = StartOfRound.Instance.allPlayerScripts;
        PlayerControllerB closestPlayer = null;
        PlayerControllerB watchingPlayer = null;
        Vector3 toPlayer = Vector3.zero;
        Vector3 playerForward = Vector3.zero;
        float closestDistance = float.MaxValue;
        float watchedAngle = 180f;
        float spotRate = 0.4f;
        float hideRange = 20f;
        int watchers = 0;
        int i;
        bool watched = false;
        float distance = 0f;
        float angle = 0f;
        Debug.Log(string.Format("Fox spotted meter: {0}", spottedMeter));
        if (isEnemyDead) return;
        Debug.Log("Fox A");
        for (i = 0; i < players.Length; i++)
        {
            if (players[i] == null || !players[i].isPlayerControlled || players[i].isPlayerDead) continue;
            toPlayer = players[i].transform.position - position;
            playerForward = players[i].transform.forward;
            distance = toPlayer.magnitude;
            angle = Vector3.Angle(playerForward, -toPlayer);
            Debug.Log(string.Format("Fox C; {0}; {1}", distance, angle));
            if (distance < closestDistance)
            {
                Debug.Log("Fox D");
                closestDistance = distance;
                closestPlayer = players[i];
            }
            if (distance < hideRange && angle < 60f)
            {
                Debug.Log("Fox E");
                watchers++;
                if (angle < watchedAngle)
                {
                    Debug.Log("Fox F");
                    watchedAngle = angle;
                    watchingPlayer = players[i];
                }
            }
        }
        Debug.Log("Fox B");
        watched = watchers > 0;
        if (watched)
        {
            Debug.Log("Fox G");
            spottedMeter = Mathf.Min(spottedMeter + Time.deltaTime * spotRate * watchers, 1f);
            watchedPlayer = watchingPlayer;
        }
        else
        {
            Debug.Log("Fox H");
            spottedMeter = Mathf.Max(spottedMeter - Time.deltaTime * spotRate, 0f);
        }
        if (closestPlayer != null && Vector3.Angle(forward, closestPlayer.transform.position - position) < 90f)
        {
            Debug.Log("Fox I");
            targetPlayer = closestPlayer;
        }
        if (spottedMeter >= 1f)
        {
            Debug.Log("Fox J");
            targetPlayer = watchedPlayer;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public GameObject GetBiggestWeedPatch()
    {
        GameObject[] array = GameObject.FindGameObjectsWithTag("MoldSpore");
        GameObject best = null;
        int most = 0;
        int num = 0;
        Vector3 position;
        float range = 4f;
        if (array == null || array.Length == 0)
        {
            Debug.Log("Bush wolf: No game objects found with spore tag; cancelling");
            return null;
        }
        for (int i = 0; i < array.Length; i++)
        {
            num = 0;
            position = array[i].transform.position;
            for (int j = 0; j < array.Length; j++)
            {
                if (j != i && Vector3.Distance(position, array[j].transform.position) < range) num++;
            }
            Debug.Log(string.Format("{0}: Mold spore {1} at {2} surrounded by {3}", new object[4] { i, array[i].gameObject.name, array[i].transform.position, num }));
            if (num > most)
            {
                most = num;
                best = array[i];
            }
        }
        Debug.Log(string.Format("Bush wolf: Most surrounding spores is {0}", most));
        if (most == 0)
        {
            Debug.Log("Bush wolf: All spores found were lone spores; cancelling");
            return null;
        }
        mostProminentSpore = best;
        return best;
    }
}
