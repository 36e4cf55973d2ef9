using UnityEngine;

namespace Helper.UI
{
    /// <summary>
    /// Activation module to activate or deactivate a gameobject.
    /// </summary>
    public class ActivationListModule : ListModule
    {
        #region Fields
        /// <summary>
        /// Sets the start bool.
        /// </summary>
        public bool startActive = false;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Sets the startActive value.
        /// </summary>
        private void Awake()
        {
            // Visibility at Awake comes from startActive. After that it follows the selection
            // only: any item shows the object, and null (cleared or removed selection) hides it.
            gameObject.SetActive(startActive);
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Activate or deactivate the gameObject.
        /// </summary>
        /// <param name="item">The selected item.</param>
        public override void OnSelection(IListItem item)
        {
            base.OnSelection(item);
            if (item == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
        #endregion
    }
}
