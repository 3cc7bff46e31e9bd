/*
 * Implements a held knife that a player swings to hit things and can buff by stabbing themselves.
 * A swing starts in ItemActivate, which records the wielder in previousPlayerHeldBy. On the owning
 * client it then runs HitKnife, which sphere-casts, deals damage and sends the hit surface through
 * the HitShovel RPC pair so other clients play the sounds. Buffing passes from BuffShovelServerRpc
 * to BuffShovelClientRpc to BuffCoroutine on every client, which damages the player and sets
 * buffed; the next damaging hit clears it through the UnBuff RPC pair. While the LinkKnifeToMaid
 * RPCs have set parentMaid, LateUpdate pins the knife to that maid until a player equips it.
 */
using DunGen;
using GameNetcodeStuff;
using LethalLib.Modules;
using ScarletMansion.GamePatch.Components;
using ScarletMansion.GamePatch.Enemies;
using ScarletMansion.ModPatch;
using ScarletMansion.ModPatch.Patches;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem.XR;
using static ScarletMansion.GamePatch.Enemies.MaidVariant;

namespace ScarletMansion.GamePatch.Items;
    
public class ScarletKnife : GrabbableObject
{
    public AudioSource knifeAudio;

    public PlayerControllerB previousPlayerHeldBy;

    /// <summary>
    /// Hits from the latest swing sorted nearest first, so ground and targets are handled in order
    /// of distance.
    /// </summary>
    private List<RaycastHit> objectsHitByKnifeList = [];

    /// <summary>
    /// Raw result of the swing's SphereCastAll, replaced on every swing before being sorted into
    /// objectsHitByKnifeList.
    /// </summary>
    private RaycastHit[] objectsHitByKnife;

    private int knifeMask = 11012424; // pre-computed layermask;

    public int knifeHitForce;

    public AudioClip[] hitSFX;

    public AudioClip[] swingSFX;

    /// <summary>
    /// Realtime of the last damaging hit; HitKnife deals damage only when more than 0.43 seconds
    /// have passed since it, so one sweep that touches several hittables damages at most one of
    /// them.
    /// </summary>
    private float timeAtLastDamageDealt;

    public ParticleSystem bloodParticle;

    [Header("Scarlet")]
    public MaidVariant parentMaid;

    /// <summary>
    /// Set at the end of BuffCoroutine; the next damaging hit uses buffed damage and then clears it
    /// on all clients through UnBuffShovelServerRpc.
    /// </summary>
    public bool buffed = false;

    [Header("Buff Animations")]
    public ParticleSystem buffedParticleSystem;

    public MeshRenderer knifeRenderer;

    public override void EquipItem()
    {
        base.EquipItem();
        playerHeldBy.equippedUsableItemQE = true;
        parentMaid = null; // on equip, unlink any parent maid
    }

    public override void LateUpdate()
    {
        // Base LateUpdate runs first so the maid-follow assignments below override any placement
        // it did this frame.
        base.LateUpdate();
        // linked to a maid, so follow their bone
        if (parentMaid)
        {
            this.transform.position = parentMaid.knifeRenderTransform.position;
            this.transform.rotation = parentMaid.knifeRenderTransform.rotation;
        }
    }


    public override void ItemActivate(bool used, bool buttonDown = true)
    {
        if (playerHeldBy != null)
        {
            // Swings are ignored while the wielder is busy, for example during the buff stab,
            // where BuffCoroutine sets activatingItem.
            if (playerHeldBy.activatingItem)
            {
                return;
            }

            RoundManager.PlayRandomClip(knifeAudio, swingSFX, randomize:true, 1f, 0, 1000);

            previousPlayerHeldBy = playerHeldBy; // who is using the item so we can play our animation locally

            if (playerHeldBy.IsOwner)
            {
                playerHeldBy.playerBodyAnimator.SetTrigger("UseHeldItem1");
            }
        }

        // Only the item's owner resolves the hit; other clients learn the outcome through
        // HitShovelClientRpc.
        if (IsOwner)
        {
            HitKnife();
        }
    }

    public override void ItemInteractLeftRight(bool right)
    {
        base.ItemInteractLeftRight(right);
        if (playerHeldBy != null)
        {
            // Buff only on the left input, when not already buffed, from the wielder's own client,
            // while not busy and outside the ship phase.
            if (!right && !buffed &&
                playerHeldBy.IsOwner &&
                !playerHeldBy.activatingItem &&
                !StartOfRound.Instance.inShipPhase)
            {
                // The player converts to a NetworkBehaviourReference; the server relays it so
                // every client runs BuffCoroutine for that player.
                BuffShovelServerRpc(playerHeldBy);
            }
        }
    }


