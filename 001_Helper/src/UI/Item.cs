using System;
using UnityEngine;

namespace Helper.UI
{
    /// <summary>
    /// Indicates the basis of an item.
    /// </summary>
    public abstract class Item : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Value holder.
        /// </summary>
        protected object m_value;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the value.
        /// </summary>
        public object value
        {
            get
            {
                // Null until a subclass first assigns it. ConfirmValueButton and ConditionalItem
                // treat null as "no value".
                return m_value;
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Called when the value has been changed.
        /// </summary>
        public event Action OnChange;
        #endregion

        #region Methods
        /// <summary>
        /// Warns the observers that the value has been changed.
        /// </summary>
        protected void Change()
        {
            // Subclasses assign m_value before calling this, so observers read the new value.
            if (OnChange != null)
            {
                OnChange();
            }
        }
        #endregion
    }
}
