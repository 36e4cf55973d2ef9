using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Helper.Utilities
{
    /// <summary>
    /// Saves and loads data with the BinaryFormatter.
    /// </summary>
    public static class DataManager
    {
        #region Methods
        /// <summary>
        /// Writes the data to the file.
        /// </summary>
        public static void SaveBinaryData(string path, object data)
        {
            using (FileStream stream = File.Create(path))
            {
                new BinaryFormatter().Serialize(stream, data);
            }
        }

        /// <summary>
        /// Reads the data from the bytes.
        /// </summary>
        public static void LoadBinaryData<T>(byte[] bytes, out T data)
        {
            data = Load<T>(new MemoryStream(bytes));
        }

        /// <summary>
        /// Reads the data from the file.
        /// </summary>
        public static void LoadBinaryData<T>(string path, out T data)
        {
            data = Load<T>(File.OpenRead(path));
        }

        private static T Load<T>(Stream stream)
        {
            using (stream)
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
        #endregion
    }
}
