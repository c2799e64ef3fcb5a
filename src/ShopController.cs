using System;
using UnityEngine;

/// <summary>
/// The shop popup (prefab "ShopSimple"). The full shop sells every product. A mini shop sells what
/// unlocks its one thing (a level, or a decoration) and offers a rewarded video for that thing,
/// named by VideoLockKey. The opener sets the fields right after Instantiate; they are read on
/// click, so Start only opens the popup.
/// </summary>
public class ShopController : MonoBehaviour
{
    public enum MINI_SHOP_TYPE
    {
        LEVELS,
        DECORATIONS
    }

    public MINI_SHOP_TYPE MiniShopType;

    /// <summary>
    /// What a watched video unlocks: a level's scene name or a decoration key.
    /// </summary>
    public string VideoLockKey;

    /// <summary>
    /// Called with the product after a paid purchase (it is already recorded).
    /// </summary>
    public Action<UnlockManager.IAP_TYPE> IapCallback;

    /// <summary>
    /// Called with true after a watched video (the item is already unlocked), false when the video
    /// was not watched to the end.
    /// </summary>
    public Action<bool> VideoLockCallback;

    /// <summary>
    /// Called only when the player closes the shop; not when it closes after an unlock.
    /// </summary>
    public Action CloseCallback;

    /// <summary>
    /// Set by GameSceneManager.ShowBaseShop: every product, no video.
    /// </summary>
    public bool IsFullShop = false;

    [Space]
    // The buttons of the popup, shown by what this shop offers (any may be left empty).
    public GameObject _btnLevels;
    public GameObject _btnDecorations;
    public GameObject _btnNoAds;
    public GameObject _btnFullVersion;
    public GameObject _btnVideo;

    // One billing or video request at a time.
    private bool _isWaiting = false;
    private bool _isClosed = false;

    void Start()
    {
        SetButtonActive(_btnLevels, IsOffered(UnlockManager.IAP_TYPE.LEVELS));
        SetButtonActive(_btnDecorations, IsOffered(UnlockManager.IAP_TYPE.DECORATIONS));
        SetButtonActive(_btnNoAds, IsOffered(UnlockManager.IAP_TYPE.NO_ADS));
        SetButtonActive(_btnFullVersion, IsOffered(UnlockManager.IAP_TYPE.FULL_VERSION));
        SetButtonActive(_btnVideo, IsVideoOffered());

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_OPEN);
    }

    /// <summary>
    /// The billing product id of a purchase kind.
    /// </summary>
    public static string GetProductId(UnlockManager.IAP_TYPE iapType)
    {
        return "iap." + iapType.ToString().ToLowerInvariant();
    }

    #region click event

    public void OnClickBuyLevels()
    {
        Buy(UnlockManager.IAP_TYPE.LEVELS);
    }

    public void OnClickBuyDecorations()
    {
        Buy(UnlockManager.IAP_TYPE.DECORATIONS);
    }

    public void OnClickBuyNoAds()
    {
        Buy(UnlockManager.IAP_TYPE.NO_ADS);
    }

    public void OnClickBuyFullVersion()
    {
        Buy(UnlockManager.IAP_TYPE.FULL_VERSION);
    }

    /// <summary>
    /// Mini shop only: a rewarded video unlocks VideoLockKey when it was watched to the end.
    /// </summary>
    public void OnClickWatchVideo()
    {
        if (_isClosed || _isWaiting || !IsVideoOffered())
            return;

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);

        string key = VideoLockKey;
        _isWaiting = true;
        PluginManager.Instance.ShowRewardedVideo((bool isWatched) =>
        {
            _isWaiting = false;
            if (isWatched)
            {
                // Recorded even if the shop went meanwhile: the video was watched.
                UnlockManager.Instance.UnlockItemByVideo(key);
            }

            if (_isClosed)
                return;

            if (null != VideoLockCallback)
                VideoLockCallback(isWatched);

            // Not watched: the shop stays open, the item locked.
            if (isWatched)
                CloseShop();
        });
    }

    public void OnClickClose()
    {
        if (_isClosed)
            return;

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_CLOSE);

        CloseShop();

        if (null != CloseCallback)
            CloseCallback();
    }

    #endregion

    /// <summary>
    /// Through billing; only a paid purchase is recorded and reported.
    /// </summary>
    private void Buy(UnlockManager.IAP_TYPE iapType)
    {
        if (_isClosed || _isWaiting || !IsOffered(iapType))
            return;

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK);

        _isWaiting = true;
        PluginManager.Instance.Purchase(GetProductId(iapType), (bool isPaid) =>
        {
            _isWaiting = false;
            if (!isPaid)
                return;

            // Recorded even if the shop went meanwhile: it was paid.
            UnlockManager.Instance.UnlockByPurchase(iapType);

            if (_isClosed)
                return;

            if (null != IapCallback)
                IapCallback(iapType);

            CloseShop();
        });
    }

    /// <summary>
    /// The full shop sells everything; a mini shop only what unlocks its own thing.
    /// </summary>
    private bool IsOffered(UnlockManager.IAP_TYPE iapType)
    {
        if (IsFullShop)
            return true;

        if (iapType == UnlockManager.IAP_TYPE.FULL_VERSION)
            return true;

        if (MiniShopType == MINI_SHOP_TYPE.LEVELS)
            return iapType == UnlockManager.IAP_TYPE.LEVELS;

        return iapType == UnlockManager.IAP_TYPE.DECORATIONS;
    }

    private bool IsVideoOffered()
    {
        return !IsFullShop && !string.IsNullOrEmpty(VideoLockKey);
    }

    private void SetButtonActive(GameObject btn, bool isActive)
    {
        if (null != btn)
            btn.SetActive(isActive);
    }

    private void CloseShop()
    {
        _isClosed = true;
        Destroy(gameObject);
    }
}
