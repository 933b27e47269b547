// Stand-in for UnityEngine.WWW: file:// URLs and plain paths are read at once; there is no network (no engine here).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            this.url = url;
            // Unity's WWW downloads http(s) URLs; here they fail at once, with empty bytes and
            // this error.
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                error = "no network";
                return;
            }
            var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception e) { error = e is FileNotFoundException || e is DirectoryNotFoundException ? "404 Not Found: " + path : e.Message; }
        }

        public string url { get; }
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public bool isDone => true;
        public override bool keepWaiting => !isDone;
    }
}
