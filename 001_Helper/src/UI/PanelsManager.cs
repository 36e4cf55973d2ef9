/*
 * Switches between child panels one at a time, treating higher indices as deeper. Moving forward
 * slides the new panel in over the current one, which is blocked and then hidden. Moving back
 * shows the lower panel underneath, rewinds the current one away, then unblocks the lower panel.
 */
using Helper.Animation;
using System.Collections;
using UnityEngine;

namespace Helper.UI
{
    public class PanelsManager : MonoBehaviour
    {
        #region Serialized Fields
        [Header("Animation Settings")]
        public float duration = 0.3f;
        public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
        #endregion
        #region Non-Serialized Fields
        private PanelItem[] m_items;
        private int m_current;
        /// <summary>
        /// True while a transition runs; requests that arrive then are dropped, not queued.
        /// </summary>
        private bool m_isPlaying = false;
        #endregion
        #region Unity Callbacks
        private void Awake()
        {
            m_items = GetComponentsInChildren<PanelItem>();
        }

        private void Start()
        {
            Hashtable hastable = new Hashtable();
            hastable.Add("Duration", duration);
            hastable.Add("Curve", curve);
            for (int i = 0; i < m_items.Length; i++)
            {
                m_items[i].SetAnimationParameters(hastable);
                // Only the first panel starts visible, and m_current is set to 0 to match.
                m_items[i].gameObject.SetActive(i == 0);
            }
            m_current = 0;
        }
        #endregion
        #region Public Methods
        public void ActivatePanel(int index)
        {
            if (index != m_current && index >= 0 && index < m_items.Length)
            {
                if (m_isPlaying) return;
                m_isPlaying = true;
                if (index > m_current)
                {
                    // Example: going from 1 to 3, panel 1 is blocked and panel 3 slides in; then
                    // panel 1 is hidden and m_current becomes 3.
                    m_items[m_current].SetInteractable(false);
                    m_items[index].Activate(() => 
                    {
                        m_items[m_current].gameObject.SetActive(false);
                        m_current = index;
                        m_isPlaying = false;
                    });
                }
                else
                {
                    m_items[index].gameObject.SetActive(true);
                    m_items[m_current].Deactivate(() => 
                    {
                        // Reverses the block set when this panel was left by moving forward.
                        m_items[index].SetInteractable(true);
                        m_current = index;
                        m_isPlaying = false;
                    });
                }
            }
        }
        public void ActivatePanel(string name)
        {
            for (int i = 0; i < m_items.Length; i++)
            {
                // Matches the GameObject name; the first match wins, and an unknown name does
                // nothing.
                if(m_items[i].name == name)
                {
                    ActivatePanel(i);
                    return;
                }
            }
        }
        #endregion
    }
}
