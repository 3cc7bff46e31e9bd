/*
 * Describes one Simon Says action as an asset holding its texts, audio, timing and weight. Its
 * asset name selects both its weight config key and its listener class, which it creates by
 * reflection. OnInit must resolve the language token before Message, Help or GetRandomVoiceLine
 * are read. InitActionListener must succeed before the forwarding methods run.
 */
using BepInEx.Configuration;
using Alnolin.FootballEntity.Language;
using System;
using System.Reflection;
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Alnolin/Football Entity/SS Action Info")]
    public class SSActionInfo : ScriptableObject
    {
        private IActionListener ActionListener;

        public string LangKey;
        private LanguageToken LangToken;

        public bool ForceVoiceIntro = false;
        public bool DisplayTime;
        public bool CanEndGame;
        public bool DisableInVR = false;
        public int EmoteIndex = 0;

        public AudioClip[] VoiceExtra;
        public AudioClip AudioOverrideSuccess;
        public AudioClip AudioOverrideFailure;
        public int Weight = 80;
        public bool AllowDuplicate = true;

        [Tooltip("Seconds to wait for before checking actions and start validating.")]
        public float Delay = 0.5f;
        [Tooltip("Duration for this action before calculating the results.")]
        public float Duration = 1f;

        public void BindConfig(ConfigFile config)
        {
            // The config key is the asset name, and the asset's Weight is its default.
            var conf = LethalConfigUtils.Register(config.Bind("Simon Says Event Weights", name, Weight));
            // Weight takes the entry's value now and follows it on SettingChanged. Negative values become 0.
            Weight = Mathf.Max(conf.Value, 0);
            conf.SettingChanged += (object s, EventArgs e) => Weight = Mathf.Max(conf.Value, 0);
        }

        public void OnInit()
        {
            LangToken = Lang.Get(LangKey);
        }

        public void OnAwake(FootballAI entity) => ActionListener.OnAwake(this, entity);
        public void OnStart(FootballAI entity) => ActionListener.OnStart(this, entity);
        public bool OnEnd(FootballAI entity) => ActionListener.OnEnd(this, entity);
        public bool OnUpdate(FootballAI entity) => ActionListener.OnUpdate(this, entity);
        public bool IsValid(FootballAI entity) => ActionListener.OnValidate(this, entity);

        public void InitActionListener()
        {
            if (ActionListener != null) return;

            // The asset name picks the class. For example, an asset named "Crouch" resolves to
            // Actions.Crouch. If no type matches, or the type is not an IActionListener,
            // ActionListener stays null.
            var type = Assembly.GetExecutingAssembly().GetType("Alnolin.FootballEntity.SimonSays.Actions." + name);
            if (type != null && typeof(IActionListener).IsAssignableFrom(type))
            {
                ActionListener = (IActionListener)Activator.CreateInstance(type);
                if (ActionListener.debugAction)
                {
                    // This override lasts only until the config entry's SettingChanged replaces
                    // Weight.
                    Weight = 1000;
                    Debug.LogWarning("[SIMONSAYS] ACTION WEIGHT FOR '" + name + "' IS BEING DEBUGGED.");
                }
            }
        }

        public string Message => LangToken.Text;
        public string Help => LangToken.Info;
        public AudioClip GetRandomVoiceLine()
        {
            return LangToken.GetAudio(-1);
        }
    }
}
