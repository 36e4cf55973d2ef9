/*
 * Shrinks a UI element while the pointer holds it and grows it back on release, or when the
 * pointer leaves, using a short Scale animation added in Awake.
 */
using Helper.Animation;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Helper.UI
{
    /// <summary>
    /// Enable scaling when a button is pressed.
    /// </summary>
    public class ScalableButton : EventTrigger
    {
        #region Variables
        /// <summary>
        /// Scaling animation
        /// </summary>
        private Scale m_animation;
        #endregion

        #region Fields
        /// <summary>
        /// Scale reached at full press; it is read once in Awake, so later edits do not change the
        /// animation.
        /// </summary>
        public Vector3 target = new Vector3(0.9f, 0.9f, 1);
        #endregion

        #region Unity Callbacks
        private void Awake()
        {
            m_animation = gameObject.AddComponent<Scale>();
            Hashtable hastable = new Hashtable();
            hastable.Add("Duration", 0.1f);
            hastable.Add("Curve", CreateEaseOutCurve());
            hastable.Add("Target", target);
            m_animation.Initialize(hastable);
        }
        private void OnDisable()
        {
            // Resets the animation progress so the next press starts from the beginning.
            m_animation.ResetProgress();
        }
        #endregion
        #region Overrides
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            m_animation.Play();
        }
        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            m_animation.Rewind();
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            // Leaving the element also rewinds, so dragging off a pressed button restores its size
            // without a release.
            m_animation.Rewind();
        }
        #endregion
        #region Methods
        public AnimationCurve CreateEaseOutCurve()
        {
            // The start tangent is tan(60°) ≈ 1.73 and the end tangent is 0, so the curve climbs
            // fast and settles flat at 1 over the 0.1 s duration.
            float tan = Mathf.Tan(Mathf.PI / 3.0f);
            AnimationCurve curve = new AnimationCurve();
            curve.AddKey(new Keyframe(0, 0, tan, tan));
            curve.AddKey(new Keyframe(1, 1, 0, 0));
            return curve;
        }
        #endregion
    }
}
