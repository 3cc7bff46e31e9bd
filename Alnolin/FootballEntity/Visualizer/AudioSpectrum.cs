/*
 * Publishes the first spectrum bin of the assigned source, times 100, in a static shared by all
 * instances, so the last one to update sets it. For example, a bin value of 0.012 gives 1.2.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alnolin.FootballEntity.Visualizer
{
    public class AudioSpectrum : MonoBehaviour
    {
        private float[] m_audioSpectrum;
        public AudioSource audioSource;
        public static float spectrumValue { get; private set; }

        void Update()
        {
            if (audioSource && audioSource.isPlaying)
            {
                audioSource.GetSpectrumData(m_audioSpectrum, 0, FFTWindow.Hamming);
                if (m_audioSpectrum.Length > 0)
                {
                    spectrumValue = m_audioSpectrum[0] * 100f;
                    return;
                }
            }
            // The value is zero when there is no source, the source is not playing, or the
            // component is disabled.
            spectrumValue = 0f;
        }
        void OnDisable()
        {
            spectrumValue = 0f;
        }
        void Awake()
        {
            // GetSpectrumData needs a power-of-two length between 64 and 8192.
            m_audioSpectrum = new float[128];
        }
    }
}
