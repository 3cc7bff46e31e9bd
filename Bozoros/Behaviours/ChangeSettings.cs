/*
 * Applies the user's settings to a prefab whose audio sources, particle systems, balloon stands
 * and ship scan node are set in the inspector. Awake runs once and scales each group by its
 * matching setting. Volumes and emission rates are multiplied, not replaced, so each result is
 * relative to the prefab's own values.
 */
namespace Bozoros.Behaviours;

using System;
using System.Collections.Generic;

using UnityEngine;

using Unity.Netcode;

[System.Serializable]
public class ChangeSettings : MonoBehaviour
{
    // Set in prefab
    public AudioClip fireworkMusicCopyrighted;
    public ScanNodeProperties shipScanNode;

    // Set in Awake
    public List<AudioSource> fireworkMusicVolume = new List<AudioSource>();
    public List<AudioSource> fireworkExplosionVolume = new List<AudioSource>();
    public List<AudioSource> announcerVolume = new List<AudioSource>();
    public List<AudioSource> tentMusicVolume = new List<AudioSource>();
    public List<ParticleSystem> fireworkParticles = new List<ParticleSystem>();
    public List<ParticleSystem> confettiParticles = new List<ParticleSystem>();
    public List<ParticleSystem> balloonParticles = new List<ParticleSystem>();
    public List<InteractPurchasable> balloonStands = new List<InteractPurchasable>();

    private void Awake() {
        if (Plugin.Settings is null) return; // This would mean that the Plugin just didn't load right.

        // Only the first music source gets the alternate clip, and only with the streamer-friendly
        // option off; its volume is set to 0.15 before the scaling below, so a music setting of
        // 0.5 leaves it at 0.075.
        if (fireworkMusicVolume[0] != null && !Plugin.Settings.STREAMER_FRIENDLY.Value) {
            fireworkMusicVolume[0].clip = fireworkMusicCopyrighted;
            fireworkMusicVolume[0].volume = 0.15F;
        }

        ApplyVolume(Plugin.Settings.FIREWORK_MUSIC_VOLUME.Value, fireworkMusicVolume);
        ApplyVolume(Plugin.Settings.FIREWORK_EXPLOSION_VOLUME.Value, fireworkExplosionVolume);
        ApplyVolume(Plugin.Settings.ANNOUNCER_VOLUME.Value, announcerVolume);
        ApplyVolume(Plugin.Settings.TENT_MUSIC_VOLUME.Value, tentMusicVolume);

        ApplyParticleIntensity(Plugin.Settings.FIREWORK_PARTICLES.Value, fireworkParticles, true);
        ApplyParticleIntensity(Plugin.Settings.CONFETTI_PARTICLES.Value, confettiParticles);
        ApplyParticleIntensity(Plugin.Settings.BALLOON_PARTICLES.Value, balloonParticles);

        // The literal token PRICE in each hover tip becomes the configured price, so with 30 the
        // tip 'Balloon: PRICE' reads 'Balloon: 30'.
        foreach (InteractPurchasable interactable in balloonStands) {
            interactable.price = Plugin.Settings.BALLOON_PRICE.Value;
            interactable.hoverTip = interactable.hoverTip.Replace("PRICE", $"{interactable.price}");
        }

        if (shipScanNode != null) {
            shipScanNode.headerText = Plugin.Settings.MODIFY_SHIP_NODE.Value ? "Clown Car" : "Ship";
        }
    }

    /// <summary>
    /// Multiplies each source's current volume, so 1 leaves it unchanged and 0 mutes it; an empty
    /// list does nothing.
    /// </summary>
    private void ApplyVolume(float value, List<AudioSource> audioSources) {
        foreach (AudioSource source in audioSources) {
            source.volume *= value;
        }
    }

    /// <summary>
    /// Scales each system's emission rate; with firework set, every particle system below it in the
    /// hierarchy is scaled too.
    /// </summary>
    private void ApplyParticleIntensity(float multiplier, List<ParticleSystem> particleSystems, bool firework = false) {
        foreach (ParticleSystem particle in particleSystems) {
            ParticleSystem.EmissionModule emission = particle.emission;
            emission.rateOverTimeMultiplier *= multiplier;
            particle.Emit(0);

            if (!firework) continue;

            // Fireworks spawn their sparks through child systems, so caps and bursts there must be
            // scaled too. GetComponentsInChildren includes the parent itself, which was handled
            // above and is skipped.
            foreach (ParticleSystem childParticle in particle.transform.GetComponentsInChildren<ParticleSystem>()) {
                if (childParticle == particle) continue;
                ParticleSystem.MainModule main = childParticle.main;
                // The cap is truncated to an int, so 1000 at a multiplier of 0.33 becomes 330.
                main.maxParticles = (int)(main.maxParticles * multiplier);

                ParticleSystem.EmissionModule childEmission = childParticle.emission;
                childEmission.rateOverTimeMultiplier *= multiplier;

                // Get the number of bursts
                int burstCount = childEmission.burstCount;

                for (int i = 0; i < burstCount; i++) {
                    // Bursts are value copies, so the changed counts are written back with SetBurst.
                    ParticleSystem.Burst burst = childEmission.GetBurst(i);
                    // Counts are truncated back to short, so a burst of 7 at 0.5 becomes 3.
                    burst.minCount = (short)(burst.minCount * multiplier);
                    burst.maxCount = (short)(burst.maxCount * multiplier);
                    childEmission.SetBurst(i, burst);
                }

                childParticle.Emit(0);
            }
        }
    }

}
