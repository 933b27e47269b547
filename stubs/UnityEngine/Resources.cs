// Stand-in for UnityEngine.Resources and TextAsset: assets the host registers by path, text files read from a folder the host sets (no engine here).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };

        // Host side: where unregistered paths are looked up as text files, and the registry.
        public static string TextFolder { get; set; }
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        static Object Load(string path, System.Type type)
        {
            if (path == null) return null;
            if (assets.TryGetValue(path, out var a) && a && type.IsInstanceOfType(a)) return a;
            if (TextFolder == null || !type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in textExtensions)
            {
                var file = Path.Combine(TextFolder, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        internal static void Reset() { assets.Clear(); TextFolder = null; }
    }
}
