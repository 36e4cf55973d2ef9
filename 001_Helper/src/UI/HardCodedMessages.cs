using System;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Helper.UI
{
    /// <summary>
    /// Hard Coded Messages system.
    /// </summary>
    public static class HardCodedMessages
    {
        #region Variables
        /// <summary>
        /// Messages Xml node.
        /// </summary>
        private static XmlNode m_node;
        #endregion

        #region Methods
        /// <summary>
        /// Gets a message from the system file by the type.
        /// </summary>
        /// <param name="type">Type of the message.</param>
        /// <returns>The message.</returns>
        public static string GetMessage(string type)
        {
            if (m_node == null)
            {
                // The file is loaded once and the node is cached for every later call.
                TextAsset xml = Resources.Load<TextAsset>("Data/Text/system");
                XmlDocument document = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched.
                document.XmlResolver = null;
                document.LoadXml(xml.text);
                m_node = document.SelectSingleNode("Messages");
            }
            if (m_node == null) return string.Empty;

            // A type with no match falls back to the first message. Each entry needs integer
            // "value" and "type" children, and the last match wins.
            int value = int.Parse(m_node.ChildNodes[0]["value"].InnerText);
            foreach (XmlNode node in m_node)
            {
                if (node["type"].InnerText == type)
                {
                    value = int.Parse(node["value"].InnerText);
                }
            }
            // The value is an index into the current language file, so the result is empty until a
            // language is loaded.
            return MultilangText.GetTextAtIndex(value);
        }
        #endregion
    }
}
