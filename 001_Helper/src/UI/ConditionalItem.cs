using System;
using UnityEngine;

namespace Helper.UI
{
    /// <summary>
    /// Active conditional elements. Must be attached to an active Reorderable component.
    /// </summary>
    public class ConditionalItem : MonoBehaviour
    {
        #region Serializable Classes
        /// <summary>
        /// Condition.
        /// </summary>
        [Serializable]
        public class Condition
        {
            #region Fields
            /// <summary>
            /// Item to get the value from.
            /// </summary>
            public Item item;
            /// <summary>
            /// Sets the result of the condition.
            /// </summary>
            public bool not;
            /// <summary>
            /// Value to compare.
            /// </summary>
            public string value;
            #endregion

            #region Public Methods
            /// <summary>
            /// Checks if the condition is respected.
            /// </summary>
            /// <returns>True if the condition is respected, false otherwise.</returns>
            public bool IsTrue()
            {
                // A null item value never satisfies the condition, even with not set. Otherwise
                // the ToString text is compared, so a MultipleChoice index 2 matches the value
                // "2".
                return item.value != null && (not ? item.value.ToString() != value : item.value.ToString() == value);
            }
            #endregion
        }
        #endregion
        #region Serializable Fields
        /// <summary>
        /// List of the conditions.
        /// </summary>
        [SerializeField]
        private Condition[] m_conditions;
        #endregion

        #region Variables
        /// <summary>
        /// Reorderable component.
        /// </summary>
        private Reorderable m_item;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            m_item = GetComponent<Reorderable>();
            // Every condition needs an assigned item. Visibility is only re-evaluated when one of
            // them changes; until then it comes from Reorderable.startActive.
            for (int i = 0; i < m_conditions.Length; i++)
            {
                m_conditions[i].item.OnChange += OnConditionChange;
            }
        }
        /// <summary>
        /// Called when the component is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < m_conditions.Length; i++)
            {
                m_conditions[i].item.OnChange -= OnConditionChange;
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Called when a condition has changed of value.
        /// </summary>
        private void OnConditionChange()
        {
            // All conditions must hold. With an empty array nothing is subscribed, so this never
            // runs.
            bool show = true;
            for (int i = 0; i < m_conditions.Length; i++)
            {
                if(!m_conditions[i].IsTrue())
                {
                    show = false;
                }
            }
            // Without a Reorderable on the same GameObject, conditions are evaluated but nothing
            // is toggled. Repeating the current state is ignored by Reorderable.SetActive.
            if(m_item != null) m_item.SetActive(show);
        }
        #endregion
    }
}
