// Purchases, unlocks, ads, rate us and more games: J03, J05, J06, J10, J15's locks, J13's unlock, the home interstitial.
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static UnlockManager.IAP_TYPE;

public class PurchaseTests : GameTest
{
    [Fact] // J03: home's shop button → full shop → a paid full version → IapUnlock → CheckHideShop.
    public void HomeShopPurchaseHidesShopButtonAndBanner()
    {
        SceneHomeManager home = Home();
        Run(3f);
        Assert.True(home._btnShop.gameObject.activeSelf);
        Assert.True(Ads.IsBannerShown);

        home.OnClickShop();
        Step();
        Assert.True(Shop.IsFullShop);
        Approve(FULL_VERSION);
        Shop.OnClickBuyFullVersion();
        Run(1f);
        Assert.Null(Shop);
        Assert.False(home._btnShop.gameObject.activeSelf);
        Assert.False(Ads.IsBannerShown);
        Assert.Equal(48f, home._bottomBtns[0].anchoredPosition.y);
        NoErrors();
    }

    [Theory] // J03 + home interstitial: what was bought earlier decides interstitial, banner space and shop button.
    [InlineData(new UnlockManager.IAP_TYPE[0], 1, false, true)]
    [InlineData(new[] { NO_ADS }, 0, true, true)]
    [InlineData(new[] { LEVELS, DECORATIONS }, 1, false, true)]
    [InlineData(new[] { LEVELS, DECORATIONS, NO_ADS }, 0, true, false)]
    [InlineData(new[] { FULL_VERSION }, 0, true, false)]
    public void HomeEntryFollowsPurchases(UnlockManager.IAP_TYPE[] bought, int interstitials, bool spaceFreed, bool shopShown)
    {
        foreach (UnlockManager.IAP_TYPE iap in bought)
            UnlockManager.Instance.UnlockByPurchase(iap);
        SceneHomeManager home = Home();
        Run(3f);
        Assert.Equal(interstitials, Ads.InterstitialShownCount);
        Assert.Equal(!spaceFreed, Ads.IsBannerShown);
        Assert.Equal(spaceFreed ? 48f : 0f, home._bottomBtns[0].anchoredPosition.y);
        Assert.Equal(shopShown, home._btnShop.gameObject.activeSelf);
        NoErrors();
    }

    [Fact] // J03: a purchase billing did not approve changes nothing; a paid no-ads frees the banner space, keeps the shop button.
    public void UnpaidPurchaseChangesNothingNoAdsKeepsShop()
    {
        SceneHomeManager home = Home();
        Run(3f);
        home.OnClickShop();
        Step();
        Shop.OnClickBuyNoAds();
        Run(1f);
        Assert.NotNull(Shop);
        Assert.False(UnlockManager.Instance.IsNoAdsUnlocked());
        Assert.True(Ads.IsBannerShown);

        Approve(NO_ADS);
        Shop.OnClickBuyNoAds();
        Run(1f);
        Assert.Null(Shop);
        Assert.False(Ads.IsBannerShown);
        Assert.Equal(48f, home._bottomBtns[0].anchoredPosition.y);
        Assert.True(home._btnShop.gameObject.activeSelf);
        NoErrors();
    }

    [Fact] // J05: the rate-us handler opens the popup; Rate closes it and opens the store's rating page once.
    public void RateUsPopupRateReachesStore()
    {
        GameSceneManager scene = RateUsScene();
        scene.OnClickRateUs();
        Run(1f);
        RateUsController rate = Object.FindObjectOfType<RateUsController>();
        Assert.True(rate._popup.activeSelf);
        rate.OnClickRate();
        rate.OnClickRate();
        Run(1f);
        Assert.Null(Object.FindObjectOfType<RateUsController>());
        Assert.Contains(PluginManager.Instance._storeAppId, Assert.Single(Application.OpenedUrls));
        NoErrors();
    }

    [Fact] // J05: Close removes the popup without the store.
    public void RateUsCloseOpensNoStore()
    {
        GameSceneManager scene = RateUsScene();
        scene.OnClickRateUs();
        Run(1f);
        Object.FindObjectOfType<RateUsController>().OnClickClose();
        Run(1f);
        Assert.Null(Object.FindObjectOfType<RateUsController>());
        Assert.Empty(Application.OpenedUrls);
        NoErrors();
    }

    [Fact] // J06: the more-games handler opens the developer's page in the store.
    public void MoreGamesOpensStore()
    {
        GameSceneManager scene = Make<GameSceneManager>();
        Step();
        scene.OnClickMoreGames();
        Assert.Contains(PluginManager.Instance._storeDeveloperId, Assert.Single(Application.OpenedUrls));
        NoErrors();
    }

