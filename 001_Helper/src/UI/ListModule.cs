using UnityEngine;

namespace Helper.UI
{
    /// <summary>
    /// List module.
    /// </summary>
    public abstract class ListModule : MonoBehaviour
    {
        #region Public Virtual Methods
        /// <summary>
        /// Called when an item has been selected.
        /// </summary>
        /// <param name="item">The selected item.</param>
        public virtual void OnSelection(IListItem item)
        {

        }
        #endregion
    }
}
