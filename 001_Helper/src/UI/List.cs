using Helper.Animation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Helper.UI
{
    /// <summary>
    /// List containing any component inheriting from IListItem.
    /// </summary>
    public class List : Item
    {
        #region Events
        /// <summary>
        /// Event for item selection.
        /// </summary>
        [Serializable]
        public class ItemSelectionEvent : UnityEvent<IListItem>
        {

        }
        #endregion
        #region Fields
        /// <summary>
        /// Movement duration.
        /// </summary>
        public float translationDuration = 0.2f;
        /// <summary>
        /// Movement curve.
        /// </summary>
        public AnimationCurve translationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        /// <summary>
        /// Events to call when an item has been selected.
        /// </summary>
        public ItemSelectionEvent onSelection;
        #endregion

        #region Variables
        /// <summary>
        /// RectTransform component.
        /// </summary>
        private RectTransform m_rectTransform;
        /// <summary>
        /// Animation parameters holder.
        /// </summary>
        private Hashtable m_hastable;
        /// <summary>
        /// List of items contained in the list.
        /// </summary>
        private List<IListItem> m_items;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the list of items.
        /// </summary>
        public List<IListItem> items
        {
            get
            {
                return m_items;
            }
        }
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Initializes the variables and the components.
        /// </summary>
        private void Awake()
        {
            m_rectTransform = GetComponent<RectTransform>();
            // GetComponentsInChildren without includeInactive skips children that are inactive at
            // Awake. Order follows the hierarchy.
            m_items = GetComponentsInChildren<IListItem>().ToList();
            for (int i = 0; i < m_items.Count; i++)
            {
                m_items[i].onSelection += OnItemSelection;
            }

            // One parameter table is shared by every move, and only "Target" is rewritten per
            // item. Duration and curve are read here once, so later inspector edits do not reach
            // it.
            m_hastable = new Hashtable();
            m_hastable.Add("Duration", translationDuration);
            m_hastable.Add("Curve", translationCurve);
            m_hastable.Add("Target", Vector2.zero);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds an IListItem to the list.
        /// </summary>
        /// <param name="item">The item to add.</param>
        public void Add(IListItem item)
        {
            m_items.Add(item);
            SetItem(item);
            // An appended item goes below the existing ones, so positions snap without animation.
            RepositionItems(false);
            item.SetActive(true);
            item.onSelection += OnItemSelection;
        }

        /// <summary>
        /// Inserts an IListItem to a position of the list.
        /// </summary>
        /// <param name="item">The item to add.</param>
        /// <param name="at">The position to add the item at.</param>
        public void Insert(IListItem item, int at)
        {
            m_items.Insert(at, item);
            SetItem(item);
            // Inserting pushes later items down, and those moves are animated.
            RepositionItems(true);
            item.SetActive(true);
            item.onSelection += OnItemSelection;
        }

        /// <summary>
        /// Removes an IListItem from the list.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        public void Remove(IListItem item)
        {
            item.onSelection -= OnItemSelection;
            m_items.Remove(item);
            // The item is already out of m_items, so the remaining items close the gap immediately
            // while it hides.
            item.SetActive(false);
            RepositionItems(true);
            // The selection is cleared only when the removed item was the selected one; m_value
            // holds the IListItem reference itself.
            if (m_value == item)
            {
                OnItemSelection(null);
            }
        }

        /// <summary>
        /// Removes the selected item.
        /// </summary>
        public void RemoveCurrent()
        {
            if (value != null)
            {
                Remove((IListItem)value);
            }
        }

        /// <summary>
        /// Clears the list.
        /// </summary>
        public void Clear()
        {
            // Does nothing if called before Awake has built the list.
            if (m_items == null) return;
            for (int i = 0; i < m_items.Count; i++)
            {
                m_items[i].onSelection -= OnItemSelection;
                // For ListItem, Destroy only deactivates the GameObject; nothing is destroyed.
                m_items[i].Destroy();
            }
            m_items.Clear();
            // The selection is reset after clearing, so onSelection listeners receive null.
            OnItemSelection(null);
        }

        /// <summary>
        /// Gets called when an item has been selected.
        /// </summary>
        /// <param name="item">The item selected.</param>
        private void OnItemSelection(IListItem item)
        {
            // Value and Change come first, so Item observers see the new selection before the
            // other items and the onSelection listeners react.
            m_value = item;
            Change();

            for (int i = 0; i < m_items.Count; i++)
            {
                // Other items get their buttons re-enabled. The selected item keeps its own button
                // disabled.
                if (m_items[i] != item) m_items[i].OnOtherItemSelection();
            }

            if (onSelection != null) onSelection.Invoke(item);
        }

        /// <summary>
        /// Sets the item parent and size.
        /// </summary>
        /// <param name="item">The item to modify.</param>
        private void SetItem(IListItem item)
        {
            item.rectTransform.SetParent(m_rectTransform);
            item.rectTransform.localScale = Vector3.one;
            item.rectTransform.anchoredPosition3D = Vector3.zero;
            // Top-centre pivot with anchors stretched along the top edge: anchoredPosition.y is
            // the offset from the list's top (negative downward), and the width matches the list's
            // current width.
            item.rectTransform.pivot = new Vector2(0.5f, 1);
            item.rectTransform.anchorMin = Vector2.up;
            item.rectTransform.anchorMax = Vector2.one;
            item.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_rectTransform.rect.width);
        }

        /// <summary>
        /// Places the items elements to the right positions.
        /// </summary>
        private void RepositionItems(bool translate)
        {
            // Stacks items top-down: heights 30, 40 and 50 give y 0, -30 and -70, and a list
            // height of 120.
            float height = 0;
            for (int i = 0; i < m_items.Count; i++)
            {
                if(m_items[i].rectTransform.anchoredPosition.y != height)
                {
                    if (translate)
                    {
                        m_hastable["Target"] = new Vector2(m_items[i].rectTransform.anchoredPosition.x, -height);
                        AnimationBase.Create<MoveToUI>(m_items[i].gameObject, m_hastable, false);
                    }
                    else
                    {
                        m_items[i].rectTransform.anchoredPosition = new Vector2(m_items[i].rectTransform.anchoredPosition.x, -height);
                    }
                }
                height += m_items[i].rectTransform.rect.height;
            }
            // The list is resized to the total height at once, even while items are still moving.
            m_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
        #endregion
    }
}
