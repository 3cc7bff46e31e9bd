// Stand-in for the engine's audio and animation: sources that remember what they play and output the playing clip, clips that hold their samples, an animator that remembers its parameters and triggers, particle systems.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples { get; set; } = 44100;
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 1;
        private float[] data;
        public bool GetData(float[] data, int offsetSamples) { for (int i = 0; i < data.Length; i++) data[i] = Sample(offsetSamples * channels + i); return true; }
        public bool SetData(float[] data, int offsetSamples) { this.data ??= new float[samples * channels]; for (int i = 0; i < data.Length; i++) this.data[(offsetSamples * channels + i) % this.data.Length] = data[i]; return true; }
        internal float Sample(int i) => data == null ? 0f : data[i % data.Length];
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        private float startedAt = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float time { get => isPlaying ? Time.time - startedAt : 0f; set => startedAt = Time.time - value; }
        public int timeSamples => clip == null ? 0 : (int)(time * clip.frequency) % clip.samples;

        /// <summary>Every clip this source was told to play, in order (PlayOneShot included).</summary>
        public List<AudioClip> played = new List<AudioClip>();

        public bool isPlaying => startedAt >= 0f && clip != null && (loop || Time.time - startedAt < clip.length / Math.Max(Math.Abs(pitch), 0.01f));
        public void Play() { startedAt = Time.time; played.Add(clip); }
        /// <summary>
        /// These delayed starts begin playing at once, unlike Unity, which waits for the delay or
        /// the scheduled time.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void PlayScheduled(double time) => Play();
        public void PlayOneShot(AudioClip c) => PlayOneShot(c, 1f);
        /// <summary>
        /// The clip is only recorded and volumeScale is ignored, unlike Unity, which plays the clip
        /// at that scale.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) => played.Add(c);
        public void Stop() => startedAt = -1f;
        public void Pause() => startedAt = -1f;
        /// <summary>
        /// Pause forgets the position, so UnPause starts the clip over from zero, while Unity
        /// resumes where it paused.
        /// </summary>
        public void UnPause() => startedAt = Time.time;
        public void GetOutputData(float[] samples, int channel) { for (int i = 0; i < samples.Length; i++) samples[i] = isPlaying ? clip.Sample((timeSamples + i) * clip.channels + channel) * volume : 0f; }

        /// <summary>Magnitudes of a plain DFT of the next 2 * samples.Length output samples (the window shape is not applied).</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            // Any length is accepted here, while Unity requires a power of two from 64 to 8192.
            var x = new float[samples.Length * 2];
            GetOutputData(x, channel);
            for (int k = 0; k < samples.Length; k++)
            {
                double re = 0, im = 0;
                for (int n = 0; n < x.Length; n++) { re += x[n] * Math.Cos(2 * Math.PI * k * n / x.Length); im -= x[n] * Math.Sin(2 * Math.PI * k * n / x.Length); }
                samples[k] = (float)(Math.Sqrt(re * re + im * im) / x.Length);
            }
        }
        /// <summary>
        /// Empty, so nothing plays, while Unity creates a temporary object whose source plays the
        /// clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { }
        internal override void OnCloned() => played = new List<AudioClip>();
    }

    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }
    public class AudioListener : Behaviour { }
    public class AudioReverbZone : Behaviour { }
    public class AudioLowPassFilter : Behaviour { public float cutoffFrequency { get; set; } = 5000f; }
    public class AudioHighPassFilter : Behaviour { public float cutoffFrequency { get; set; } = 5000f; }
    public class AudioReverbFilter : Behaviour { }
    public class AudioEchoFilter : Behaviour { }
    public class AudioDistortionFilter : Behaviour { }
    public class AudioChorusFilter : Behaviour { }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public bool isLooping { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; animationClips = controller?.animationClips ?? new AnimationClip[0]; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimationClip this[string name] { get => overrides.TryGetValue(name, out var c) ? c : animationClips.FirstOrDefault(a => a.name == name); set => overrides[name] = value; }
        public AnimationClip this[AnimationClip clip] { get => this[clip.name]; set => this[clip.name] = value; }
        public int overridesCount => overrides.Count;
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash, shortNameHash;
        public float normalizedTime, length;
        public bool IsName(string name) => shortNameHash == Animator.StringToHash(name) || fullPathHash == Animator.StringToHash(name);
        /// <summary>
        /// Always false here, while Unity compares the tag with the state's own.
        /// </summary>
        public bool IsTag(string tag) => false;
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private Dictionary<int, object> parameters = new Dictionary<int, object>();
        private string currentState = "";

        /// <summary>Every trigger set, by name, in order; a run or a test reads what the animator was told.</summary>
        public List<string> triggers = new List<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool keepAnimatorStateOnDisable { get; set; }
        public int layerCount => 1;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                lock (names) names[h] = name;
                return h;
            }
        }

        internal static string NameOf(int hash) { lock (names) return names.TryGetValue(hash, out var n) ? n : hash.ToString(); }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>
        /// The trigger stays set until ResetTrigger or Rebind, since no transition consumes it as
        /// it would in Unity.
        /// </summary>
        public void SetTrigger(int id) { parameters[id] = true; triggers.Add(NameOf(id)); }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => parameters[id] = false;
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => parameters[id] = value;
        /// <summary>
        /// The damped form sets the value at once rather than easing toward it over dampTime as
        /// Unity does.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => parameters.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => parameters.TryGetValue(id, out var v) && v is int i ? i : 0;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => currentState = stateName;
        public void Play(int stateHash, int layer = -1, float normalizedTime = 0f) => currentState = NameOf(stateHash);
        /// <summary>
        /// Cross-fades switch state instantly, so IsInTransition is always false and the state
        /// info's normalizedTime stays 0.
        /// </summary>
        public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = 0f) => currentState = stateName;
        public void CrossFadeInFixedTime(string stateName, float duration, int layer = -1, float fixedTime = 0f) => currentState = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { shortNameHash = StringToHash(currentState), fullPathHash = StringToHash(currentState), length = 1f };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => default;
        public bool IsInTransition(int layer) => false;
        public void SetLayerWeight(int layer, float weight) { }
        public float GetLayerWeight(int layer) => 1f;
        public int GetLayerIndex(string name) => 0;
        /// <summary>
        /// Only parameters are cleared; the last played state stays current, unlike Unity's Rebind.
        /// </summary>
        public void Rebind() { parameters.Clear(); }
        public void Update(float deltaTime) { }
        public void WriteDefaultValues() { }
        internal override void OnCloned() { parameters = new Dictionary<int, object>(); triggers = new List<string>(); }
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip { get; set; }
        public bool Play() => true;
        public bool Play(string name) => true;
        public void Stop() { }
        public bool isPlaying => false;
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public ParticleSystemCurveMode mode;
            public MinMaxCurve(float c) { constant = constantMin = constantMax = c; mode = ParticleSystemCurveMode.Constant; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; mode = ParticleSystemCurveMode.TwoConstants; }
            public float curveMultiplier { get => constant; set => constant = value; }
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
        }

        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public int cycleCount;
            public float repeatInterval;
            public float probability;
            public Burst(float time, short count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; probability = 1f; }
            public Burst(float time, MinMaxCurve count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; probability = 1f; }
            public short minCount { get => (short)count.constantMin; set => count.constantMin = value; }
            public short maxCount { get => (short)count.constantMax; set => count.constantMax = value; }
        }

        public class Settings
        {
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance;
            public float rateOverTimeMultiplier { get => rateOverTime.constant; set => rateOverTime.constant = value; }
            public bool enabled = true;
            public List<Burst> bursts = new List<Burst>();
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, simulationSpeed = 1f;
            public Color startColor = Color.white;
            public float duration = 5f;
            public bool loop = true;
            public int maxParticles = 1000;
            public float simulationSpeedMultiplier = 1f;
            public float startSizeMultiplier { get => startSize.constant; set => startSize.constant = value; }
            public float startLifetimeMultiplier { get => startLifetime.constant; set => startLifetime.constant = value; }
            public float startSpeedMultiplier { get => startSpeed.constant; set => startSpeed.constant = value; }
            public int burstCount => bursts.Count;
            public Burst GetBurst(int i) => bursts[i];
            public void SetBurst(int i, Burst b) => bursts[i] = b;
            public void SetBursts(Burst[] b) { bursts = b.ToList(); }
            public int GetBursts(Burst[] b) { bursts.CopyTo(0, b, 0, Math.Min(b.Length, bursts.Count)); return bursts.Count; }
        }

        private readonly Settings settings = new Settings();
        private bool playing;
        public MainModule main => new MainModule(settings);
        public EmissionModule emission => new EmissionModule(settings);
        /// <summary>
        /// A fresh module on each read keeps no settings, while Unity's shape module writes through
        /// to the system.
        /// </summary>
        public ShapeModule shape => new ShapeModule();
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public int particleCount => playing ? 1 : 0;
        public void Play() => playing = true;
        public void Play(bool withChildren) { playing = true; if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.playing = true; }
        public void Stop() => playing = false;
        /// <summary>
        /// Children and the stop behavior are ignored, so children keep playing and nothing is
        /// cleared, unlike Unity.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior = ParticleSystemStopBehavior.StopEmitting) => playing = false;
        /// <summary>
        /// Pause counts as stopped here (isStopped true), whereas Unity keeps a paused system apart
        /// from a stopped one.
        /// </summary>
        public void Pause() => playing = false;
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }

        internal override void OnCloned() { }

        public struct MainModule
        {
            private readonly Settings s;
            internal MainModule(Settings s) { this.s = s; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public float startSizeMultiplier { get => s.startSizeMultiplier; set => s.startSizeMultiplier = value; }
            public float startLifetimeMultiplier { get => s.startLifetimeMultiplier; set => s.startLifetimeMultiplier = value; }
            public float startSpeedMultiplier { get => s.startSpeedMultiplier; set => s.startSpeedMultiplier = value; }
            public MinMaxGradient startColor { get => new MinMaxGradient(s.startColor); set => s.startColor = value.color; }
            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public float simulationSpeed { get => s.simulationSpeedMultiplier; set => s.simulationSpeedMultiplier = value; }
        }

        public struct EmissionModule
        {
            private readonly Settings s;
            internal EmissionModule(Settings s) { this.s = s; }
            public bool enabled { get => s.enabled; set => s.enabled = value; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => s.rateOverTimeMultiplier; set => s.rateOverTimeMultiplier = value; }
            public MinMaxCurve rateOverDistance { get => s.rateOverDistance; set => s.rateOverDistance = value; }
            public float rateOverDistanceMultiplier { get => s.rateOverDistance.constant; set => s.rateOverDistance.constant = value; }
            public int burstCount => s.burstCount;
            public Burst GetBurst(int i) => s.GetBurst(i);
            public void SetBurst(int i, Burst b) => s.SetBurst(i, b);
            public void SetBursts(Burst[] b) => s.SetBursts(b);
            public void SetBursts(Burst[] b, int size) => s.SetBursts(b.Take(size).ToArray());
            public int GetBursts(Burst[] b) => s.GetBursts(b);
        }

        public struct ShapeModule { public float radius { get; set; } public bool enabled { get; set; } }
    }

    public struct MinMaxGradient
    {
        public Color color;
        public MinMaxGradient(Color c) { color = c; }
        public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
    }

    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public class ParticleSystemRenderer : Renderer { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : UnityEngine.Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and stored; Unity returns false for a name that is not an exposed
        /// parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
        /// <summary>
        /// Always empty, while Unity returns the groups that match the path.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string path) => new AudioMixerGroup[0];
    }

    public class AudioMixerGroup : UnityEngine.Object { public AudioMixer audioMixer { get; set; } }
    public class AudioMixerSnapshot : UnityEngine.Object { public void TransitionTo(float t) { } }
}
