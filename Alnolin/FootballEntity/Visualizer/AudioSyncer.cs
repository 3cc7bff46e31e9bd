using UnityEngine;

namespace Alnolin.FootballEntity.Visualizer
{
    /// <summary>
    /// Base of the visualizers: watches AudioSpectrum.spectrumValue each frame and calls OnBeat when
    /// it rises past the bias, at most once per timeStep seconds.
    /// </summary>
    public class AudioSyncer : MonoBehaviour
    {
        public float bias = 25f;
        public float timeStep = 0.15f;
        public float timeToBeat = 0.05f;
        public float restSmoothTime = 2f;

        private float m_previousAudioValue;
        private float m_audioValue;
        private float m_timer;

        protected bool m_isBeat;

        public virtual void OnUpdate()
        {
            m_previousAudioValue = m_audioValue;
            m_audioValue = AudioSpectrum.spectrumValue;

            if (m_previousAudioValue <= bias && m_audioValue > bias && m_timer > timeStep)
                OnBeat();

            m_timer += Time.deltaTime;
        }

        public virtual void OnBeat()
        {
            m_timer = 0f;
            m_isBeat = true;
        }

        private void Update()
        {
            OnUpdate();
        }
    }
}
