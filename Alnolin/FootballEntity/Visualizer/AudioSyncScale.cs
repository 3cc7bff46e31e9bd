/*
 * Pulses an object's scale on beats. OnBeat records the current scale as the start and beatScale
 * as the target.
 */
using UnityEngine;

namespace Alnolin.FootballEntity.Visualizer
{
    public class AudioSyncScale : AudioSyncer
    {
        public Vector3 beatScale;
        public Vector3 restScale;
        private Vector3 _initial;
        private Vector3 _target;
        private float _timer;

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (m_isBeat)
            {
                // Over timeToBeat seconds the scale moves from start to target. For example, with
                // timeToBeat 0.1, at 0.05 seconds it is halfway. After that m_isBeat clears.
                transform.localScale = Vector3.Lerp(_initial, _target, _timer / timeToBeat);
                _timer += Time.deltaTime;
                if (_timer > timeToBeat)
                {
                    m_isBeat = false;
                    return;
                }
            }
            else
            {
                // Each frame closes restSmoothTime × deltaTime of the gap to restScale. For
                // example, 10 × 0.016 closes 16%.
                transform.localScale = Vector3.Lerp(transform.localScale, restScale, restSmoothTime * Time.deltaTime);
            }
        }

        public override void OnBeat()
        {
            base.OnBeat();
            _initial = transform.localScale;
            _target = beatScale;
            _timer = 0f;
        }
    }
}
