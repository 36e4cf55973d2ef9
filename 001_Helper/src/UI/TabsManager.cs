/*
 * Shows one tab's content at a time and animates between tabs. Select runs an animated transition
 * and blocks further requests until its completion callback swaps the content. InstantSelect
 * switches at once. A current index of -1 means no tab is shown, and the first Select from that
 * state is instant.
 */
using Helper.Animation;
using UnityEngine;

namespace Helper.UI
{
    public class TabsManager : MonoBehaviour
    {
        #region Fields
        public int start;
        /// <summary>
        /// When on, the chosen tab's button is moved last among its siblings so it draws above the
        /// others.
        /// </summary>
        public bool reorganizeTabs = false;
        public Tab[] tabs;
        #endregion
        #region Non-Serializable Fields
        private int m_current;
        private bool m_onTransition = false;
        /// <summary>
        /// Destination of the running transition, read by OnTransition when it finishes.
        /// </summary>
        private int m_to;
        #endregion
        #region Properties
        public int current
        {
            get
            {
                return m_current;
            }
        }
        #endregion
        #region Unity Callbacks
        private void Awake()
        {
            m_current = start;
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].content.SetActive(false);
            }
            // With start at -1, every content stays hidden and no tab is selected.
            if(start != -1)
            {
                tabs[start].content.SetActive(true);
                tabs[start].Select();
                tabs[start].animation.Play();
            }
        }
        #endregion
        #region Public Methods
        public void Select(int index)
        {
            Select(index, null);
        }
        public void Select(int index, System.Action onTransition)
        {
            if (m_current == index || m_onTransition) return;
            if (m_current == -1)
            {
                InstantSelect(index);
                if (onTransition != null) onTransition();
                return;
            }
            m_to = index;
            tabs[m_current].Deselect();
            tabs[m_to].Select();
            // Appended after the caller's delegate, so the caller's callback runs before the
            // content swap.
            onTransition += OnTransition;
            AnimationBase.Transition(tabs[m_current].animation, tabs[m_to].animation, onTransition);
            m_onTransition = true;
            if (reorganizeTabs && tabs[index].button != null)
            {
                tabs[index].button.transform.SetAsLastSibling();
            }
        }
        #endregion
        #region Callbacks
        private void OnTransition()
        {
            m_onTransition = false;
            // Content is swapped only here. Example: going from tab 0 to tab 2, tab 2's button is
            // already non-interactable while both animations run, and tab 0's content hides once
            // they finish.
            tabs[m_current].content.SetActive(false);
            tabs[m_to].content.SetActive(true);
            m_current = m_to;
        }
        #endregion
        #region Methods
        public void InstantSelect(int index)
        {
            if (m_current == index) return;

            // Skipped when nothing is shown, so -1 never indexes the array.
            if (m_current != -1)
            {
                tabs[m_current].Deselect();
                tabs[m_current].animation.ResetProgress();
                tabs[m_current].content.SetActive(false);
            }
            tabs[index].Select();
            tabs[index].content.SetActive(true);
            tabs[index].animation.ResetProgress();
            tabs[index].animation.Play();
            m_current = index;
            if (reorganizeTabs && tabs[index].button != null)
            {
                tabs[index].button.transform.SetAsLastSibling();
            }
        }
        #endregion
    }
}