    [Fact] // J03/J05/J06: while the block view is up the shop, rate-us and more-games handlers take no click.
    public void BlockedSceneTakesNoClicks()
    {
        GameSceneManager scene = RateUsScene();
        Call(scene, "ShowBlockView");
        scene.OnClickShop();
        scene.OnClickRateUs();
        scene.OnClickMoreGames();
        Step();
        Assert.Null(Shop);
        Assert.Null(Object.FindObjectOfType<RateUsController>());
        Assert.Empty(Application.OpenedUrls);
        NoErrors();
    }

    [Fact] // J10: locked level 3 shows its lock and the mini shop; a paid levels purchase opens it, its items and the story.
    public void LockedLevelStartsAfterLevelsPurchase()
    {
        SceneLevel3Manager level = Level3();
        UGUIDrag item = Make<UGUIDrag>("Item");
        item.IsCanDrag = false;
        level._lockItemHandler._arrayLockItem = new[] { LevelLock(level), item.gameObject };
        Run(1f);
        Assert.True(LevelLock(level).activeSelf);
        Assert.False(Started(level));
        Assert.Equal(ShopController.MINI_SHOP_TYPE.LEVELS, Shop.MiniShopType);
        Assert.Equal("SceneLevel3", Shop.VideoLockKey);

        Approve(LEVELS);
        Shop.OnClickBuyLevels();
        Run(1f);
        Assert.Null(Shop);
        Assert.False(LevelLock(level).activeSelf);
        Assert.True(item.IsCanDrag);
        Assert.True(Started(level));
        NoErrors();
    }

    [Fact] // J10: a video not watched leaves the level locked; a watched one unlocks this level only and starts it.
    public void LockedLevelStartsAfterWatchedVideo()
    {
        SceneLevel3Manager level = Level3();
        Run(1f);
        Shop.OnClickWatchVideo();
        Run(1f);
        Assert.NotNull(Shop);
        Assert.True(LevelLock(level).activeSelf);
        Assert.False(Started(level));
        Assert.False(UnlockManager.Instance.IsLevelSceneUnlockedByVideo("SceneLevel3"));

        Ads.WatchNextRewardedVideo();
        Shop.OnClickWatchVideo();
        Run(1f);
        Assert.Null(Shop);
        Assert.False(LevelLock(level).activeSelf);
        Assert.True(Started(level));
        Assert.True(UnlockManager.Instance.IsLevelSceneUnlockedByVideo("SceneLevel3"));
        Assert.False(UnlockManager.Instance.IsLevelSceneUnlockedByVideo("SceneLevel4"));
        NoErrors();
    }

    [Fact] // J10: the mini shop closed without an unlock → CloseLockSceneView → the map; the level never starts.
    public void ClosedLevelShopGoesBackToMap()
    {
        SceneManager.RegisterScene("SceneMap", () => { });
        SceneLevel3Manager level = Level3();
        Run(1f);
        Shop.OnClickClose();
        Step();
        Assert.False(Started(level));
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SceneMap", 5f));
        NoErrors();
    }

    [Fact] // J10: an unpaid levels purchase and a product the level shop does not sell unlock nothing.
    public void LevelShopRefusesUnpaidAndUnsoldPurchases()
    {
        SceneLevel3Manager level = Level3();
        Run(1f);
        Shop.OnClickBuyLevels();
        Approve(DECORATIONS);
        Shop.OnClickBuyDecorations();
        Run(1f);
        Assert.NotNull(Shop);
        Assert.True(LevelLock(level).activeSelf);
        Assert.False(Started(level));
        Assert.False(UnlockManager.Instance.IsPurchased(LEVELS));
        Assert.False(UnlockManager.Instance.IsPurchased(DECORATIONS));
        NoErrors();
    }

    [Theory] // J10: on entry only a levels/full-version purchase or this level's own video opens the gate; no interstitial.
    [InlineData(null, null, true)]
    [InlineData(LEVELS, null, false)]
    [InlineData(FULL_VERSION, null, false)]
    [InlineData(DECORATIONS, null, true)]
    [InlineData(null, "SceneLevel3", false)]
    [InlineData(null, "SceneLevel4", true)]
    public void LevelGateOnEntry(UnlockManager.IAP_TYPE? bought, string video, bool locked)
    {
        if (bought.HasValue)
            UnlockManager.Instance.UnlockByPurchase(bought.Value);
        UnlockManager.Instance.UnlockItemByVideo(video);
        SceneLevel3Manager level = Level3();
        Run(1f);
        Assert.Equal(locked, LevelLock(level).activeSelf);
        Assert.Equal(locked, Shop != null);
        Assert.Equal(!locked, Started(level));
        Assert.Equal(0, Ads.InterstitialShownCount);
        NoErrors();
    }

