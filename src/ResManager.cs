using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Loads sprites and textures from StreamingAssets, keeps them by url while their asset is marked
/// cached, and loads UI sprites from Resources.
/// </summary>
public class ResManager : MonoBehaviour
{
    public enum AssetType
    {
        Sprite,
        Texture2D,
    }

    public enum AssetPath
    {
        StreamingAssets,
    }

    /// <summary>
    /// One loadable file; sprite or texture is filled by LoadAsset (both stay null when the file is
    /// missing). cached = true keeps it for the next load of the same url.
    /// </summary>
    [Serializable]
    public class Asset
    {
        public string url;
        public AssetType type;
        public AssetPath path;
        public bool cached;
        public Sprite sprite;
        public Texture2D texture;

        public Asset(string url, AssetType type, AssetPath path = AssetPath.StreamingAssets, bool cached = false)
        {
            this.url = url;
            this.type = type;
            this.path = path;
            this.cached = cached;
        }
    }

    private static ResManager _instance;
    public static ResManager Instance
    {
        get
        {
            // Destroyed instances compare equal to null, so a reset engine gets a fresh manager.
            if (_instance == null)
            {
                GameObject go = new GameObject("ResManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ResManager>();
            }
            return _instance;
        }
    }

    private Dictionary<string, Asset> _dicAsset = new Dictionary<string, Asset>();

    /// <summary>
    /// Calls back with the kept asset of the same url and type when there is one, otherwise reads
    /// the file into the given asset. A missing file calls back with sprite and texture null.
    /// </summary>
    public void LoadAsset(Asset asset, Action<Asset> callback)
    {
        Asset kept;
        if (_dicAsset.TryGetValue(asset.url, out kept) && kept.cached && kept.type == asset.type && (null != kept.sprite || null != kept.texture))
        {
            if (null != callback)
            {
                callback(kept);
            }
            return;
        }

        string filePath = Path.Combine(Application.streamingAssetsPath, asset.url);
        if (File.Exists(filePath))
        {
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(filePath));
            if (asset.type == AssetType.Sprite)
            {
                asset.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                asset.texture = texture;
            }
            _dicAsset[asset.url] = asset;
        }
        else
        {
            Debug.LogWarning("ResManager LoadAsset file not found [" + asset.url + "]");
        }

        if (null != callback)
        {
            callback(asset);
        }
    }

    /// <summary>
    /// Drops the asset from the cache and destroys its sprite and texture.
    /// </summary>
    public void DisposeAsset(Asset asset)
    {
        if (null == asset)
        {
            return;
        }
        Asset kept;
        if (_dicAsset.TryGetValue(asset.url, out kept) && kept == asset)
        {
            _dicAsset.Remove(asset.url);
        }
        if (null != asset.sprite)
        {
            Destroy(asset.sprite.texture);
            Destroy(asset.sprite);
            asset.sprite = null;
        }
        if (null != asset.texture)
        {
            Destroy(asset.texture);
            asset.texture = null;
        }
    }

    /// <summary>
    /// Puts the sprite at a Resources path into the image at once and reports whether it was found.
    /// </summary>
    public void LoadSpriteFromPrefab(string path, Image image, Action<bool> callback)
    {
        Sprite sprite = Resources.Load<Sprite>(path);
        if (null != image)
        {
            image.sprite = sprite;
        }
        if (null != callback)
        {
            callback(null != sprite);
        }
    }
}
