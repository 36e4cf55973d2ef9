using UnityEngine;
using UnityEngine.UI;

namespace Helper.UI
{
    /// <summary>
    /// Button component that only activates when all items are filled.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ConfirmValueButton : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Items to check.
        /// </summary>
        public Item[] items;
        #endregion

        #region Variables
        /// <summary>
        /// Button component.
        /// </summary>
        private Button m_button;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            m_button = GetComponent<Button>();
            for (int i = 0; i < items.Length; i++)
            {
                items[i].OnChange += OnItemChanged;
            }
            // Also evaluated once at Awake, so the button starts disabled while any item has no
            // value yet.
            SetButton();
        }
        /// <summary>
        /// Called when the component is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < items.Length; i++)
            {
                items[i].OnChange -= OnItemChanged;
            }
        }
        #endregion
        #region Callbacks
        /// <summary>
        /// Called when an item has changed its value.
        /// </summary>
        private void OnItemChanged()
        {
            SetButton();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the button.
        /// </summary>
        private void SetButton()
        {
            m_button.interactable = true;
            for (int i = 0; i < items.Length; i++)
            {
                // Only null counts as unfilled. A TextField that was edited and then cleared holds
                // an empty string and counts as filled.
                if (items[i].value == null) m_button.interactable = false;
            }
        }
        #endregion
    }
}
