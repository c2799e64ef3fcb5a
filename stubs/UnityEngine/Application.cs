// Stand-in for Unity's Application (streamingAssetsPath settable; OpenURL records the address).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Always false, unlike Unity, where the editor gives true.
    /// </summary>
    public static class Application
    {
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool isEditor => false;

        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void OpenURL(string url) => OpenedUrls.Add(url);
    }
}
