/*
 * Fades an AudioSource's volume from its value when SetValues runs toward m_target. Initialize is
 * not overridden here, so the target comes only from the serialized field.
 */
using UnityEngine;

namespace Helper.Animation
{
    [RequireComponent(typeof(AudioSource))]
    public class VolumeFade : AnimationBase
    {
        float m_origin;
        [SerializeField][Range(0, 1)] float m_target;

        AudioSource m_source;

        protected override void Awake()
        {
            base.Awake();
            m_source = GetComponent<AudioSource>();
        }

        protected override void SetValues()
        {
            base.SetValues();

            m_origin = m_source.volume;
        }

        protected override void Update()
        {
            base.Update();
            m_source.volume = Mathf.Lerp(m_origin, m_target, progress);
        }
    }
}
