using Helper.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Helper.UI
{
    public class GameSettingsManager : MonoBehaviour
    {
        #region Serializable Fields
        [SerializeField]
        private string m_filePath;
        [SerializeField]
        private Setting[] m_settings;
        private Dictionary<string, object> m_dictionary;
        #endregion

        #region Unity Callbacks
        /// <summary>
        /// Called when the script is being loaded.
        /// </summary>
        private void Awake()
        {
            // Runs in Awake so that Load in Start already uses the full path. The inspector value
            // is a file name relative to Application.persistentDataPath.
            m_filePath = Application.persistentDataPath + "/" + m_filePath;
        }

        /// <summary>
        /// Called on the frame when the script is enabled just before any of the
        /// Update methods is called the first time.
        /// </summary>
        private void Start()
        {
            // Settings are loaded before subscribing to their changes, and each later change
            // notification rewrites the whole file.
            Load();
            for (int i = 0; i < m_settings.Length; i++)
            {
                m_settings[i].onChanged += Save;
            }
        }

        /// <summary>
        /// Called when the behaviour becomes disabled.
        /// </summary>
        private void OnDisable()
        {
            Save();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Save the current settings.
        /// </summary>
        public void Save()
        {
            // The dictionary may come from Load. Entries whose names match no current setting are
            // kept and written back unchanged.
            if (m_dictionary == null) m_dictionary = new Dictionary<string, object>();
            for (int i = 0; i < m_settings.Length; i++)
            {
                // The key is the setting's GameObject name, so two settings with the same name
                // share one entry: the last one in the array wins on save, and both receive it on
                // load.
                if (m_dictionary.ContainsKey(m_settings[i].name)) m_dictionary[m_settings[i].name] = m_settings[i].value;
                else m_dictionary.Add(m_settings[i].name, m_settings[i].value);
            }
            DataManager.SaveBinaryData(m_filePath, m_dictionary);
        }

        /// <summary>
        /// Loads the settings to initialize them.
        /// </summary>
        public void Load()
        {
            // With no file yet (first run), settings keep the values their own Awake gave them,
            // and m_dictionary stays null until the first Save.
            if (!File.Exists(m_filePath))
                return;
            DataManager.LoadBinaryData(m_filePath, out m_dictionary);
            for (int i = 0; i < m_settings.Length; i++)
            {
                foreach (var keyValue in m_dictionary)
                {
                    // Only stored keys that match a setting name are applied; all other stored
                    // entries are ignored.
                    if (keyValue.Key == m_settings[i].name)
                    {
                        m_settings[i].InitializeValue(keyValue.Value);
                    }
                }
            }
        }
        #endregion
    }
}
