using UnityEngine;
using UnityEngine.UI;

namespace Helper.UI
{
    /// <summary>
    /// Text filed item.
    /// </summary>
    public class TextField : Item
    {
        #region Variables
        /// <summary>
        /// InputField component.
        /// </summary>
        private InputField m_field;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Called when the script is loaded.
        /// </summary>
        private void Awake()
        {
            // Uses the first InputField on this object or its children.
            m_field = GetComponentInChildren<InputField>();
            m_field.onValueChanged.AddListener(OnValueChange);
        }
        #endregion
        #region Callbacks
        /// <summary>
        /// Called when the inputfield value has been modified.
        /// </summary>
        private void OnValueChange(string text)
        {
            // The value stays null until the first edit, even if the field has preset text, so an
            // untouched field counts as empty.
            m_value = text;
            Change();
        }
        #endregion
    }
}
