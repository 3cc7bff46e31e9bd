// Stand-in for the game's RedLocustBees: a bee swarm that spawns its hive where it starts (on the server) and guards it.
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;

public class RedLocustBees : EnemyAI
{
    public GameObject hivePrefab;
    public GrabbableObject hive;
    public Vector3 lastKnownHivePosition;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Start()
    {
        base.Start();
        if (IsServer) SpawnHiveNearEnemy();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SpawnHiveNearEnemy()
    {
        if (hivePrefab == null) return;
        var go = Instantiate(hivePrefab, transform.position, Quaternion.identity);
        go.GetComponent<NetworkObject>()?.Spawn();
        hive = go.GetComponent<GrabbableObject>();
        lastKnownHivePosition = go.transform.position;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SyncLastKnownHivePositionServerRpc(Vector3 hivePosition)
    {
        lastKnownHivePosition = hivePosition;
    }
}
