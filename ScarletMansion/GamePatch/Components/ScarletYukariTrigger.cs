/*
 * Acts as a sinking trigger for the local player only. While that player stays inside and the
 * game's sinking conditions hold, it adds one sinking source and a movement slow, and it removes
 * them when the player leaves or the conditions lapse. Once the player has sunk to 0.9 or more, a
 * player who isn't critically injured and isn't yet marked fellInPit is teleported to the farthest
 * inside AI node and damaged; otherwise the player is killed. The sinkingLocalPlayer flag guards
 * both sides, so the player's counters are added and removed once per entry.
 */
using System.Linq;
using GameNetcodeStuff;
using ScarletMansion.ModPatch;
using ScarletMansion.ModPatch.Patches;
using UnityEngine;
namespace ScarletMansion.GamePatch.Components;

public class ScarletYukariTrigger : MonoBehaviour
{
    public bool sinkingLocalPlayer = false;
    public float movementHinderence = 1.6f;
    public float sinkingSpeedMultiplier = 0.21f;

    /// <summary>
    /// Shared by every trigger; -1 falls back to status effect audio index 0.
    /// </summary>
    public static int audioClipIndex = -1;

    private void OnTriggerStay(Collider other)
    {
        GameObject gameObject = other.gameObject;
        if (!gameObject.CompareTag("Player"))
        {
            return;
        }

        PlayerControllerB targetPlayer = gameObject.GetComponent<PlayerControllerB>();
        // Only the local player is handled, so each client applies the effects to its own player.
        if (targetPlayer != GameNetworkManager.Instance.localPlayerController)
        {
            return;
        }
        
        if (audioClipIndex == -1)
        {
            targetPlayer.statusEffectAudioIndex = 0;
        }
        else
            targetPlayer.statusEffectAudioIndex = audioClipIndex;
        if (targetPlayer.isSinking)
        {
            if (targetPlayer.sinkingValue >= 0.9f)
            {
                ScarletPlayerControllerB scarletPlayerControllerB = ScarletPlayerControllerB.GetScarletPlayerScript(targetPlayer);
                if (scarletPlayerControllerB != null && !scarletPlayerControllerB.fellInPit && !targetPlayer.criticallyInjured)
                {
                    Vector3 selfPos = scarletPlayerControllerB.transform.position;
                    // Picks the inside AI node farthest from the player; with no nodes,
                    // FirstOrDefault yields Vector3.zero.
                    var best = RoundManager.Instance.insideAINodes.Select(n => n.transform.position).OrderByDescending(n => (selfPos - n).magnitude)
                        .FirstOrDefault();
                    targetPlayer.TeleportPlayer(best);
                    int damage = ScarletNetworkManagerUtility.GetCriticalDamageToPlayer(targetPlayer);
                    targetPlayer.DamagePlayer(damage, false, true, CauseOfDeath.Suffocation);
                    if (targetPlayer.isPlayerDead)
                    {
                        Assets.onPlayerDeath.Call(new CoronerParameters(targetPlayer, CoronerDeathEnum.Void));
                    }

                    // Releases the sinking source and slow added on entry before the player is
                    // moved away.
                    StopSinkingLocalPlayer(targetPlayer);
                    ScarletNetworkManager.Instance.CreateSpawnAudioPrefab(best, targetPlayer.actualClientId);
                    // Marks the player, so a later full sink takes the kill branch instead of
                    // another teleport.
                    scarletPlayerControllerB.fellInPit = true;
                }
                else
                {
                    // Cleared before KillPlayer and restored if the player survived, so a kill
                    // that doesn't land leaves the player sinking as before.
                    targetPlayer.isSinking = false;
                    targetPlayer.KillPlayer(Vector3.zero, false, CauseOfDeath.Suffocation);
                    if (targetPlayer.isPlayerDead)
                    {
                        Assets.onPlayerDeath.Call(new CoronerParameters(targetPlayer, CoronerDeathEnum.Void));
                    }
                    else
                    {
                        targetPlayer.isSinking = true;
                    }
                }

            }
        }
        else if (sinkingLocalPlayer)
        {
            // When the conditions lapse while the player is still inside, the effects are undone
            // without waiting for an exit.
            if (!targetPlayer.CheckConditionsForSinkingInQuicksand())
            {
                StopSinkingLocalPlayer(targetPlayer);
            }
        }
        else if (targetPlayer.CheckConditionsForSinkingInQuicksand())
        {
            sinkingLocalPlayer = true;
            // Each of these is undone in StopSinkingLocalPlayer; the multiplier is multiplied here
            // and divided there, so 1 becomes 1.6 and then 1 again.
            targetPlayer.sourcesCausingSinking++;
            targetPlayer.isMovementHindered++;
            targetPlayer.hinderedMultiplier *= movementHinderence;
            targetPlayer.sinkingSpeedMultiplier = sinkingSpeedMultiplier;
        }
    }
    
    private void OnTriggerExit(Collider other)
    {
        OnExit(other);
    }
    
    /// <summary>
    /// Public so the exit logic can also be run directly with a collider.
    /// </summary>
    public void OnExit(Collider other)
    {
        if (!sinkingLocalPlayer) {
            Plugin.logger.LogDebug("Yukari is not sinking local player");
            return;
        }

        Plugin.logger.LogDebug("Yukari is sinking something");
        GameObject gameObject = other.gameObject;
        if (!gameObject.CompareTag("Player")) {
            return;
        }
        Plugin.logger.LogDebug("Yukari is sinking a player");

        
        PlayerControllerB targetPlayer = gameObject.GetComponent<PlayerControllerB>();
        if (targetPlayer != GameNetworkManager.Instance.localPlayerController)
        {
            return;
        }
        
        Plugin.logger.LogDebug("Yukari is sinking local player");
        StopSinkingLocalPlayer(targetPlayer);
    }
    
    private void StopSinkingLocalPlayer(PlayerControllerB player)
    {
        if (!sinkingLocalPlayer)
            return;
        
        Plugin.logger.LogDebug("Stopping");
        sinkingLocalPlayer = false;
        // Clamped so an unmatched stop never takes the counters below 0 or the multiplier below 1.
        player.sourcesCausingSinking = Mathf.Clamp(player.sourcesCausingSinking - 1, 0, 100);
        player.isMovementHindered = Mathf.Clamp(player.isMovementHindered - 1, 0, 100);
        player.hinderedMultiplier = Mathf.Clamp(player.hinderedMultiplier / movementHinderence, 1f, 100f);
    }
}