    [Fact] // J15: a locked decoration is refused and opens the decorations mini shop; a watched video unlocks that item only.
    public void LockedDecorationOpensShopAndVideoUnlocksIt()
    {
        List<int> chosen = new List<int>();
        SidebarItemSetting bar = Sidebar(chosen);
        Item(bar, 2).isOn = true;
        Assert.Empty(chosen);
        Assert.Equal(ShopController.MINI_SHOP_TYPE.DECORATIONS, Shop.MiniShopType);
        Assert.Equal("Design_Lip_Decoration_SidebarItem_2", Shop.VideoLockKey);

        Ads.WatchNextRewardedVideo();
        Shop.OnClickWatchVideo();
        Step();
        Assert.Null(Shop);
        Assert.Equal("4", Locked(bar));
        Item(bar, 1).isOn = true;
        Item(bar, 2).isOn = true;
        Assert.Equal(new[] { 1, 2 }, chosen);
        NoErrors();
    }

    [Fact] // J15: an unpaid purchase, an unwatched video or an unsold product keep the lock; a paid decorations purchase unlocks all.
    public void DecorationsPurchaseUnlocksAllItems()
    {
        List<int> chosen = new List<int>();
        SidebarItemSetting bar = Sidebar(chosen);
        Item(bar, 4).isOn = true;
        Shop.OnClickBuyDecorations();
        Shop.OnClickWatchVideo();
        Approve(LEVELS);
        Shop.OnClickBuyLevels();
        Step();
        Assert.NotNull(Shop);
        Assert.Equal("2,4", Locked(bar));

        Approve(DECORATIONS);
        Shop.OnClickBuyDecorations();
        Step();
        Assert.Null(Shop);
        Assert.Equal("", Locked(bar));
        Item(bar, 1).isOn = true;
        Item(bar, 4).isOn = true;
        Assert.Equal(new[] { 1, 4 }, chosen);
        NoErrors();
    }

    [Theory] // J15 (+ J13's key): even items from 2 are locked unless bought or unlocked by a video of their own key.
    [InlineData(null, null, "2,4")]
    [InlineData(DECORATIONS, null, "")]
    [InlineData(FULL_VERSION, null, "")]
    [InlineData(LEVELS, null, "2,4")]
    [InlineData(null, "Design_Lip_Decoration_SidebarItem_4", "2")]
    [InlineData(null, "Design_Paint_Decoration_SidebarItem_4", "2,4")]
    public void SidebarLocksOnBuild(UnlockManager.IAP_TYPE? bought, string video, string locked)
    {
        if (bought.HasValue)
            UnlockManager.Instance.UnlockByPurchase(bought.Value);
        UnlockManager.Instance.UnlockItemByVideo(video);
        Assert.Equal(locked, Locked(Sidebar(new List<int>())));
        NoErrors();
    }

    [Fact] // J13 (unlock only): opening a reward box unlocks the one sidebar key of the picture it shows; no purchase.
    public void RewardBoxUnlocksOneDecoration()
    {
        RewardCanvasController reward = Reward();
        Run(6f);
        reward.OnClickBox(1);
        Run(3f);
        // The picture shown is the kept sprite of one reward path; its file number names its sidebar item.
        Sprite shown = reward._box.Find("RewardItem(Clone)").GetComponent<Image>().sprite;
        string path = Get<string[]>(reward, "_arrayRewardItemPath").Single(p =>
        {
            Sprite kept = null;
            ResManager.Instance.LoadAsset(new ResManager.Asset(p, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), a => kept = a.sprite);
            return kept == shown;
        });
        string set = path.StartsWith("Level1") ? "Design_Lip_Decoration" : "Design_Paint_Decoration";
        IEnumerable<string> keys = new[] { "Design_Lip_Decoration", "Design_Paint_Decoration" }
            .SelectMany(s => Enumerable.Range(0, 11).Select(i => s + "_SidebarItem_" + i));
        Assert.Equal(set + "_SidebarItem_" + System.IO.Path.GetFileNameWithoutExtension(path),
            Assert.Single(keys, k => UnlockManager.Instance.IsDecorationsUnlockedByVideo(k)));
        Assert.False(UnlockManager.Instance.IsPurchased(DECORATIONS));
        NoErrors();
    }

    private static Plugins.AdService Ads => PluginManager.Instance.adsPlugin;

    private static ShopController Shop => Object.FindObjectOfType<ShopController>();

    private static void Approve(UnlockManager.IAP_TYPE iap) => PluginManager.Instance.billingPlugin.ApproveNextPurchase(ShopController.GetProductId(iap));

