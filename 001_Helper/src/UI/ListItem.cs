using Helper.Animation;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Helper.UI
{
    /// <summary>
    /// Default list item.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public abstract class ListItem : MonoBehaviour, IListItem
    {
        #region Serializable Fields
        /// <summary>
        /// Animation to play.
        /// </summary>
        public AnimationBase animation;
        #endregion

        #region Variables
        /// <summary>
        /// RectTransform component.
        /// </summary>
        private RectTransform m_rectTransform;
        /// <summary>
        /// Button component.
        /// </summary>
        private Button m_button;
        #endregion

        #region Properties
        /// <summary>
        /// Get the rectTransform component.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                return m_rectTransform;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Called when selected.
        /// </summary>
        public event Action<IListItem> onSelection;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Sets the two components and the selection callback.
        /// </summary>
        protected virtual void Awake()
        {
            m_rectTransform = GetComponent<RectTransform>();
            m_button = GetComponent<Button>();
            m_button.onClick.AddListener(OnSelection);
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Sets the active state of the item.
        /// </summary>
        /// <param name="value">The future state.</param>
        public virtual void SetActive(bool value)
        {
            // The GameObject is activated in both branches so an animation always has an active
            // object to play on; OnDeactivate hides it afterwards.
            m_button.interactable = true;
            gameObject.SetActive(true);
            if (value)
            {
                // Without an animation, OnActivate or OnDeactivate runs immediately.
                if (animation != null) animation.Play(OnActivate);
                else OnActivate();
            }
            else
            {
                if (animation != null) animation.Rewind(OnDeactivate);
                else OnDeactivate();
            }
        }

        /// <summary>
        /// Called when activated (SetActive(true)).
        /// </summary>
        protected virtual void OnActivate()
        {

        }

        /// <summary>
        /// Called when deactivated (SetActive(false)).
        /// </summary>
        protected virtual void OnDeactivate()
        {
            // Hiding happens after the rewind, so a removed item disappears only once its
            // animation has finished.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Destroys the item.
        /// </summary>
        public virtual void Destroy()
        {
            m_button.interactable = true;
            // Only deactivates. The GameObject is kept and can be shown again with
            // SetActive(true).
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Called when another item of the same list have been selected.
        /// </summary>
        public virtual void OnOtherItemSelection()
        {
            m_button.interactable = true;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Called when this item has been selected.
        /// </summary>
        protected void OnSelection()
        {
            // The button is disabled before notifying, so the selected item cannot be clicked
            // again. List skips it when re-enabling the others.
            m_button.interactable = false;
            if (onSelection != null) onSelection(this);
        }
        #endregion
        #region Public Virtual Methods
        /// <summary>
        /// Gets the value contained by the item.
        /// </summary>
        public virtual object GetValue()
        {
            // The default is null; subclasses override this to expose their data.
            return null;
        }
        #endregion
    }
}
