using UnityEngine;

/// <summary>
/// Remembers what was bought and what a watched video unlocked (levels by scene name, decorations
/// by item key). Everything is kept in PlayerPrefs, so it survives app runs.
/// </summary>
public class UnlockManager : MonoBehaviour
{
    /// <summary>
    /// The products sold in the shop. FULL_VERSION covers all the others.
    /// </summary>
    public enum IAP_TYPE
    {
        LEVELS,
        DECORATIONS,
        NO_ADS,
        FULL_VERSION
    }

    private const string KEY_PURCHASE = "Unlock_Purchase_";
    private const string KEY_VIDEO = "Unlock_Video_";

    private static UnlockManager _instance;

    public static UnlockManager Instance
    {
        get
        {
            // Unity's null: also true once the object was destroyed, so it is made again.
            if (_instance == null)
            {
                GameObject gObj = new GameObject("UnlockManager");
                DontDestroyOnLoad(gObj);
                _instance = gObj.AddComponent<UnlockManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Whether the product was bought. Only ShopController records a purchase, after billing
    /// reported it paid.
    /// </summary>
    public bool IsPurchased(IAP_TYPE iapType)
    {
        return PlayerPrefs.GetInt(KEY_PURCHASE + iapType.ToString(), 0) == 1;
    }

    /// <summary>
    /// Records a paid purchase. Called by ShopController once billing answered paid.
    /// </summary>
    public void UnlockByPurchase(IAP_TYPE iapType)
    {
        PlayerPrefs.SetInt(KEY_PURCHASE + iapType.ToString(), 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// No interstitial and no banner: the no-ads purchase, or the full version that includes it.
    /// </summary>
    public bool IsNoAdsUnlocked()
    {
        return IsPurchased(IAP_TYPE.NO_ADS) || IsPurchased(IAP_TYPE.FULL_VERSION);
    }

    /// <summary>
    /// True when a watched video unlocked this level, or the levels or full version was bought.
    /// </summary>
    public bool IsLevelSceneUnlockedByVideo(string sceneName)
    {
        if (IsPurchased(IAP_TYPE.LEVELS) || IsPurchased(IAP_TYPE.FULL_VERSION))
        {
            return true;
        }
        return IsUnlockedByVideo(sceneName);
    }

    /// <summary>
    /// True when a watched video (or the reward popup) unlocked this decoration, or the
    /// decorations or full version was bought.
    /// </summary>
    public bool IsDecorationsUnlockedByVideo(string key)
    {
        if (IsPurchased(IAP_TYPE.DECORATIONS) || IsPurchased(IAP_TYPE.FULL_VERSION))
        {
            return true;
        }
        return IsUnlockedByVideo(key);
    }

    /// <summary>
    /// Records one item (a level's scene name or a decoration key) as unlocked. The shop calls it
    /// after a watched video, the reward popup when a box is opened.
    /// </summary>
    public void UnlockItemByVideo(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        PlayerPrefs.SetInt(KEY_VIDEO + key, 1);
        PlayerPrefs.Save();
    }

    private bool IsUnlockedByVideo(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return false;
        }
        return PlayerPrefs.GetInt(KEY_VIDEO + key, 0) == 1;
    }
}
