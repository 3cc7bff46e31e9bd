/*
 * A large networked mine that a client sets off when its own living player, its own player's dead
 * body or a prop it owns enters the trigger, or when its player hits the mine. That client marks
 * the mine exploded and sends a server RPC. The server relays it to every client, and each client
 * then runs the same five-second fuse, explosion and teardown locally. The explosion uses rings
 * sized by the config. Each client damages only its own player and the enemies it owns, sets off
 * nearby landmines and seamines, and pushes rigidbodies. When the sequence ends, the server
 * despawns the mine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameNetcodeStuff;
using Surfaced;
using Unity.Netcode;
using UnityEngine;

public class Bertha : NetworkBehaviour, IHittable
{
    /// <summary>
    /// Set on the triggering client before its RPC goes out, and on every client when the relay
    /// arrives; once true, the trigger and hit paths do nothing more.
    /// </summary>
    public bool hasExploded;
    public GameObject BoomLight;
    public ParticleSystem explosionParticle;
    public AudioSource mineAudio;
    public AudioSource FarAudio;
    public AudioSource PingAudio;
    public AudioClip mineDetonate;
    public AudioClip mineTrigger;
    public AudioClip mineBeep;
    public AudioClip BerthaBoom;
    /// <summary>
    /// Seeded in Start; it sets the idle beep interval and the pitch of mineAudio.
    /// </summary>
    private System.Random random;
    /// <summary>
    /// Kept apart from hasExploded because the triggering client has already set hasExploded when
    /// its own relayed ClientRpc arrives, and that client still has to start its fuse.
    /// </summary>
    private bool fuseLit;

    void Start()
    {
        // Seeded from the round's map seed plus a constant, so clients with the same seed draw the
        // same values for as long as they make the same calls.
        random = new System.Random(StartOfRound.Instance.randomMapSeed + 23);
        StartCoroutine(StartIdleAnimation());
    }

    IEnumerator StartIdleAnimation()
    {
        while (true)
        {
            // System.Random.Next excludes its upper bound, so the wait is a whole number of
            // seconds from 20 to 39.
            yield return new WaitForSeconds(random.Next(20, 40));
            PingAudio.PlayOneShot(mineBeep, 0.1f);
            // The new pitch, from 0.9 up to 1.1, affects later sounds on mineAudio, not this beep,
            // which plays through PingAudio.
            mineAudio.pitch = ((float)random.NextDouble() * 0.2f) + 0.9f;
        }
    }


    void OnTriggerEnter(Collider other)
    {
        if (hasExploded)
        {
            return;
        }

        // Each client reacts only to its own living player, so a contact sends one request, from
        // the client that controls that player.
        if (other.CompareTag("Player"))
        {
            PlayerControllerB playerCollider = other.gameObject.GetComponent<PlayerControllerB>();
            if (playerCollider != null && !playerCollider.isPlayerDead &&
                playerCollider == GameNetworkManager.Instance.localPlayerController)
            {
                // The index is passed through both RPCs; if the player is not in allPlayerScripts,
                // IndexOf returns -1 and the blast has no attacker.
                TriggerMineOnLocalClientByExiting(Array.IndexOf(StartOfRound.Instance.allPlayerScripts, playerCollider));
            }
        }
        else if (other.tag.StartsWith("PlayerRagdoll") || other.CompareTag("PhysicsProp"))
        {
            // A ragdoll has to be a dead body of the local player, a prop an owned grabbable. One
            // that lacks its component is ignored.
            if (other.tag.StartsWith("PlayerRagdoll") && (other.GetComponent<DeadBodyInfo>() == null ||
                other.GetComponent<DeadBodyInfo>().playerScript != GameNetworkManager.Instance.localPlayerController))
            {
                return;
            }

            if (other.CompareTag("PhysicsProp") && (other.GetComponent<GrabbableObject>() == null ||
                !other.GetComponent<GrabbableObject>().NetworkObject.IsOwner))
            {
                return;
            }

            // Bodies and props carry no player index, so -1 is sent and CreateExplosion gets a
            // null attacker.
            TriggerMineOnLocalClientByExiting(-1);
        }
    }

    private void TriggerMineOnLocalClientByExiting(int playerIndex)
    {
        // Setting the flag before the RPC stops later trigger entries and hits on this client from
        // sending more requests while the relay is under way.
        if (!hasExploded)
        {
            hasExploded = true;
            ExplodeMineServerRpc(playerIndex);
        }
    }

    /// <summary>
    /// RequireOwnership is off so whichever client saw the contact can ask; the server only
    /// forwards the index to all clients.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    public void ExplodeMineServerRpc(int playerIndex)
    {
        ExplodeMineClientRpc(playerIndex);
    }

    [ClientRpc]
    public void ExplodeMineClientRpc(int playerIndex)
    {
        // A second trigger from another client in the same moment lights no second fuse.
        if (fuseLit) return;
        fuseLit = true;
        hasExploded = true;
        // Indices of -1 or below map to no player; any other index is read straight from
        // allPlayerScripts.
        SetOffMineAnimation(playerIndex <= -1 ? null : StartOfRound.Instance.allPlayerScripts[playerIndex]);
    }

    public void SetOffMineAnimation(PlayerControllerB playerWhoCollided = null)
    {
        mineAudio.PlayOneShot(mineTrigger, 1f);
        HUDManager.Instance.ShakeCamera(ScreenShakeType.Long);
        StartCoroutine(DetonateDelay(playerWhoCollided));
    }

    private IEnumerator DetonateDelay(PlayerControllerB playerWhoCollided)
    {
        // After a 5 s fuse the blast fires with the light on. 0.1 s later the sibling named
        // BigBertha is hidden. After 0.2 s more the light goes off and every child collider is
        // disabled, so the wreck can no longer be touched or hit.
        yield return new WaitForSeconds(5f);
        Detonate(playerWhoCollided);
        BoomLight.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        transform.parent.transform.Find("BigBertha").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        BoomLight.SetActive(false);
        foreach (var collider in GetComponentsInChildren<Collider>())
        {
            collider.enabled = false;
        }

        // The object stays 10 s more before the server, the only side that may despawn a network
        // object, removes it for every client.
        yield return new WaitForSeconds(10f);
        if (IsServer)
        {
            NetworkObject.Despawn();
        }
    }

    public void Detonate(PlayerControllerB playerWhoCollided = null)
    {
        // Pitch falls between 0.93 and 1.07 and is drawn from the seeded generator.
        mineAudio.pitch = ((float)random.NextDouble() * 0.14f) + 0.93f;
        mineAudio.PlayOneShot(mineDetonate, 2f);
        FarAudio.PlayOneShot(BerthaBoom, 1f);
        HUDManager.Instance.ShakeCamera(ScreenShakeType.VeryStrong);
        // The blast is centred one unit above the mine, with 33 as the outer ring's base damage
        // and 6 as the hit force given to enemies.
        CreateExplosion(transform.position + Vector3.up, 33, 6, CauseOfDeath.Blast, playerWhoCollided);
    }

    /// <summary>
    /// Ring radii come from the config: BerthaInstakillRange instant kill, BerthaSightKillRange
    /// kill with line of sight, BerthaKnockbackRange scaled damage and overlap radius. The rings
    /// are checked in that order, so each is expected to be no larger than the next.
    /// </summary>
    public void CreateExplosion(Vector3 explosionPosition, int damage = 20, int enemyHitForce = 6,
        CauseOfDeath causeOfDeath = CauseOfDeath.Blast, PlayerControllerB attacker = null)
    {
        float instantKillRange = Plugin.BoundConfig.BerthaInstakillRange.Value;
        float maxRange = Plugin.BoundConfig.BerthaSightKillRange.Value;
        float damageRange = Plugin.BoundConfig.BerthaKnockbackRange.Value;
        int enemiesMask = 0;

        explosionParticle.Play();

        // With KillEnemies off, the Enemies layer is left out of the mask, so the sphere query
        // does not return colliders on it.
        if (Plugin.BoundConfig.KillEnemies.Value)
        {
            enemiesMask = StartOfRound.Instance.collidersRoomMaskDefaultAndPlayers |
                          LayerMask.GetMask("Enemies", "MapHazards");
        }
        else
        {
            enemiesMask = StartOfRound.Instance.collidersRoomMaskDefaultAndPlayers | LayerMask.GetMask("MapHazards");
        }

        // QueryTriggerInteraction.Collide makes trigger colliders count too; the sphere uses the
        // knockback range, the outermost ring.
        Collider[] colliders = Physics.OverlapSphere(explosionPosition, damageRange,
            enemiesMask, QueryTriggerInteraction.Collide);

        List<PlayerControllerB> playersInInstanceDamaged = new List<PlayerControllerB>();

        foreach (Collider hit in colliders)
        {
            // Distance is measured to the collider's transform position, not to its nearest
            // surface.
            float distance = Vector3.Distance(explosionPosition, hit.transform.position);

            Vector3 localForward;
            // players
            if (hit.gameObject.layer == 3)
            {
                var playerControllerB = hit.GetComponent<PlayerControllerB>();
                // Each client damages only its own player, so every player is hurt by the client
                // that controls it.
                if (playerControllerB != null && playerControllerB == GameNetworkManager.Instance.localPlayerController)
                {
                    playersInInstanceDamaged.Add(playerControllerB);


                    Vector3 force = (playerControllerB.transform.position - transform.position);
                    localForward = force.normalized;

                    // Inner ring: no line of sight is needed; the player takes 999 damage and a
                    // 500-unit push away from the mine, then is skipped for the rest of this
                    // blast.
                    if (distance <= instantKillRange)
                    {
                        localForward *= 500f;

                        playerControllerB.DamagePlayer(999, true,
                            true, causeOfDeath,
                            6, false, localForward);
                        HUDManager.Instance.ShakeCamera(ScreenShakeType.VeryStrong);
                        continue;
                    }


                    // Middle ring: the same lethal damage with a 400-unit push, but only if
                    // nothing blocks the line from the mine to the player's camera.
                    if (distance <= maxRange &&
                        MineHasLineOfSight(playerControllerB.gameplayCamera.transform.position))
                    {
                        HUDManager.Instance.ShakeCamera(ScreenShakeType.VeryStrong);
                        localForward *= 400f;

                        playerControllerB.DamagePlayer(999, true,
                            true, causeOfDeath,
                            6, false, localForward);
                        continue;
                    }


                    // Reached past the sight ring, or inside it when blocked, in which case this
                    // check fails too. Damage falls linearly to zero at the edge: with damageRange
                    // 20 and a player 15 away, 33 × (1 − 0.75) = 8.25, truncated to 8.
                    if (distance <= damageRange &&
                        MineHasLineOfSight(playerControllerB.gameplayCamera.transform.position))
                    {
                        localForward *= Plugin.BoundConfig.Knockbackmultiplier.Value;
                        HUDManager.Instance.ShakeCamera(ScreenShakeType.Big);
                        int damageTaken = (int)(damage * (1f - Mathf.Clamp01(distance / damageRange)));
                        playerControllerB.DamagePlayer(damageTaken, true, true, causeOfDeath, 6, false,
                            localForward);
                        if (!playerControllerB.isPlayerDead)
                        {
                            // Only survivors get the knockback, which is the unit direction times
                            // the configured multiplier, added to their external forces.
                            playerControllerB.externalForces += localForward;
                        }
                    }
                }
            }

            // Not an else of the player branch, but a collider has only one layer, so at most one
            // branch runs for it.
            if (hit.gameObject.layer == 19)
            {
                EnemyAICollisionDetect enemyCollision =
                    hit.GetComponentInChildren<EnemyAICollisionDetect>();
                // Enemies are hit only by the client that owns them, and only within the
                // sight-kill range with a clear line from the mine.
                if (enemyCollision != null && enemyCollision.mainScript.IsOwner &&
                    distance <= maxRange && MineHasLineOfSight(hit.transform.position))
                {
                    enemyCollision.mainScript.HitEnemyOnLocalClient(enemyHitForce, new Vector3(), attacker);
                }
            }
            else if (hit.gameObject.layer == 21)
            {
                Landmine landmine = hit.GetComponentInChildren<Landmine>();
                if (landmine != null && !landmine.hasExploded &&
                    distance <= damageRange && MineHasLineOfSight(hit.transform.position))
                {
                    // The coroutine is started on the landmine itself, so it belongs to that
                    // landmine rather than to this mine.
                    landmine
                        .StartCoroutine(landmine.TriggerOtherMineDelayed(landmine));
                }
            }
        }

        // Seamines are found across the whole scene rather than through the sphere query. Every
        // client sets off each unexploded one within the sight-kill range locally, and the
        // seamine's own flag stops a second fuse.
        var seamines = FindObjectsByType<Seamine>(FindObjectsSortMode.InstanceID);

        foreach (var mine in seamines)
        {
            float distance = Vector3.Distance(explosionPosition, mine.transform.position);
            if (!mine.hasExploded)
            {
                if (distance <= maxRange)
                {
                    // in range
                    mine.SetOffMineAnimation();
                }
            }
        }

        // A second query, on collidersAndRoomMaskAndDefault, pushes any rigidbody within the
        // knockback range with force 1000, falling off over that same radius.
        Collider[] pushedColliders = Physics.OverlapSphere(explosionPosition, damageRange,
            StartOfRound.Instance.collidersAndRoomMaskAndDefault);
        foreach (Collider collider in pushedColliders)
        {
            Rigidbody rigidbody = collider.GetComponent<Rigidbody>();
            rigidbody?.AddExplosionForce(1000, explosionPosition, damageRange);
        }
    }

    public bool MineHasLineOfSight(Vector3 pos)
    {
        // True when nothing on collidersAndRoomMaskAndDefault lies between the mine's own
        // position, not the raised blast centre, and pos; trigger volumes are ignored and never
        // block sight.
        return !Physics.Linecast(transform.position, pos, out _,
            StartOfRound.Instance.collidersAndRoomMaskAndDefault, QueryTriggerInteraction.Ignore);
    }

    bool IHittable.Hit(int force, Vector3 hitDirection, PlayerControllerB playerWhoHit = null, bool playHitSFX = false,
        int hitID = -1)
    {
        // Hits by other clients' players are rejected, so only the hitter's client sends the
        // request.
        if (playerWhoHit != GameNetworkManager.Instance.localPlayerController)
        {
            return false;
        }

        // Goes through the trigger path, so repeated hits send one RPC.
        TriggerMineOnLocalClientByExiting(playerWhoHit != null ? Array.IndexOf(StartOfRound.Instance.allPlayerScripts, playerWhoHit) : -1);
        return true;
    }
}
