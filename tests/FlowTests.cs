/*
 * Game-flow tests that build each scene's components by hand, register those builders with
 * SceneManager, and then move time forward with Run, Step and EngineLoop.RunUntil before checking
 * scene names, visibility, audio and saved progress. Scene changes go through Go, which sets the
 * target scene on a copy of the LoadingCustom resource. A change therefore takes time and is
 * awaited with RunUntil rather than checked at once. Progress is compared as a (Pass, Current,
 * Unlock) tuple read by Levels, and each test ends with NoErrors from the GameTest base.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FlowTests : GameTest
{
    [Fact] // J02: home plays its intro with input blocked, then Play loads the opening story.
    public void HomeIntroThenPlayLoadsOpeningStory()
    {
        // Counts runs of the SceneOpeningStory builder; the final check that it is 1 proves that
        // the two Play clicks in a row load that scene only once.
        int story = 0;
        SceneManager.RegisterScene("SceneHome", () => BuildHome());
        SceneManager.RegisterScene("SceneOpeningStory", () => story++);
        // Starts non-zero so that the later check for Vector2.zero shows that entering home resets
        // it.
        GameManager.Instance.FromLevelPos = new Vector2(1f, 1f);
        Go("SceneHome");
        // At 0.5 s the intro is still running, so home must report itself blocked with its block
        // view active.
        Run(0.5f);
        SceneHomeManager home = Object.FindObjectOfType<SceneHomeManager>();
        Assert.True(home.IsBlocked && home._blockView.activeSelf);
        home.OnClickPlay(); // ignored during the intro
        // After 3 s in total home is past its intro, and the scene is still home, which shows that
        // the click made during the intro started no load.
        Run(2.5f);
        Assert.Equal("SceneHome", SceneManager.GetActiveScene().name);
        Assert.False(home.IsBlocked);
        Assert.True(home._canvasController._arrayUIBtn[0].activeSelf && home._canvasController._title.gameObject.activeSelf);
        Assert.Equal(Vector2.zero, GameManager.Instance.FromLevelPos);
        // By this point exactly one interstitial has been shown and the banner is up.
        Assert.Equal(1, PluginManager.Instance.adsPlugin.InterstitialShownCount);
        Assert.True(PluginManager.Instance.adsPlugin.IsBannerShown);
        home.OnClickPlay();
        home.OnClickPlay();
        // RunUntil returns false if the scene has not become SceneOpeningStory within 2 s, and
        // that fails the test.
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SceneOpeningStory", 2f));
        Run(0.5f);
        Assert.Equal(1, story);
        // No Loading object is left once the new scene is up.
        Assert.Null(Object.FindObjectOfType<Loading>());
        NoErrors();
    }

    [Fact] // J04: progress is kept in PlayerPrefs across a new GameManager (a new run); Reset on home clears it.
    public void ProgressKeptAcrossRunsAndClearedByReset()
    {
        GameManager gm = GameManager.Instance;
        // Setting Current to 9 and then to 2 gives (8, 2, 9): raising Current also raised Unlock
        // to 9, and lowering Current left Unlock there.
        gm.PassLevelIndex = 8;
        gm.CurrentLevelIndex = 9;
        gm.MapRoleIndex = 7;
        gm.CurrentLevelIndex = 2; // replaying level 1 lowers Current, not the highest reached
        // Destroy takes effect at the end of the frame, so Step is needed before
        // GameManager.Instance yields a new manager, which must then read the values back from
        // PlayerPrefs.
        Object.Destroy(gm.gameObject);
        Step();
        Assert.NotSame(gm, GameManager.Instance);
        Assert.Equal((8, 2, 9), Levels());
        Assert.Equal(7, GameManager.Instance.MapRoleIndex);
        SceneHomeManager home = BuildHome();
        // As in the home intro test, 3 s takes home past its blocked intro before the reset click.
        Run(3f);
        home.OnClickResetGame();
        // Reset gives Pass 0, Current 1, Unlock 1 and role index 0.
        Assert.Equal((0, 1, 1), Levels());
        Assert.Equal(0, GameManager.Instance.MapRoleIndex);
        NoErrors();
    }

    [Fact] // J07: the comic shows Skip after the cheer; Skip goes panel to panel; on panel 3 OnComicDone leads to the map.
    public void OpeningComicSkipsThroughToMap()
    {
        SceneManager.RegisterScene("SceneOpeningStory", () => BuildStory());
        Go("SceneOpeningStory");
        // The cheer clip is 1 s long, so at 0.5 s the Skip image is still disabled; 1 s later it
        // is enabled and the first talk is shown.
        Run(0.5f);
        OpeningStoryStoryController story = Object.FindObjectOfType<OpeningStoryStoryController>();
        Image skip = story._btnSkip.GetComponent<Image>();
        Assert.False(skip.enabled);
        Run(1f);
        Assert.True(skip.enabled && story._talk1.gameObject.activeSelf);
        // Source finds the AudioManager source that holds vo1; skipping must stop it at once, not
        // when the 3 s clip ends.
        AudioSource vo1 = Source(story._vo1);
        Assert.True(vo1.isPlaying);
        story.DoNextComic();
        Assert.False(vo1.isPlaying);
        Run(1f);
        // Each panel sits 768 units further left: -768 for panel 2 after the first skip, and -1536
        // for panel 3 after the second.
        Assert.Equal(-768f, story._comicView.anchoredPosition.x);
        story.DoNextComic();
        Run(15f); // the last panel never ends by itself
        // vo3 lasts 20 s, longer than the 15 s wait, so the scene must still be the story here.
        Assert.Equal(-1536f, story._comicView.anchoredPosition.x);
        Assert.Equal("SceneOpeningStory", SceneManager.GetActiveScene().name);
        AudioSource vo3 = Source(story._vo3);
        // The third skip on panel 3 stops vo3 and, through OnComicDone wired to the manager in
        // BuildStory, reaches SceneMap within 2 s.
        story.DoNextComic();
        Assert.False(vo3.isPlaying);
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SceneMap", 2f));
        // The skip particle has played three times, matching the three DoNextComic calls.
        Assert.Equal(3, story._particleBtnSkip.PlayCount);
        NoErrors();
    }

    [Fact] // J11: tasks fill the bar (a name counts once), raise the milestone, get their done mark; all-done 2 s after the last.
    public void MissionBarFillsMarksAndFinishes()
    {
        // Three tasks with one milestone at 2, so each distinct task adds a third to the fill.
        MissionProgressController bar = Bar(3);
        List<int> milestones = new List<int>();
        int allDone = 0;
        bar.OnMilestone.AddListener(milestones.Add);
        bar.OnAllDone.AddListener(() => allDone++);
        // A second object also named TaskA does not count again, so once the fill settles the bar
        // is at 1/3, not 2/3.
        RectTransform a = Rect("TaskA"), other = Rect("TaskB");
        bar.MissionDone(a.gameObject);
        bar.MissionDone(Rect("TaskA").gameObject);
        Run(0.6f);
        Assert.Equal(1f / 3f, bar._progress.fillAmount, 3);
        // Repeated calls add the done mark to TaskA only once, and TaskB, which is not done yet,
        // gets none.
        bar.CheckShowDoneMark(a.gameObject);
        bar.CheckShowDoneMark(a.gameObject);
        bar.CheckShowDoneMark(other.gameObject);
        Assert.Equal(1, a.childCount);
        Assert.Equal(0, other.childCount);
        // TaskB brings the count to 2, the milestone; TaskC arrives only 0.2 s later, while that
        // fill is still running.
        bar.MissionDone(other.gameObject);
        Run(0.2f);
        bar.MissionDone(Rect("TaskC").gameObject);   // before the last fill is over: its milestone still counts
        Run(1.5f);
        // Milestone 2 is reported exactly once.
        Assert.Equal(new[] { 2 }, milestones);
        // TaskC came at 0.8 s. At 2.3 s, 1.5 s after it, all-done has not fired; at 3.3 s, 2.5 s
        // after it, all-done has fired once, which fits the 2 s delay.
        Assert.Equal(0, allDone);
        Run(1f);
        Assert.Equal(1, allDone);
        Assert.Equal(1f, bar._progress.fillAmount);
        NoErrors();
    }

    [Fact] // J12: the bar's all-done reaches a level's OnAllMissionDone: Pass/Current written, the reward popup shown.
    public void LevelDoneWritesProgressAndShowsReward()
    {
        // From Current 7 the finished level gives (7, 8, 8): Pass becomes 7, and Current and
        // Unlock move to 8.
        GameManager.Instance.CurrentLevelIndex = 7;
        SceneLevel7Manager level = Make<SceneLevel7Manager>();
        level.enabled = false; // the level's start (gate, piano) is L7-1's part
        // Builds the reward prefab with a popup, a box holding three BaseButton children, a tap
        // area and a particle system.
        level._prefabRewardCanvas = Prefab<RewardCanvasController>("RewardCanvas", r =>
        {
            r.gameObject.AddComponent<Canvas>();
            r._popup = Rect("Popup", r);
            r._box = Rect("Box", r);
            for (int i = 0; i < 3; i++) Make<BaseButton>("Box" + i, r._box);
            r._tapArea = Rect("TapArea", r);
            r._levelParticle = r.gameObject.AddComponent<ParticleSystem>();
        }).gameObject;
        // One task makes the bar all done, and 2.6 s covers the 2 s all-done delay before
        // OnAllMissionDone runs.
        MissionProgressController bar = Bar(1);
        bar.OnAllDone.AddListener(level.OnAllMissionDone);
        bar.MissionDone(Rect("Task").gameObject);
        Run(2.6f);
        Assert.Equal((7, 8, 8), Levels());
        // The reward canvas exists by then; after another 1.6 s its popup and box are active.
        RewardCanvasController reward = Object.FindObjectOfType<RewardCanvasController>();
        Run(1.6f);
        Assert.True(reward._popup.gameObject.activeSelf && reward._box.gameObject.activeSelf);
        NoErrors();
    }

    [Fact] // L8-1/L8-2: level 8 opens on the test's own purchase in its mini shop, plays the final story, writes 8/9, goes to the map.
    public void Level8BoughtStoryThenMap()
    {
        SceneManager.RegisterScene("SceneLevel8", () => BuildLevel8());
        Go("SceneLevel8");
        Run(0.5f);
        SceneLevel8Manager level = Object.FindObjectOfType<SceneLevel8Manager>();
        // The level lock is the only item in the lock handler built by BuildLevel8, and it must
        // stay shown until the purchase.
        GameObject levelLock = level._lockItemHandler._arrayLockItem[0];
        ShopController shop = Object.FindObjectOfType<ShopController>();
        Assert.True(levelLock.activeSelf);
        // The shop found in the scene is keyed to this scene's name.
        Assert.Equal("SceneLevel8", shop.VideoLockKey);
        shop.OnClickBuyLevels(); // unpaid
        Run(0.5f);
        // The unapproved purchase leaves the lock shown and the shop not destroyed; shop != null
        // uses Object's equality, which treats a destroyed object as null.
        Assert.True(levelLock.activeSelf && shop != null);
        // Approves the next purchase of the LEVELS product, so the following buy succeeds and
        // hides the lock.
        PluginManager.Instance.billingPlugin.ApproveNextPurchase(ShopController.GetProductId(UnlockManager.IAP_TYPE.LEVELS));
        shop.OnClickBuyLevels();
        Run(0.5f);
        Assert.False(levelLock.activeSelf);
        Level8StoryController story = level._storyController;
        // The story opens with its talk shown; 2 s later the newspaper and dark background images
        // are enabled.
        Assert.True(story._talk.gameObject.activeSelf);
        Run(2f);
        Assert.True(story._newsPaper.enabled && story._startDarkBg.enabled);
        // The whole final story is given up to 40 s to reach SceneMap.
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SceneMap", 40f));
        // Finishing level 8 gives Pass 8 and Current and Unlock 9, the same one-step pattern as
        // level 7's (7, 8, 8).
        Assert.Equal((8, 9, 9), Levels());
        NoErrors();
    }

    /// <summary>
    /// Instantiates the LoadingCustom resource and sets the next scene on the copy, so the loaded
    /// resource itself is unchanged; each test registers the target scene with SceneManager before
    /// calling this.
    /// </summary>
    private static void Go(string scene)
    {
        Object.Instantiate(Resources.Load<Loading>("LoadingCustom"))._nextSceneName = scene;
    }

    /// <summary>
    /// The order is (Pass, Current, Unlock), as used in tuple checks such as (8, 2, 9).
    /// </summary>
    private static (int, int, int) Levels()
    {
        GameManager gm = GameManager.Instance;
        return (gm.PassLevelIndex, gm.CurrentLevelIndex, gm.UnlockLevelIndex);
    }

    /// <summary>
    /// Returns the first AudioSource on AudioManager or its children whose clip is the given clip.
    /// If there is none it returns null, and the caller's isPlaying check then throws a
    /// NullReferenceException.
    /// </summary>
    private static AudioSource Source(AudioClip clip)
    {
        foreach (AudioSource s in AudioManager.Instance.GetComponentsInChildren<AudioSource>())
            if (s.clip == clip) return s;
        return null;
    }

    /// <summary>
    /// Makes a bar for total tasks with a single milestone at 2: Bar(3) passes the milestone at the
    /// second task, while Bar(1) finishes before reaching it.
    /// </summary>
    private static MissionProgressController Bar(int total)
    {
        MissionProgressController bar = Make<MissionProgressController>();
        bar._progress = Make<Image>("Progress", bar);
        bar._totalMissionCount = total;
        bar._arrayMilestone = new[] { 2 };
        bar._missionDoneParticle = bar.gameObject.AddComponent<ParticleSystem>();
        return bar;
    }

    /// <summary>
    /// Sets the references that SceneHomeManager and HomeCanvasController need. The shop button is
    /// both the only bottom button and the only UI button, which the first test checks through
    /// _arrayUIBtn[0].
    /// </summary>
    private static SceneHomeManager BuildHome()
    {
        SceneHomeManager home = Make<SceneHomeManager>();
        home._blockView = new GameObject("Block");
        HomeCanvasController canvas = home._canvasController = Make<HomeCanvasController>("HomeCanvas");
        canvas.gameObject.AddComponent<Canvas>();
        canvas._role = Make<SkeletonGraphic>("Role", canvas);
        canvas._title = Rect("Title", canvas);
        canvas._btnPlay = Rect("BtnPlay", canvas);
        canvas._particleBtnPlay = Make<Particle2DUGUI>("Particle", canvas);
        home._btnShop = Rect("BtnShop", canvas);
        home._btnMoreGame = Rect("BtnMoreGame", canvas);
        home._bottomBtns = new[] { home._btnShop };
        canvas._arrayUIBtn = new[] { home._btnShop.gameObject };
        home._lockItemHandler = Make<LockItemHandler>("LockItemHandler");
        return home;
    }

    /// <summary>
    /// The clip lengths drive the comic test: the 1 s cheer sets when Skip shows, and the 20 s vo3
    /// outlasts the 15 s wait on panel 3.
    /// </summary>
    private static void BuildStory()
    {
        SceneOpeningStoryManager manager = Make<SceneOpeningStoryManager>();
        OpeningStoryStoryController story = manager._storyController = Make<OpeningStoryStoryController>("Story");
        story.gameObject.AddComponent<Canvas>();
        story._comicView = Rect("ComicView", story);
        story._effectCheer = Clip(1f, "cheer");
        story._effectApplause = Clip(1f, "applause");
        story._vo1 = Clip(3f, "vo1");
        story._vo2 = Clip(3f, "vo2");
        story._vo3 = Clip(20f, "vo3");
        story._talk1 = Rect("Talk1", story);
        story._talk2 = Rect("Talk2", story);
        story._talk3 = Rect("Talk3", story);
        story._btnSkip = Rect("BtnSkip", story);
        // Skip starts hidden so the test can see it being enabled after the cheer.
        story._btnSkip.gameObject.AddComponent<Image>().enabled = false;
        story._particleBtnSkip = Make<Particle2DUGUI>("Particle", story);
        story.OnComicDone.AddListener(manager.OnComicDone);
        manager._lockItemHandler = Make<LockItemHandler>("LockItemHandler");
    }

    /// <summary>
    /// Builds level 8 with a single level lock and a story whose parts sit under its start, next
    /// and black views.
    /// </summary>
    private static void BuildLevel8()
    {
        SceneLevel8Manager level = Make<SceneLevel8Manager>();
        level._canvasController = Make<Level8CanvasController>("Canvas");
        level._canvasController.gameObject.AddComponent<Canvas>();
        level._lockItemHandler = Make<LockItemHandler>("LockItemHandler");
        level._lockItemHandler._arrayLockItem = new[] { Rect("LevelLock").gameObject };
        level._btnShop = Rect("BtnShop");
        level._btnMoreGame = Rect("BtnMoreGame");
        Level8StoryController s = level._storyController = Make<Level8StoryController>("Story", level._canvasController);
        s._bgChange = Make<Image>("BgChange", s);
        s._viewStart = Rect("ViewStart", s);
        s._modelStart = Make<SkeletonGraphic>("Model", s._viewStart);
        s._talk = Rect("Talk", s._viewStart);
        Make<Text>("Text", s._talk);
        s._pic = Make<Image>("Pic", s._viewStart).rectTransform;
        s._newsPaper = Make<Image>("NewsPaper", s._viewStart);
        s._startDarkBg = Make<Image>("DarkBg", s._viewStart);
        s._viewNext = Rect("ViewNext", s);
        s._nextText = Make<Image>("NextText", s._viewNext);
        s._viewBlack = Rect("ViewBlack", s);
        s._text = Make<Text>("Text", s._viewBlack);
        // The story's end calls the level's OnAllMissionDone, the same handler the mission bar
        // calls in the level 7 test; this is how the end of the story writes progress.
        s.OnStoryDone.AddListener(level.OnAllMissionDone);
    }
}
