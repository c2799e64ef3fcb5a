using System;
using UnityEngine;
using Plugins;

/// <summary>
/// The game's one way to the outside services: ads (banner, interstitial, rewarded video),
/// billing and the app store. Kept across scenes.
/// </summary>
public class PluginManager : MonoBehaviour
{
    private static PluginManager _instance;

    public static PluginManager Instance
    {
        get
        {
            // Unity's null: also true once the object was destroyed, so it is made again.
            if (_instance == null)
            {
                GameObject gObj = new GameObject("PluginManager");
                DontDestroyOnLoad(gObj);
                _instance = gObj.AddComponent<PluginManager>();
            }
            return _instance;
        }
    }

    public AdService adsPlugin = new AdService();
    public Billing billingPlugin = new Billing();
    private AppStore _storePlugin = new AppStore();

    /// <summary>
    /// Store ids for the rating page and the developer's page of other games.
    /// </summary>
    public string _storeAppId = "com.example.dressupstory";
    public string _storeDeveloperId = "example-developer";

    /// <summary>
    /// Raised when a full-screen ad (interstitial or rewarded video) comes up / has gone, so the
    /// scene can hold its input meanwhile.
    /// </summary>
    public event Action OnAdsShowHandler;
    public event Action OnAdsRemoveHandler;

    public void ShowBanner()
    {
        adsPlugin.ShowBanner();
    }

    public void HideBanner()
    {
        adsPlugin.HideBanner();
    }

    public void ShowInterstitial()
    {
        RaiseAdsShow();
        adsPlugin.ShowInterstitial(RaiseAdsRemove);
    }

    /// <summary>
    /// Plays a rewarded video; the callback gets whether it was watched to the end.
    /// </summary>
    public void ShowRewardedVideo(Action<bool> callback)
    {
        RaiseAdsShow();
        adsPlugin.ShowRewardedVideo((bool isWatched) =>
        {
            RaiseAdsRemove();
            if (null != callback)
            {
                callback(isWatched);
            }
        });
    }

    /// <summary>
    /// Buys a product through billing; the callback gets whether it was paid.
    /// </summary>
    public void Purchase(string productId, Action<bool> callback)
    {
        billingPlugin.Purchase(productId, callback);
    }

    /// <summary>
    /// Opens the game's rating page in the store.
    /// </summary>
    public void RateUs()
    {
        _storePlugin.OpenRatePage(_storeAppId);
    }

    /// <summary>
    /// Opens the developer's page of other games in the store.
    /// </summary>
    public void ShowMoreGames()
    {
        _storePlugin.OpenDeveloperPage(_storeDeveloperId);
    }

    private void RaiseAdsShow()
    {
        if (null != OnAdsShowHandler)
        {
            OnAdsShowHandler();
        }
    }

    private void RaiseAdsRemove()
    {
        if (null != OnAdsRemoveHandler)
        {
            OnAdsRemoveHandler();
        }
    }
}
