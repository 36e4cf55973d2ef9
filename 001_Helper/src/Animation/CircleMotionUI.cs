/*
 * Moves a UI element around a circle centred on its anchor by setting anchoredPosition each frame.
 * The angle starts at the chosen side and grows by 2π times progress, so progress going from 0 to
 * 1 sweeps one full turn in the chosen direction.
 */
using UnityEngine;

namespace Helper.Animation
{
    public class CircleMotionUI : AnimationBase
    {
        public enum StartAt { Right, Up, Left, Bottom };
        public enum Direction { Clockwise, Anti_Clockwise };

        [SerializeField] float m_radius;
        [SerializeField] StartAt m_startAt;
        [SerializeField] Direction m_direction;

        RectTransform m_rectTransform;
        float m_origin;
        int m_multiplicator;

        protected override void Awake()
        {
            base.Awake();
            m_rectTransform = GetComponent<RectTransform>();
        }

        protected override void SetValues()
        {
            base.SetValues();
            // Right is the default at angle 0. Up, Left and Bottom are successive quarter turns
            // counter-clockwise from it.
            m_origin = 0;
            switch (m_startAt)
            {
                case StartAt.Up:
                    m_origin = Mathf.PI / 2;
                    break;

                case StartAt.Left:
                    m_origin = Mathf.PI;
                    break;

                case StartAt.Bottom:
                    m_origin = Mathf.PI + Mathf.PI / 2;
                    break;

                default:
                    break;
            }

            // The sign flips which way the angle grows; one full turn is always 2π. With y up, a
            // falling angle turns clockwise.
            m_multiplicator = m_direction == Direction.Clockwise ? -1 : 1;
        }

        protected override void Update()
        {
            base.Update();
            Vector2 pos = Vector2.zero;
            // Example: start Up (π/2), clockwise (-1) and progress 0.25 give π/2 − π/2 = 0, so pos
            // is (m_radius, 0), the right side of the circle.
            pos.x = Mathf.Cos(m_origin + (2 * Mathf.PI * progress * m_multiplicator)) * m_radius;
            pos.y = Mathf.Sin(m_origin + (2 * Mathf.PI * progress * m_multiplicator)) * m_radius;

            m_rectTransform.anchoredPosition = pos;
        }
    }
}
