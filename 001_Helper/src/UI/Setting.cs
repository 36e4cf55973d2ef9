using System;
using UnityEngine;

namespace Helper.UI
{
    /// <summary>
    /// Base of a persisted setting. value is stored as is in GameSettingsManager's dictionary under
    /// the GameObject name, and raising onChanged asks the manager to save.
    /// </summary>
    public abstract class Setting : MonoBehaviour
    {
        #region Properties
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object value
        {
            get;
            set;
        }
        #endregion

        #region Events
        /// <summary>
        /// Called when the setting has changed.
        /// </summary>
        public Action onChanged;
        #endregion

        #region Public Virtual  Methods
        /// <summary>
        /// Initializes the value.
        /// </summary>
        /// <param name="value">The new value.</param>
        public virtual void InitializeValue(object value)
        {
            // Only stores the value. It does not raise onChanged, so loading does not request a
            // save by itself.
            this.value = value;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Called when the value has been changed.
        /// </summary>
        protected void OnChanged()
        {
            if (onChanged != null) onChanged();
        }
        #endregion
    }
}
