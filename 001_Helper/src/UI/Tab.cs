/*
 * Groups a tab's button, content object and animation for TabsManager. Awake fills a missing
 * button from a child named "Button" and a missing animation from a component on the same object.
 * The content always comes from a child named "Content", which must exist.
 */
using UnityEngine;
using Helper.Animation;
using UnityEngine.UI;

namespace Helper.UI
{
    public class Tab : MonoBehaviour
    {
        #region Serializable Fields
        [SerializeField]
        private Button m_button;
        [SerializeField]
        private AnimationBase m_animation;
        #endregion
        #region Non-Serializable Fields
        /// <summary>
        /// Found by name in Awake; never serialized.
        /// </summary>
        private GameObject m_content;
        #endregion
        #region Properties
        public Button button
        {
            get
            {
                return m_button;
            }
        }
        public GameObject content
        {
            get
            {
                return m_content;
            }
        }
        public AnimationBase animation
        {
            get
            {
                return m_animation;
            }
        }
        #endregion
        #region Unity Callbacks
        private void Awake()
        {
            if (m_button == null)
            {
                // The button is optional: without one, Select and Deselect do nothing.
                Transform buttonTransform = transform.FindChild("Button");
                if (buttonTransform != null)
                {
                    m_button = buttonTransform.GetComponent<Button>();
                }
            }
            m_content = transform.FindChild("Content").gameObject;
            if (m_animation == null)
            {
                m_animation = GetComponent<AnimationBase>();
            }
        }
        #endregion
        #region Public Methods
        public void Select()
        {
            if (m_button != null)
            {
                // A selected tab's button is made non-interactable, so it cannot be chosen again
                // until it is deselected.
                m_button.interactable = false;
            }
        }
        public void Deselect()
        {
            if (m_button != null)
            {
                m_button.interactable = true;
            }
        }
        #endregion
    }
}
