/*
 * Slides a UI element in from beyond its parent's right edge to the position it holds when
 * SetValues runs. It interpolates anchoredPosition with a clamped lerp.
 */
using UnityEngine;

namespace Helper.Animation
{
    /// <summary>
    /// The pivot should be positionned at the of the object while the anchor shoud be left.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class EnterFromRightUI : AnimationBase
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
            m_target = m_rectTransform.anchoredPosition;

            RectTransform parent = m_rectTransform.parent.GetComponent<RectTransform>();
            // Example: a parent 800 wide, an element 200 wide and pivot.x 0.5 give x = 800 + 100 =
            // 900. A left-anchored element's left edge then sits at the parent's right edge.
            m_origin = new Vector2(parent.rect.width + m_rectTransform.pivot.x * m_rectTransform.rect.width, m_rectTransform.anchoredPosition.y);
            m_rectTransform.anchoredPosition = m_origin;
        }

        protected override void Update()
        {
            base.Update();

            m_rectTransform.anchoredPosition = Vector2.Lerp(m_origin, m_target, progress);
        }
    }
}
