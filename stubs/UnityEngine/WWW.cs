// Stand-in for Unity's WWW (reads a real file from a path or file:// URL; done at once).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] _bytes;
        private readonly string _error;

        public WWW(string url)
        {
            string path = url;
            // Any other scheme fails at once with a fixed error and no request is made; Unity
            // would send one.
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = Uri.UnescapeDataString(path.Substring(7));
            else if (path.Contains("://")) { _error = "Cannot connect to destination host"; return; }
            try { _bytes = File.ReadAllBytes(path); }
            catch (Exception) { _error = "Couldn't open file " + path; }
        }

        public bool isDone => true;
        public string error => _error;
        public byte[] bytes => _bytes ?? Array.Empty<byte>();
        public string text => _bytes is null ? "" : new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF');

        public override bool keepWaiting => !isDone;

        public void Dispose() { }
    }
}
