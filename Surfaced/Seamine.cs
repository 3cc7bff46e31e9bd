/*
 * Sets off a sea mine when the local player, that player's body or an eligible prop touches its
 * trigger, or when anything hits it. The triggering client starts its fuse at once and sends a
 * server RPC, and the relay starts the fuse on every other client. sendingExplosionRPC lets the
 * sender skip its own echo. Half a second later each client runs the explosion: an effect prefab,
 * a shake scaled by distance, falloff damage to its own player, hits on enemies it owns, chained
 * landmines and a push on nearby rigidbodies. The server then destroys the mine's parent object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameNetcodeStuff;
using Surfaced;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

public class Seamine : NetworkBehaviour, IHittable
{
    /// <summary>
    /// Set in SetOffMineAnimation and checked there, so each client lights the fuse only once;
    /// Bertha also reads it before chaining.
    /// </summary>
    public bool hasExploded;
    public ParticleSystem explosionParticle;
    public AudioSource mineAudio;
    public AudioSource mineFarAudio;
    public AudioClip mineDetonate;
    public AudioClip mineTrigger;
    public AudioClip mineBeep;
    public AudioClip mineDetonateFar;

    private bool mineActivated = true;
    /// <summary>
    /// True from the moment this client sends its explosion RPC until its own relayed ClientRpc
    /// arrives and is skipped.
    /// </summary>
    private bool sendingExplosionRPC;
    /// <summary>
    /// Filled by MineHasLineOfSight with its last linecast result.
    /// </summary>
    private RaycastHit hit;

    void Start()
    {
        StartCoroutine(StartIdleAnimation());
    }

    IEnumerator StartIdleAnimation()
    {
        while (true)
        {
            // UnityEngine.Random.Range for floats includes both ends, so the wait runs from
            // SeamineSoundMin to SeamineSoundMax seconds; it is not seeded from the map.
            yield return new WaitForSeconds(Random.Range(Plugin.BoundConfig.SeamineSoundMin.Value,
                Plugin.BoundConfig.SeamineSoundMax.Value));
            mineAudio.PlayOneShot(mineBeep, 0.1f);
            // The pitch changes after the beep, so it applies to the next sound from mineAudio.
            mineAudio.pitch = Random.Range(0.9f, 1.1f);
        }
    }


    void OnTriggerEnter(Collider other)
    {
        if (hasExploded || !mineActivated)
        {
            return;
        }

        Debug.Log(other.name);

        if (other.CompareTag("Player"))
        {
            PlayerControllerB playerCollider = other.gameObject.GetComponent<PlayerControllerB>();
            if (playerCollider != null && !playerCollider.isPlayerDead &&
                playerCollider == GameNetworkManager.Instance.localPlayerController)
            {
                TriggerMineOnLocalClientByExiting();
            }
        }
        else if (other.tag.StartsWith("PlayerRagdoll") || other.CompareTag("PhysicsProp"))
        {
            // Only a dead body of another player, or a prop whose network object this client does
            // not own, is skipped; a collider with neither component sets the mine off.
            if (other.GetComponent<DeadBodyInfo>())
            {
                if (other.GetComponent<DeadBodyInfo>().playerScript !=
                    GameNetworkManager.Instance.localPlayerController)
                {
                    return;
                }
            }
            else if (other.GetComponent<GrabbableObject>() &&
                     !other.GetComponent<GrabbableObject>().NetworkObject.IsOwner)
            {
                return;
            }

            TriggerMineOnLocalClientByExiting();
        }
    }

    private void TriggerMineOnLocalClientByExiting()
    {
        // The local fuse starts before the RPC, so the toucher sees no network delay; the flag
        // then marks the coming echo to be skipped.
        if (!hasExploded)
        {
            SetOffMineAnimation();
            sendingExplosionRPC = true;
            ExplodeMineServerRpc();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void ExplodeMineServerRpc()
    {
        // The server only relays; the ClientRpc reaches every client, the sender included.
        ExplodeMineClientRpc();
    }

    [ClientRpc]
    public void ExplodeMineClientRpc()
    {
        // The sender has already lit its fuse, so its echo only clears the flag.
        if (sendingExplosionRPC)
        {
            sendingExplosionRPC = false;
            return;
        }

        SetOffMineAnimation();
    }

    public void SetOffMineAnimation()
    {
        // A mine whose fuse already runs lights no second one, whether from another hit or
        // another client's RPC.
        if (hasExploded) return;
        hasExploded = true;
        mineAudio.PlayOneShot(mineTrigger, 1f);
        StartCoroutine(DetonateDelay());
    }

    private IEnumerator DetonateDelay()
    {
        // The blast runs half a second after the trigger sound; 0.1 s later the server destroys
        // the parent object, which takes the mine with it.
        yield return new WaitForSeconds(0.5f);
        Detonate();
        yield return new WaitForSeconds(0.1f);

        if (IsServer)
        {
            Destroy(transform.parent.gameObject);
        }
    }

    /// <summary>
    /// Marks the landmine exploded before the 0.2 s wait so nothing else sets it off in the
    /// meantime, then triggers it.
    /// </summary>
    private IEnumerator TriggerOtherMineDelayed(Landmine mine)
    {
        if (!mine.hasExploded)
        {
            mine.mineAudio.pitch = Random.Range(0.75f, 1.07f);
            mine.hasExploded = true;
            yield return new WaitForSeconds(0.2f);
            mine.SetOffMineAnimation();
        }
    }

    public void Detonate()
    {
        mineAudio.pitch = Random.Range(0.93f, 1.07f);
        mineAudio.PlayOneShot(mineDetonate, 1f);
        // The blast is one unit above the mine: 100 damage, full out to 5.7 units and falling to
        // none at 6, with hit force 6 for enemies.
        CreateExplosion(transform.position + Vector3.up, true, 100, 5.7f, 6f, 6);
    }

    public void CreateExplosion(Vector3 explosionPosition, bool spawnExplosionEffect = false, int damage = 20,
        float minDamageRange = 0f, float maxDamageRange = 1f, int enemyHitForce = 6,
        CauseOfDeath causeOfDeath = CauseOfDeath.Blast, PlayerControllerB attacker = null)
    {
        // The effect is parented to the map props container when RoundManager provides one,
        // otherwise it is created at the scene root.
        Transform parent = null;
        if (RoundManager.Instance != null && RoundManager.Instance.mapPropsContainer != null &&
            RoundManager.Instance.mapPropsContainer.transform != null)
        {
            parent = RoundManager.Instance.mapPropsContainer.transform;
        }

        if (spawnExplosionEffect)
        {
            GameObject explosionGameObject = Instantiate(StartOfRound.Instance.explosionPrefab,
                explosionPosition, Quaternion.Euler(-90f, 0f, 0f), parent);
            explosionGameObject.SetActive(true);
        }

        // Each client shakes its own camera by its own player's distance: under 14 units Big,
        // under 25 Small, farther none.
        float distanceFromLocalPlayer =
            Vector3.Distance(GameNetworkManager.Instance.localPlayerController.transform.position,
                explosionPosition);
        if (distanceFromLocalPlayer < 14f)
        {
            HUDManager.Instance.ShakeCamera(ScreenShakeType.Big);
        }
        else if (distanceFromLocalPlayer < 25f)
        {
            HUDManager.Instance.ShakeCamera(ScreenShakeType.Small);
        }

        Collider[] colliders = Physics.OverlapSphere(explosionPosition, maxDamageRange, 2621448,
            QueryTriggerInteraction.Collide);
        PlayerControllerB playerControllerB = null;
        for (int i = 0; i < colliders.Length; i++)
        {
            Collider collider = colliders[i];
            float distance = Vector3.Distance(explosionPosition, collider.transform.position);
            // Colliders within 4 units are affected regardless of cover; farther ones need a clear
            // linecast to a point 0.3 above their position.
            if (distance <= 4f ||
                !Physics.Linecast(explosionPosition, collider.transform.position + Vector3.up * 0.3f,
                    256, QueryTriggerInteraction.Ignore))
            {
                // players
                if (collider.gameObject.layer == 3)
                {
                    playerControllerB = collider.gameObject.GetComponent<PlayerControllerB>();
                    // IsOwner means this client controls that player, so each player takes damage
                    // on its own machine.
                    if (playerControllerB != null && playerControllerB.IsOwner)
                    {
                        // Damage falls linearly between the two ranges. With Detonate's 5.7 and 6,
                        // a player 5.85 away gets 1 − 0.15/0.3 = 0.5, so 50 of 100. At 5.7 or
                        // closer the player takes the full 100, and at 6 none.
                        float damageTaken = 1f - Mathf.Clamp01((distance - minDamageRange) /
                            (maxDamageRange - minDamageRange));
                        Vector3 localForward = playerControllerB.transform.position - transform.position;
                        collider.GetComponent<Rigidbody>().AddForce(localForward.normalized * 500f);
                        // The velocity given to DamagePlayer has length 30, pointing from the mine
                        // to a spot 0.75 above the player's position.
                        Vector3 bodyVelocity = Vector3.Normalize((playerControllerB.transform.position +
                                                                  Vector3.up * 0.75f -
                                                                  transform.position) * 100f) * 30f;
                        playerControllerB.DamagePlayer((int)(damage * damageTaken), true,
                            true, causeOfDeath, 0, false, bodyVelocity);
                    }
                }
                else if (collider.gameObject.layer == 21)
                {
                    Landmine landmine = collider.gameObject.GetComponentInChildren<Landmine>();
                    // Landmines closer than 6 units are set off, each through a delayed coroutine
                    // started on the landmine itself.
                    if (landmine != null && !landmine.hasExploded &&
                        distance < 6f)
                    {
                        Debug.Log("Setting off other mine");
                        landmine
                            .StartCoroutine(landmine.TriggerOtherMineDelayed(landmine));
                    }
                }
                else if (collider.gameObject.layer == 19)
                {
                    EnemyAICollisionDetect enemyCollision =
                        collider.gameObject.GetComponentInChildren<EnemyAICollisionDetect>();
                    // Enemies are hit only by their owning client, and only when closer than 4.5
                    // units.
                    if (enemyCollision != null &&
                        enemyCollision.mainScript.IsOwner && distance < 4.5f)
                    {
                        enemyCollision.mainScript.HitEnemyOnLocalClient(enemyHitForce, new Vector3(),
                            attacker);
                    }
                }
            }
        }

        // The push reaches every layer except Colliders, out to 10 units, with force 70 falling
        // off over that radius.
        int layerMask = ~LayerMask.GetMask("Colliders");

        Collider[] pushedColliders = Physics.OverlapSphere(explosionPosition, 10f, layerMask);
        for (int j = 0; j < pushedColliders.Length; j++)
        {
            Collider collider = pushedColliders[j];
            Rigidbody rigidbody = collider.GetComponent<Rigidbody>();
            if (rigidbody != null)
            {
                rigidbody.AddExplosionForce(70, explosionPosition, 10f);
            }
        }
    }

    public bool MineHasLineOfSight(Vector3 pos)
    {
        // True when the linecast from the mine to pos hits nothing on mask 256; the hit details
        // stay in the hit field.
        return !Physics.Linecast(transform.position, pos, out hit, 256);
    }

    bool IHittable.Hit(int force, Vector3 hitDirection, PlayerControllerB playerWhoHit = null, bool playHitSFX = false,
        int hitID = -1)
    {
        // Any hitter sets the mine off. Each hit sends its own RPC, and the flag check in
        // SetOffMineAnimation stops a second fuse on every client.
        SetOffMineAnimation();
        sendingExplosionRPC = true;
        ExplodeMineServerRpc();
        return true;
    }
}
