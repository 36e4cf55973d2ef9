/*
 * Fades a CanvasGroup's alpha from its value when SetValues runs toward m_target, which is set in
 * the inspector or by a "Target" entry passed to Initialize.
 */
using UnityEngine;
using System.Collections;

namespace Helper.Animation
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasFade : AnimationBase
    {
        float m_origin;
        [SerializeField][Range(0,1)] float m_target;

        CanvasGroup m_canvasGroup;
        

        protected override void Awake()
        {
            base.Awake();
            m_canvasGroup = GetComponent<CanvasGroup>();
        }

        public override void Initialize(Hashtable hastable)
        {
            base.Initialize(hastable);
            // A missing key keeps the serialized target. The entry must be a boxed float, since
            // unboxing a boxed int or double throws InvalidCastException.
            if (hastable.Contains("Target"))
                m_target = (float)hastable["Target"];
        }

        protected override void SetValues()
        {
            base.SetValues();

            m_origin = m_canvasGroup.alpha;
        }

        protected override void Update()
        {
            base.Update();
            m_canvasGroup.alpha = Mathf.Lerp(m_origin, m_target, progress);
        }
    }
}