    public void HitKnife(bool cancel = false) // meant to be ran on clients that are swinging the knife
    {
        if (previousPlayerHeldBy == null)
        {
            Plugin.logger.LogError("Previousplayerheldby is null on this client when HitShovel is called.");
            return;
        }

        // Cleared first so the wielder can act again even when the swing is cancelled or hits
        // nothing.
        previousPlayerHeldBy.activatingItem = false; // Not anymore!

        bool hitSomething = false;
        bool hitEnemy = false;
        // -1 means no ground surface tag matched; both the owner and HitShovelClientRpc check for
        // it before indexing footstepSurfaces.
        int selectedSurfaces = -1;

        if (!cancel) // This actually hits the knife
        {
            previousPlayerHeldBy.twoHanded = false;

            // Sweeps a sphere of radius 0.3 for 0.75 units along the camera's forward from a start
            // 0.1 to its right, including trigger colliders.
            objectsHitByKnife = Physics.SphereCastAll(
                previousPlayerHeldBy.gameplayCamera.transform.position +
                previousPlayerHeldBy.gameplayCamera.transform.right * 0.1f,
                0.3f,
                previousPlayerHeldBy.gameplayCamera.transform.forward,
                0.75f,
                knifeMask,
                QueryTriggerInteraction.Collide);

            objectsHitByKnifeList = objectsHitByKnife.OrderBy(x => x.distance).ToList();

            for (int i = 0; i < objectsHitByKnifeList.Count; i++)
            {
                // the knife hit ground
                if (objectsHitByKnifeList[i].transform.gameObject.layer == 8 || objectsHitByKnifeList[i].transform.gameObject.layer == 11)
                {
                    hitSomething = true;
                    string tag = objectsHitByKnifeList[i].collider.gameObject.tag;
                    for (int j = 0; j < StartOfRound.Instance.footstepSurfaces.Length; j++)
                    {
                        if (StartOfRound.Instance.footstepSurfaces[j].surfaceTag == tag)
                        {
                            selectedSurfaces = j;
                            break;
                        }
                    }
                }
                else
                {
                    // we hit a hit-able object
                    bool findObjectHittingShovel = objectsHitByKnifeList[i].transform.TryGetComponent<IHittable>(out var hittable) 
                                                   && objectsHitByKnifeList[i].transform != previousPlayerHeldBy.transform 
                                                   && (objectsHitByKnifeList[i].point == Vector3.zero || !Physics.Linecast(previousPlayerHeldBy.gameplayCamera.transform.position, objectsHitByKnifeList[i].point, out _, StartOfRound.Instance.collidersAndRoomMaskAndDefault));
                    
                    if (!findObjectHittingShovel)
                    {
                        continue;
                    }

                    hitSomething = true;
                    Vector3 hitDirection = previousPlayerHeldBy.gameplayCamera.transform.forward;
                    try
                    {
                        // Example: two hittables in one sweep; the first sets the timestamp, the
                        // second sees a difference of 0 and takes no damage, yet still sets
                        // hitEnemy.
                        if (Time.realtimeSinceStartup - timeAtLastDamageDealt > 0.43f)
                        {
                            timeAtLastDamageDealt = Time.realtimeSinceStartup;
                            if (buffed)
                            {
                                IHittable target;
                                int damage;
                                // A buffed hit on any player lands on the wielder instead, with
                                // damage from GetDamageToPlayer; other targets take a flat 40.
                                if (hittable is PlayerControllerB)
                                {
                                    target = previousPlayerHeldBy;
                                    damage = GetDamageToPlayer(previousPlayerHeldBy);
                                }
                                else
                                {
                                    target = hittable;
                                    damage = 40;
                                }
                                target.Hit(
                                    damage,
                                    hitDirection,
                                    previousPlayerHeldBy,
                                    playHitSFX: true);
                                if (target is PlayerControllerB victim && victim.isPlayerDead)
                                {
                                    Assets.onPlayerDeath.Call(new CoronerParameters(victim, CoronerDeathEnum.KnifeFriendlyFire));
                                }
                                // Any damaging buffed hit ends the buff on all clients.
                                UnBuffShovelServerRpc();
                            }
                            else
                            {
                                hittable.Hit(
                                    knifeHitForce,
                                    hitDirection,
                                    previousPlayerHeldBy,
                                    playHitSFX: true);

                                if (hittable is PlayerControllerB playerControllerB && playerControllerB.isPlayerDead)
                                {
                                    Assets.onPlayerDeath.Call(new CoronerParameters(playerControllerB, CoronerDeathEnum.Knife));
                                }
                            }
                            bloodParticle.Play(withChildren: true);
                        }

                        // Set even when the cooldown skipped the damage, which still suppresses
                        // the surface sound below.
                        hitEnemy = true;
                    }
                    catch (Exception e)
                    {
                        Plugin.logger.LogError($"Exception caught when hitting object with shovel from player #{previousPlayerHeldBy.playerClientId}: {e}");
                    }
                }
            }
        }
        // With nothing hit, no sound, noise or RPC is sent.
        if (!hitSomething)
        {
            return;
        }
        RoundManager.PlayRandomClip(knifeAudio, hitSFX, randomize:true, 1f, 0, 1000);
        // Makes a game noise at the knife's position with range 17 and loudness 0.8.
        UnityEngine.Object.FindObjectOfType<RoundManager>().PlayAudibleNoise(base.transform.position, 17f, 0.8f, 0, isInElevator: false, 0);
        // The surface sound plays only when the swing reached no hittable and a ground tag
        // matched.
        if (!hitEnemy && selectedSurfaces != -1)
        {
            this.knifeAudio.PlayOneShot(StartOfRound.Instance.footstepSurfaces[selectedSurfaces].hitSurfaceSFX);
            WalkieTalkie.TransmitOneShotAudio(this.knifeAudio, StartOfRound.Instance.footstepSurfaces[selectedSurfaces].hitSurfaceSFX, 1f);
        }
        // The server forwards the surface index to every client; the owner skips it in
        // HitShovelClientRpc because it already played the sounds here.
        HitShovelServerRpc(selectedSurfaces);
    }

