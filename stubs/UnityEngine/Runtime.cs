// Stand-in for Unity (UnityEngine): application folders, resources, logging, attributes and the
// plain components the project reads. A plain replacement written for this project, not Unity's code.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        static string s_persistentDataPath, s_temporaryCachePath;

        public static bool isEditor { get; set; }

        /// <summary>
        /// Unlike Unity's read-only properties, these paths can be set; when unset they name a
        /// folder under the system temp folder, and each read creates the folder.
        /// </summary>
        public static string persistentDataPath
        {
            get { return Folder(ref s_persistentDataPath, "persistent"); }
            set { s_persistentDataPath = value; }
        }

        public static string temporaryCachePath
        {
            get { return Folder(ref s_temporaryCachePath, "cache"); }
            set { s_temporaryCachePath = value; }
        }

        static string Folder(ref string path, string name)
        {
            if (path == null) path = Path.Combine(Path.GetTempPath(), "UnityEngine", name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class Resources
    {
        // Reads <folder of the running program>/Resources/<path>.<any extension>, or gives null.
        public static Object Load(string path)
        {
            string full = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path);
            string folder = Path.GetDirectoryName(full);
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder, Path.GetFileName(full) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset(File.ReadAllBytes(file));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static void UnloadUnusedAssets() { }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public byte[] bytes { get { return m_bytes; } }

        public string text
        {
            get { return new StreamReader(new MemoryStream(m_bytes)).ReadToEnd(); }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public class CanvasGroup : Behaviour
    {
        public CanvasGroup() { alpha = 1; }

        public float alpha { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioSource() { volume = 1; }

        public float volume { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute { }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    // AddComponent adds the required component first when the object has none.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}

namespace UnityEngine.Scripting
{
    public sealed class PreserveAttribute : Attribute { }
}
