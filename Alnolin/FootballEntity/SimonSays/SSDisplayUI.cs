/*
 * Drives the Simon Says overlay through a static instance that is set when its Awake runs.
 * SetTitle shows the overlay, and SetVisible(false) hides it together with the song field. Each
 * text is written to both a label and its shadow copy. SetDesc, SetTitle and SetSong use Instance
 * without checking it, so the UI must exist first. Only SetVisible and Ping tolerate a missing
 * instance.
 */
using Alnolin.FootballEntity.Visualizer;
using TMPro;
using UnityEngine;

namespace Alnolin.FootballEntity.SimonSays
{
    public class SSDisplayUI : MonoBehaviour
    {
        public static SSDisplayUI Instance;
        public GameObject SongField;
        public AudioSpectrum SongSpectrum;
        public TextMeshProUGUI SongLabel, SongShadow;
        public TextMeshProUGUI TitleLabel, TitleShadow;
        public TextMeshProUGUI DescLabel, DescShadow;
        public AudioClip PingClip;
        public AudioSource PingSource;

        void Awake()
        {
            Instance = this;
            SetVisible(false);
        }
        public static void SetVisible(bool value)
        {
            if (Instance)
            {
                Instance.gameObject.SetActive(value);
                // Showing the overlay does not reveal the song field; SetSong decides that.
                if (!value)
                    Instance.SongField.SetActive(value);
            }
        }
        public static void SetTitle(string title)
        {
            SetVisible(true);
            Instance.TitleLabel.text = title;
            Instance.TitleShadow.text = title;
        }
        public static void SetDesc(string desc)
        {
            Instance.DescLabel.text = desc;
            Instance.DescShadow.text = desc;
        }
        public static void SetText(string title, string desc = "")
        {
            SetTitle(title);
            SetDesc(desc);
        }
        public static void SetSong(string title, AudioSource source = null)
        {
            // A null or empty title hides the song field. A null source leaves the spectrum
            // reading 0.
            Instance.SongField.SetActive(!string.IsNullOrEmpty(title));
            Instance.SongLabel.text = title;
            Instance.SongShadow.text = title;
            Instance.SongSpectrum.audioSource = source;
        }
        public static void Ping(float pitch = 1f)
        {
            if (Instance)
            {
                // The pitch stays set on the source for later plays.
                Instance.PingSource.pitch = pitch;
                Instance.PingSource.PlayOneShot(Instance.PingClip);
            }
        }
    }
}