    public int GetDamageToPlayer(PlayerControllerB player)
    {
        // Reads the player's stabbedSelf flag before setting it, so the first call for a player
        // passes false and later calls pass true to GetCriticalDamageToPlayer; without the player
        // script the damage is a fixed 95.
        ScarletPlayerControllerB playerScript = ScarletPlayerControllerB.GetScarletPlayerScript(player);
        if (playerScript == null)
        {
            return 95;
        }
        bool stabbedSelf = playerScript.stabbedSelf;
        playerScript.stabbedSelf = true;
        return ScarletNetworkManagerUtility.GetCriticalDamageToPlayer(player, stabbedSelf);
    }


    [ServerRpc]
    public void HitShovelServerRpc(int hitSurfaceID)
    {
        HitShovelClientRpc(hitSurfaceID);
    }

    [ClientRpc]
    public void HitShovelClientRpc(int hitSurfaceID)
    {
        // The owner already played the hit and surface sounds in HitKnife.
        if (!base.IsOwner)
        {
            RoundManager.PlayRandomClip(knifeAudio, hitSFX, randomize: true, 1f, 0, 1000);
            if (hitSurfaceID != -1)
            {
                HitSurfaceWithKnife(hitSurfaceID);
            }
        }
    }


    private void HitSurfaceWithKnife(int hitSurfaceID)
    {
        knifeAudio.PlayOneShot(StartOfRound.Instance.footstepSurfaces[hitSurfaceID].hitSurfaceSFX);
        WalkieTalkie.TransmitOneShotAudio(knifeAudio, StartOfRound.Instance.footstepSurfaces[hitSurfaceID].hitSurfaceSFX, 1f);
    }

    [ServerRpc(RequireOwnership = false)]
    public void BuffShovelServerRpc(NetworkBehaviourReference playerReference)
    {
        BuffShovelClientRpc(playerReference);
    }

    [ClientRpc]
    public void BuffShovelClientRpc(NetworkBehaviourReference playerReference)
    {
        if (playerReference.TryGet(out PlayerControllerB player))
        {
            StartCoroutine(BuffCoroutine(player));
        }
    }
    
    /// <summary>
    /// Runs on every client: plays the stab animation and blocks swings and buffing through
    /// activatingItem for 0.25 seconds before the damage, so each client also flips stabbedSelf
    /// through GetDamageToPlayer.
    /// </summary>
    public IEnumerator BuffCoroutine(PlayerControllerB player)
    {
        player.playerBodyAnimator.SetTrigger("UseHeldItem1");
        player.activatingItem = true;
        yield return new WaitForSeconds(0.25f);
        int damage = GetDamageToPlayer(player);
        Plugin.logger.LogInfo(damage);
        player.DamagePlayer(
            damage, // will leave enough hp for them to be incapacitated
            hasDamageSFX: true,
            callRPC: true,
            CauseOfDeath.Stabbing
        );
        if (player.isPlayerDead)
        {
            Assets.onPlayerDeath.Call(new CoronerParameters(player, CoronerDeathEnum.KnifeFeed));
        }

        bloodParticle.Play(withChildren: true);
        RoundManager.PlayRandomClip(knifeAudio, hitSFX, randomize: true, 1f, 0, 1000);
        buffed = true;
        buffedParticleSystem.Play();
        // The red material marks the buffed state; UnBuffShovelClientRpc resets it to white.
        knifeRenderer.material.color = Color.red;
        player.activatingItem = false;
    }

    [ServerRpc(RequireOwnership = false)]
    public void UnBuffShovelServerRpc()
    {
        UnBuffShovelClientRpc();
    }

    [ClientRpc]
    public void UnBuffShovelClientRpc()
    {
        // Clears the buff on every client so all clients agree on the damage mode and visuals.
        buffed = false;
        buffedParticleSystem.Stop();
        knifeRenderer.material.color = Color.white;
    }

    [ServerRpc]
    public void LinkKnifeToMaidServerRpc(NetworkBehaviourReference maidReference)
    {
        LinkKnifeToMaidClientRpc(maidReference);
    }

    [ClientRpc]
    public void LinkKnifeToMaidClientRpc(NetworkBehaviourReference maidReference)
    {
        if (maidReference.TryGet(out MaidVariant maid))
        {
            // From here LateUpdate keeps the knife on the maid's knife transform until EquipItem
            // clears parentMaid.
            parentMaid = maid;
        }
        else
        {
            Plugin.logger.LogWarning("Could not get parent maid for scarlet maid. Spooky I guess");
        }
    }
}
