/*
 * Shows a UI text looked up by position in an XML file chosen by language. A static node holds the
 * loaded language for every instance. ChangeLanguage replaces it and fires a static event that
 * each live instance subscribed to in Awake, so each one re-reads its entry at index and passes
 * the new text to its own listeners.
 */
using System;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Helper.UI
{
    public class MultilangText : UnityEngine.UI.Text
    {
        #region Variables
        /// <summary>
        /// Root "Text" element of the loaded language, shared by all instances and by
        /// GetTextAtIndex callers; null until ChangeLanguage succeeds.
        /// </summary>
        private static XmlNode m_node;
        #endregion

        #region Fields
        public int index;
        #endregion
        #region Events
        public event Action<string> onLangChanged;
        private static event Action s_onLangChange;
        #endregion
        #region Unity Callbacks
        protected override void Awake()
        {
            base.Start();
            // Unsubscribed in OnDestroy so the static event keeps no destroyed instance.
            s_onLangChange += UpdateText;
            UpdateText();
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            MultilangText.s_onLangChange -= UpdateText;
        }
        #endregion
        #region Methods
        public static void ChangeLanguage(string language)
        {
            TextAsset xml = Resources.Load<TextAsset>("Data/Text/" + language);
            if (xml == null)
            {
                Debug.LogError("Missing Data/Text/" + language + ".xml");
                return;
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.LoadXml(xml.text);
            // Without a "Text" root this becomes null, and every lookup then yields an empty
            // string.
            m_node = document.SelectSingleNode("Text");
            if (s_onLangChange != null) s_onLangChange.Invoke();
        }
        public static string GetTextAtIndex(int index)
        {
            // An out-of-range index or no loaded language gives an empty string. Each entry is an
            // element with a "value" child; comments between entries are not counted.
            XmlNodeList entries = m_node != null ? m_node.SelectNodes("*") : null;
            if (entries != null && index >= 0 && index < entries.Count)
                return entries[index]["value"].InnerText;
            return string.Empty;
        }
        private void UpdateText()
        {
            text = GetTextAtIndex(this.index);
            if(onLangChanged != null)
                onLangChanged(text);
        }
        #endregion
    }
}
