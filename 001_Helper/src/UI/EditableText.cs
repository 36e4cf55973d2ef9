using System;
using UnityEngine;
using UnityEngine.UI;

namespace Helper.UI
{
    /// <summary>
    /// Text component that can be changed in real time.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class EditableText : MonoBehaviour
    {
        #region Serializable Classes
        /// <summary>
        /// Editable part of the text.
        /// </summary>
        [Serializable]
        public class EditablePart
        {
            #region Serializable Field
            /// <summary>
            /// Indicator in the text. Ex : key = "key" -> "Text : {key}"
            /// </summary>
            public string key;
            /// <summary>
            /// Default Target value.
            /// </summary>
            public string target;
            #endregion
            #region Properties
            /// <summary>
            /// Current target value.
            /// </summary>
            public string currentTarget
            {
                get;
                set;
            }
            #endregion

            #region Methods
            /// <summary>
            /// Sets the target to currentTarget.
            /// </summary>
            public void Reset()
            {
                currentTarget = target;
            }
            #endregion
        }
        #endregion
        #region Serializable Fields
        /// <summary>
        /// List of parts of the text.
        /// </summary>
        public EditablePart[] parts;
        #endregion
        #region Variables
        /// <summary>
        /// Text component.
        /// </summary>
        private Text m_text;
        #endregion
        #region Unity Callbacks
        /// <summary>
        /// Called when the script is being loaded.
        /// </summary>
        private void Awake()
        {
            m_text = GetComponent<Text>();
            // GetComponent<Text> also returns the MultilangText subclass, so language changes can
            // be followed.
            if(m_text is MultilangText)
            {
                ((MultilangText)m_text).onLangChanged += OnLangChanged;
            }
            // Sets every currentTarget to its default. The argument is not read.
            OnLangChanged(string.Empty);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Updates the target value by the key.
        /// </summary>
        /// <param name="key">The indicator key to change.</param>
        /// <param name="text">The new value.</param>
        public void UpdatePart(string key, string text)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].key == key)
                {
                    // Replaces every occurrence of the current target, not only the key's marker.
                    // With target "{score}", UpdatePart("score", "10") turns "Score: {score}" into
                    // "Score: 10", and the next update replaces "10". An empty text makes the next
                    // update throw, because String.Replace rejects an empty old value.
                    m_text.text = m_text.text.Replace(parts[i].currentTarget, text);
                    parts[i].currentTarget = text;
                }
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Called when the language of the Text component is changed.
        /// </summary>
        /// <param name="text">The new text.</param>
        private void OnLangChanged(string text)
        {
            // After a language change the text is the new template again, so the targets return to
            // their defaults.
            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].Reset();
            }
        }
        #endregion
    }
}
