/*
 * Slides a UI element from where it sits when SetValues runs to beyond its parent's right edge. It
 * uses the same off-screen x as EnterFromRightUI, but as the target.
 */
using UnityEngine;

namespace Helper.Animation
{
    /// <summary>
    /// The pivot should be positionned at the of the object while the anchor shoud be left.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ExitToRightUI : AnimationBase
    {
        Vector2 m_origin, m_target;
        RectTransform m_rectTransform;

        protected override void Awake()
        {
            base.Awake();
            m_rectTransform = GetComponent<RectTransform>();
        }

        protected override void SetValues()
        {
            base.SetValues();
            m_origin = m_rectTransform.anchoredPosition;

            RectTransform parent = m_rectTransform.parent.GetComponent<RectTransform>();
            m_target = new Vector2(parent.rect.width + m_rectTransform.pivot.x * m_rectTransform.rect.width, m_rectTransform.anchoredPosition.y);
        }

        protected override void Update()
        {
            base.Update();

            // LerpUnclamped lets progress outside 0..1 overshoot. For example, progress 1.1 moves
            // the element past the off-screen target by a tenth of the distance.
            m_rectTransform.anchoredPosition = Vector2.LerpUnclamped(m_origin, m_target, progress);
        }
    }
}
