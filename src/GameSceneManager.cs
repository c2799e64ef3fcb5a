using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the scene managers. Init runs while the loading screen still covers the scene and
/// OnLoadingRemoved once it is gone: Loading drives both in a scene it loaded; a scene not reached
/// through Loading (the launch scene) runs both at once in Start. Also holds the block view, the
/// shops and the handlers that the scenes' buttons call.
/// </summary>
public class GameSceneManager : MonoBehaviour
{
    /// <summary>
    /// Optional full-screen blocker, active while input is blocked.
    /// </summary>
    [Space]
    public GameObject _blockView;

    /// <summary>
    /// Optional sound played by PlayOnEnterEffectByDelay.
    /// </summary>
    public AudioClip _enterEffect;

    private bool _isBlockShown = false;
    private bool _hasAdsHandler = false;

    /// <summary>
    /// True while the block view is shown or a loading screen is on its way; the click handlers
    /// then take no click.
    /// </summary>
    public bool IsBlocked
    {
        get { return _isBlockShown || Loading.IsLoading; }
    }

    void Start()
    {
        // A scene that Loading loaded is started by Loading.
        if (Loading.IsLoading)
        {
            return;
        }

        Init();
        OnLoadingRemoved();
    }

    /// <summary>
    /// Loading's call once the scene is loaded, before its loading screen goes.
    /// </summary>
    public void LoadingInit()
    {
        Init();
    }

    /// <summary>
    /// Loading's call as it destroys itself; OnLoadingRemoved runs the next frame, when the loading
    /// screen is gone.
    /// </summary>
    public void LoadingDone()
    {
        StartCoroutine(CallLoadingRemoved());
    }

    private IEnumerator CallLoadingRemoved()
    {
        yield return null;
        OnLoadingRemoved();
    }

    protected virtual void Init()
    {
    }

    protected virtual void OnLoadingRemoved()
    {
    }

    /// <summary>
    /// Scenes with a next scene override this (home, opening story).
    /// </summary>
    protected virtual void ToNextScene()
    {
    }

    /// <summary>
    /// Every scene calls this on entry: logs the screen name, listens to the full-screen ads'
    /// coming and going and, when asked, shows an interstitial.
    /// </summary>
    protected void EnterModule(string screenName, bool showInterstitial)
    {
        Debug.Log("EnterModule: " + screenName);

        if (!_hasAdsHandler)
        {
            _hasAdsHandler = true;
            PluginManager.Instance.OnAdsShowHandler += AdsShowHandler;
            PluginManager.Instance.OnAdsRemoveHandler += AdsRemoveHandler;
        }

        if (showInterstitial)
        {
            PluginManager.Instance.ShowInterstitial();
        }
    }

    /// <summary>
    /// A full-screen ad came up: a scene that must hold something meanwhile overrides this.
    /// Handlers of a scene already left take themselves off.
    /// </summary>
    protected virtual void AdsShowHandler()
    {
        if (this == null)
        {
            PluginManager.Instance.OnAdsShowHandler -= AdsShowHandler;
        }
    }

    /// <summary>
    /// The full-screen ad has gone.
    /// </summary>
    protected virtual void AdsRemoveHandler()
    {
        if (this == null)
        {
            PluginManager.Instance.OnAdsRemoveHandler -= AdsRemoveHandler;
        }
    }

    protected void ShowBlockView()
    {
        _isBlockShown = true;
        UpdateBlockView();
    }

    protected void HideBlockView()
    {
        _isBlockShown = false;
        UpdateBlockView();
    }

    private void UpdateBlockView()
    {
        if (null != _blockView)
        {
            _blockView.SetActive(_isBlockShown);
        }
    }

    protected IEnumerator PlayOnEnterEffectByDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        if (null != _enterEffect)
        {
            AudioManager.Instance.PlaySoundEffect(_enterEffect, 1f, 0f);
        }
    }

    #region shop
    /// <summary>
    /// The full shop; scenes with a shop button override this to pass their purchase callback.
    /// </summary>
    public virtual void ShowShop()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1f, 0f);
        ShowBaseShop(null, null);
    }

    protected void ShowBaseShop(Action<UnlockManager.IAP_TYPE> iapCallback, Action closeCallback = null)
    {
        ShopController shop = Instantiate(Resources.Load<ShopController>("ShopSimple"));
        shop.IsFullShop = true;
        shop.IapCallback = iapCallback;
        shop.CloseCallback = closeCallback;
    }

    /// <summary>
    /// The shop for one locked thing; for a level the scene name is the video-unlock key.
    /// </summary>
    protected void ShowMiniShop(ShopController.MINI_SHOP_TYPE type, string sceneName, Action<UnlockManager.IAP_TYPE> iapCallback, Action<bool> videoCallback, Action closeCallback)
    {
        ShopController shop = Instantiate(Resources.Load<ShopController>("ShopSimple"));
        shop.MiniShopType = type;
        shop.VideoLockKey = sceneName;
        shop.IapCallback = iapCallback;
        shop.VideoLockCallback = videoCallback;
        shop.CloseCallback = closeCallback;
    }

    /// <summary>
    /// The level-lock shop was closed without an unlock: the locked level cannot start, so the
    /// player goes back to the map.
    /// </summary>
    protected void CloseLockSceneView()
    {
        ShowBlockView();
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneMap";
    }
    #endregion

    #region button events
    public void OnClickPlay()
    {
        if (IsBlocked)
        {
            return;
        }

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1f, 0f);
        ShowBlockView();
        ToNextScene();
    }

    /// <summary>
    /// The opening comic's OnComicDone event.
    /// </summary>
    public void OnComicDone()
    {
        ShowBlockView();
        ToNextScene();
    }

    public void OnClickShop()
    {
        if (IsBlocked)
        {
            return;
        }

        ShowShop();
    }

    public void OnClickMoreGames()
    {
        if (IsBlocked)
        {
            return;
        }

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1f, 0f);
        PluginManager.Instance.ShowMoreGames();
    }

    public void OnClickRateUs()
    {
        if (IsBlocked)
        {
            return;
        }

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1f, 0f);
        Instantiate(Resources.Load<RateUsController>("RateUs"));
    }
    #endregion
}
