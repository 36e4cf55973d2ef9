/*
 * Moves a UI element's anchoredPosition from where it is when SetValues runs toward m_target,
 * which is set in the inspector or by a "Target" entry passed to Initialize.
 */
using UnityEngine;
using System.Collections;

namespace Helper.Animation
{
    [RequireComponent(typeof(RectTransform))]
    public class MoveToUI : AnimationBase
    {
        Vector2 m_origin;
        [SerializeField] Vector2 m_target;
        RectTransform m_rectTransform;

        protected override void Awake()
        {
            base.Awake();
            m_rectTransform = GetComponent<RectTransform>();
        }

        public override void Initialize(Hashtable hastable)
        {
            base.Initialize(hastable);
            // The entry must box a Vector2 exactly, since unboxing a boxed Vector3 throws
            // InvalidCastException.
            if (hastable.Contains("Target"))
                m_target = (Vector2)hastable["Target"];
        }

        protected override void SetValues()
        {
            base.SetValues();
            m_origin = m_rectTransform.anchoredPosition;
        }

        protected override void Update()
        {
            base.Update();
            // The lerp is unclamped, so progress above 1 carries the element past m_target.
            m_rectTransform.anchoredPosition = Vector2.LerpUnclamped(m_origin, m_target, progress);
        }
    }
}
