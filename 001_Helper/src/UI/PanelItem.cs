/*
 * Slides a panel in and out with an enter-from-right animation while a full-size invisible button
 * blocks clicks on its contents. Awake builds the blocker and adds the animation. PanelsManager
 * passes the duration and curve through SetAnimationParameters in its Start, before any panel is
 * moved. The blocker is on while the panel animates and whenever SetInteractable(false) is called.
 */
using Helper.Animation;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Helper.UI
{
    public class PanelItem : MonoBehaviour
    {
        #region Serialized Fields
        #endregion
        #region Non-Serialized Fields
        private RectTransform m_blocker;
        private AnimationBase m_animation;
        #endregion
        #region Unity Callbacks
        private void Awake()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            // Parented last, the blocker sits above the other children. Its NonDrawingGraphic
            // gives it a raycast target without drawing anything, and the Button with no
            // transition swallows clicks.
            m_blocker = new GameObject("Blocker").AddComponent<RectTransform>();
            m_blocker.SetParent(transform, false);
            m_blocker.anchorMin = Vector2.zero;
            m_blocker.anchorMax = Vector2.one;
            m_blocker.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTransform.rect.width);
            m_blocker.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectTransform.rect.height);
            m_blocker.gameObject.AddComponent<NonDrawingGraphic>();
            Button button = m_blocker.gameObject.AddComponent<Button>();
            button.transition = Selectable.Transition.None;
            m_blocker.gameObject.SetActive(false);
            m_animation = gameObject.AddComponent<EnterFromRightUI>();
        }
        #endregion
        #region Public Methods
        public void SetAnimationParameters(Hashtable hastable)
        {
            m_animation.Initialize(hastable);
        }
        public void SetInteractable(bool value)
        {
            m_blocker.gameObject.SetActive(!value);
        }
        public void Activate()
        {
            Activate(null);
        }
        public void Activate(Action callback)
        {
            gameObject.SetActive(true);
            m_blocker.gameObject.SetActive(true);
            // Appended after the caller's callback, so the caller's code runs first and input is
            // unblocked only when the animation ends.
            callback += () => { m_blocker.gameObject.SetActive(false); };
            m_animation.ResetProgress();
            m_animation.Play(callback);
        }
        public void Deactivate()
        {
            Deactivate(null);
        }
        public void Deactivate(Action callback)
        {
            m_blocker.gameObject.SetActive(true);
            // The blocker stays on while rewinding, then the whole panel is hidden.
            callback += () => { gameObject.SetActive(false); };
            m_animation.Rewind(callback);
        }
        #endregion
    }
}
