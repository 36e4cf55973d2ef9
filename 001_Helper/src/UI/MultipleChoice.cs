using UnityEngine.UI;
using UnityEngine;


namespace Helper.UI
{
    /// <summary>
    /// Multiple choices item.
    /// </summary>
    public class MultipleChoice : Item
    {
        #region Serializable Fields
        /// <summary>
        /// Default button value.
        /// </summary>
        public int defaultButton = 0;
        #endregion
        #region Variables
        /// <summary>
        /// List of buttons.
        /// </summary>
        private Button[] m_buttons;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Initializes the list of buttons.
        /// </summary>
        private void Awake()
        {
            // Only buttons in active children at Awake are collected. The index order follows the
            // hierarchy.
            m_buttons = GetComponentsInChildren<Button>();
        }

        /// <summary>
        /// Add the button callbacks.
        /// </summary>
        private void Start()
        {
            for (int i = 0; i < m_buttons.Length; i++)
            {
                // Copies i for each iteration so that each listener captures its own index. The
                // for-loop variable itself is shared across iterations.
                int value = i;
                m_buttons[i].onClick.AddListener(() => { Select(value); });
            }
            // defaultButton must be in 0..buttons-1. Selecting it raises Change, so listeners get
            // the initial value at Start.
            Select(defaultButton);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Set the buttons.
        /// </summary>
        /// <param name="index">The selected index.</param>
        private void Select(int index)
        {
            for (int i = 0; i < m_buttons.Length; i++)
            {
                m_buttons[i].interactable = true;
            }
            m_buttons[index].interactable = false;
            // The value is a boxed int index, which ConditionalItem compares as "0", "1", and so
            // on.
            m_value = index;
            Change();
        }
        #endregion
    }
}
