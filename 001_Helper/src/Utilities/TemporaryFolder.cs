using UnityEngine;

namespace Helper.Utilities
{
    /// <summary>
    /// A folder for the files of this run, under Application.temporaryCachePath.
    /// </summary>
    public class TemporaryFolder
    {
        #region Variables
        private static TemporaryFolder s_instance;
        private readonly string m_path;
        #endregion

        #region Properties
        public static TemporaryFolder instance
        {
            get
            {
                if (s_instance == null) s_instance = new TemporaryFolder();
                return s_instance;
            }
        }

        /// <summary>
        /// The folder's path, ending with '/'.
        /// </summary>
        public string path
        {
            get
            {
                return m_path;
            }
        }
        #endregion

        private TemporaryFolder()
        {
            m_path = Application.temporaryCachePath + "/Temporary/";
        }
    }
}
