/*
 * Restacks the child Reorderable elements whenever one of them changes state, so active ones lie
 * top to bottom with no gaps while inactive ones take no space.
 */
using UnityEngine;
using System.Collections;
using Helper.Animation;

namespace Helper.UI
{
    public class ReorderablesManager : MonoBehaviour
    {
        #region Serialized Fields
        public float translationDuration = 0.2f;
        public AnimationCurve translationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        #endregion
        #region Non-Serialized Fields
        private Reorderable[] m_items;
        /// <summary>
        /// One parameter table is reused for every move; only Target is rewritten for each item
        /// before that item's MoveToUI is initialized from it.
        /// </summary>
        private Hashtable m_hastable;
        #endregion
        #region Unity Callbacks
        private void Awake()
        {
            m_items = GetComponentsInChildren<Reorderable>();
            for (int i = 0; i < m_items.Length; i++)
            {
                m_items[i].OnChange += OnItemChange;
            }

            m_hastable = new Hashtable();
            m_hastable.Add("Duration", translationDuration);
            m_hastable.Add("Curve", translationCurve);
            m_hastable.Add("Target", Vector2.zero);
        }
        #endregion
        #region Callbacks
        private void OnItemChange()
        {
            float height = 0;
            for (int i = 0; i < m_items.Length; i++)
            {
                if (m_items[i].active)
                {
                    // Target y is minus the summed heights of the earlier active items: with
                    // active heights 40 and 60 above it, an item goes to y = -100.
                    m_hastable["Target"] = new Vector2(m_items[i].rectTransform.anchoredPosition.x, -height);
                    m_items[i].moveTo.Initialize(m_hastable);
                    m_items[i].moveTo.ResetAll();
                    m_items[i].moveTo.Play();
                    height += m_items[i].rectTransform.rect.height;
                }
            }
        }
        #endregion
    }
}
