/*
 * Contract for a UI list entry that raises onSelection with itself and is told when another entry
 * is selected.
 */
using UnityEngine;
using System;

namespace Helper.UI
{
    public interface IListItem
    {
        GameObject gameObject { get; }
        RectTransform rectTransform { get; }

        event Action<IListItem> onSelection;

        void SetActive(bool value);

        void Destroy();

        void OnOtherItemSelection();

        object GetValue();
    }
}
