using UnityEngine;

/// <summary>
/// Path prefixes for files read with WWW.
/// </summary>
public static class FilePath
{
    /// <summary>
    /// The StreamingAssets folder as a URL prefix ending with "/", so a relative file path can be
    /// appended. Android's path is already a jar: URL; elsewhere WWW needs "file://".
    /// </summary>
    public static string streamingAssetPath
    {
        get
        {
            string path = Application.streamingAssetsPath + "/";
            if (path.Contains("://"))
            {
                return path;
            }
            return "file://" + path;
        }
    }
}