    private static SceneHomeManager Home()
    {
        HomeCanvasController canvas = Make<HomeCanvasController>("Canvas");
        canvas.gameObject.AddComponent<Canvas>();
        canvas._role = Make<SkeletonGraphic>("Role", canvas);
        canvas._title = Rect("Title", canvas);
        canvas._btnPlay = Rect("Play", canvas);
        SceneHomeManager home = Make<SceneHomeManager>("Home");
        home._canvasController = canvas;
        home._lockItemHandler = Make<LockItemHandler>("LockItemHandler");
        home._btnShop = Rect("Shop", canvas);
        home._btnMoreGame = Rect("MoreGames", canvas);
        home._bottomBtns = new[] { Rect("Bottom", canvas) };
        return home;
    }

    private static GameSceneManager RateUsScene()
    {
        Prefab<RateUsController>("RateUs", r =>
        {
            r.gameObject.AddComponent<Canvas>();
            r._popup = Rect("Popup", r).gameObject;
            r._btnRate = Rect("Rate", r._popup.transform);
            r._listPreloadRes = new SceneResPreloadHandler[0];
        });
        GameSceneManager scene = Make<GameSceneManager>();
        Step();
        return scene;
    }

    // Level 3 with what its lock gate and the start of its story look up; the lock (item 0) hidden as authored.
    private static SceneLevel3Manager Level3()
    {
        Level3CanvasController canvas = Make<Level3CanvasController>("Canvas");
        canvas.gameObject.AddComponent<Canvas>();
        canvas._arrayUIBtn = new[] { Rect("Buttons", canvas).gameObject };
        Level3StoryController story = Make<Level3StoryController>("Story");
        story._tapArea = Make<Image>("Tap", story);
        story._model = Rect("Model", story);
        story._modelAnim = Make<SkeletonGraphic>("ModelAnim", story._model);
        story._modelAnim.gameObject.AddComponent<SkeletonGraphicEventHandler>();
        story._talkLeft = Rect("TalkLeft", story);
        story._talkRight = Rect("TalkRight", story);
        story._qa = Rect("QA", story);
        story._question = Rect("Question", story._qa);
        story._answer1 = Rect("Answer1", story._qa);
        story._answer2 = Rect("Answer2", story._qa);
        SceneLevel3Manager level = Make<SceneLevel3Manager>("Level3");
        level._canvasController = canvas;
        level._storyController = story;
        level._lockItemHandler = Make<LockItemHandler>("LockItemHandler");
        level._lockItemHandler._arrayLockItem = new[] { Rect("LevelLock", canvas).gameObject };
        level._lockItemHandler._arrayLockItem[0].SetActive(false);
        level._btnShop = Rect("Shop", canvas);
        level._btnMoreGame = Rect("MoreGames", canvas);
        return level;
    }

    private static GameObject LevelLock(SceneLevel3Manager level) => level._lockItemHandler._arrayLockItem[0];

    // The UI buttons are up and the story's entrance has moved the model.
    private static bool Started(SceneLevel3Manager level) =>
        level._canvasController._arrayUIBtn[0].activeSelf && level._storyController._model.anchoredPosition.x == 133f;

    // Items 1..4 of "Design_Lip_Decoration" in a horizontal bar, three levels below its viewport.
    private static SidebarItemSetting Sidebar(List<int> chosen)
    {
        Make<LockItemHandler>("LockItemHandler");
        RectTransform viewport = Rect("Viewport");
        viewport.sizeDelta = new Vector2(1000f, 200f);
        SidebarItemSetting bar = Make<SidebarItemSetting>("Items", Rect("Content", Rect("Scroll", viewport)));
        bar.gameObject.AddComponent<HorizontalLayoutGroup>();
        bar.gameObject.AddComponent<ToggleGroup>();
        bar._isHorizontal = true;
        bar._itemCount = 4;
        bar._iconFormat = "Icon/{0}";
        bar._lockKey = "Design_Lip_Decoration";
        bar._lockSprite = Sprite.Create(new Texture2D(1, 1), new UnityEngine.Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        bar._itemPrefab = Prefab<Toggle>("SidebarItem", t =>
        {
            Make<Image>("Icon", t);
            Rect("Checker", t);
        }).gameObject;
        bar.OnClickEvent.AddListener(chosen.Add);
        Step();
        bar.InitItem();
        return bar;
    }

    private static Toggle Item(SidebarItemSetting bar, int index) => bar.transform.GetChild(index - 1).GetComponent<Toggle>();

    private static string Locked(SidebarItemSetting bar) =>
        string.Join(",", Enumerable.Range(1, 4).Where(i => Item(bar, i).transform.Find("ItemLock") != null));
}
