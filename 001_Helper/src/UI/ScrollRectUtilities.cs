using UnityEngine;
using UnityEngine.UI;


namespace Helper.UI
{
    /// <summary>
    /// ScrollRect utilities useful methods.
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectUtilities : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// ScrollRect component.
        /// </summary>
        private ScrollRect m_scrollRect;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void Awake()
        {
            m_scrollRect = GetComponent<ScrollRect>();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Resets the value.
        /// </summary>
        public void ResetValue()
        {
            // Snaps the content back to anchored position zero, without animation.
            m_scrollRect.content.anchoredPosition = Vector2.zero;
        }
        #endregion
    }
}
