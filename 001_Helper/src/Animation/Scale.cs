/*
 * Scales the transform's localScale from its value when SetValues runs toward m_target, which a
 * "Target" entry holding a boxed Vector3 can replace through Initialize.
 */
using UnityEngine;
using System.Collections;

namespace Helper.Animation
{
    public class Scale : AnimationBase
    {
        Vector3 m_origin;
        [SerializeField] Vector3 m_target;

        public override void Initialize(Hashtable hastable)
        {
            base.Initialize(hastable);
            if (hastable.Contains("Target"))
                m_target = (Vector3)hastable["Target"];
        }

        protected override void SetValues()
        {
            base.SetValues();
            m_origin = transform.localScale;
        }

        protected override void Update()
        {
            base.Update();
            // Vector3.Lerp clamps progress to 0..1, so the scale stays between origin and target.
            transform.localScale = Vector3.Lerp(m_origin, m_target, progress);
        }
    }
}
