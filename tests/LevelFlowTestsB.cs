// Level flows 5-7: from the scene manager's start through the level gate to the level's result.
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives level scenes 5 to 7 from scene start through the lock gate to the pass record and the
/// reward, using the same stepped clock and GameTest helpers as the first flow tests. Builders
/// assemble each manager with its canvas, story, view, makeup, mission or piano objects and wire
/// the events between them. Level 5 moves between benches on mission milestones 5 and 6 out of a
/// total of 8. Level 6 has no missions, so its story's OnStoryDone ends it. Level 7 ends on the
/// piano's OnMusicDone, and another test checks that its gate opens only after a purchase or a
/// watched rewarded video.
/// </summary>
public class LevelFlowTestsB : GameTest
{
    [Fact] // L5-1, L5-2, L5-9: calendar, intro, clean bench, makeup bench (milestone 5), dress-up bench (6), phone ending, reward.
    public void Level5RunsFromGateToReward()
    {
        // CALENDAR runs the whole level: calendar, intro, then the three benches.
        SceneLevel5Manager m = Level5(SceneLevel5Manager.START_STEP.CALENDAR);
        Level5StoryController s = m._storyController;
        Level5CanvasController c = m._canvasController;
        Step();
        BuyLevels();
        // The calendar's skip button is still disabled at 3.8 s and enabled by 4.1 s.
        Run(3.8f);
        Assert.False(s._btnSkipCalendar.enabled);
        Run(0.3f);
        Assert.True(s._btnSkipCalendar.enabled);
        // Skipping leads into the intro, and within 3 s the clean tool is shown on a bench whose
        // background is 770 high.
        s.SkipCalendar();
        Run(3f);
        Assert.True(c._cleanTool.activeSelf);
        Assert.Equal(770f, c._bench.Find("Background").GetComponent<RectTransform>().sizeDelta.y);
        // Tasks 0 to 4 reach milestone 5, which within 0.4 s shows the makeup bench and moves the
        // canvas bench to x -300.
        Missions(m._missionController, 0, 5);
        Run(0.4f);
        Assert.True(m._makeupController._bench.gameObject.activeSelf);
        Assert.Equal(-300f, c._bench.anchoredPosition.x);
        // Task 5 reaches milestone 6, which hides the makeup bench, swaps the clean tool for
        // dress-up, and scales the model to 0.39.
        Missions(m._missionController, 5, 6);
        Run(2.5f);
        Assert.False(m._makeupController._bench.gameObject.activeSelf);
        Assert.True(c._dressupTool.activeSelf);
        Assert.False(c._cleanTool.activeSelf);
        Assert.Equal(0.39f, m._viewController._model.localScale.x, 3);
        // Tasks 6 and 7 make 8, the total, which records level 5 as passed within 2 s.
        Missions(m._missionController, 6, 8);
        Run(2f);
        Assert.Equal(5, GameManager.Instance.PassLevelIndex);
        Assert.Equal(6, GameManager.Instance.CurrentLevelIndex);
        Run(2.5f);
        // Within 2.5 s the phone becomes tappable and its vibrate clip is playing.
        Assert.True(s._phone.GetComponent<Image>().raycastTarget);
        Assert.True(Playing(s._phoneVibrate));
        // The tap disables the phone's raycast and stops the vibration at once, and no reward has
        // appeared yet.
        s.OnClickPhone();
        Assert.False(s._phone.GetComponent<Image>().raycastTarget);
        Assert.False(Playing(s._phoneVibrate));
        Assert.Null(GameObject.Find("Reward(Clone)"));
        Run(1f);
        Assert.Equal(610f, s._phone.anchoredPosition.x);   // the tapped phone stops shaking and leaves
        // The reward appears within the next 3 s.
        Run(3f);
        Assert.NotNull(GameObject.Find("Reward(Clone)"));
        NoErrors();
    }

    [Theory] // L5-1 start steps: MAKEUP presets 5 and shows the makeup bench; DRESSUP presets 6 and goes straight to dress-up.
    [InlineData(SceneLevel5Manager.START_STEP.MAKEUP)]
    [InlineData(SceneLevel5Manager.START_STEP.DRESSUP)]
    public void Level5StartStepsSkipAhead(SceneLevel5Manager.START_STEP step)
    {
        SceneLevel5Manager m = Level5(step);
        Step();
        BuyLevels();
        Run(1f);
        Assert.False(m._storyController.gameObject.activeSelf);
        // Only the makeup start shows the makeup bench; neither start step shows the clean tool.
        bool makeup = step == SceneLevel5Manager.START_STEP.MAKEUP;
        Assert.Equal(makeup, m._makeupController._bench.gameObject.activeSelf);
        Assert.False(m._canvasController._cleanTool.activeSelf);
        // A makeup start still needs task 5 to reach milestone 6, while a dress-up start is
        // already past it.
        if (makeup)
            Missions(m._missionController, 5, 6);
        Run(2.5f);
        Assert.True(m._canvasController._dressupTool.activeSelf);
        Assert.False(m._makeupController._bench.gameObject.activeSelf);
        // Tasks 6 and 7 complete the total of 8 in both cases.
        Missions(m._missionController, 6, 8);
        Run(2f);
        Assert.Equal(5, GameManager.Instance.PassLevelIndex);
        NoErrors();
    }

    [Fact] // L6-1, L6-2, L6-3: comic and skip, road/subway/mall lines with tap-to-continue, flower panel, reward.
    public void Level6RunsFromGateToReward()
    {
        SceneLevel6Manager m = Level6();
        Level6StoryController s = m._storyController;
        Step();
        BuyLevels();
        // By 2.2 s the skip button is shown and the second comic page's voice is playing.
        Run(2.2f);
        Assert.True(s._btnSkip.gameObject.activeSelf);
        Assert.True(Playing(s._voComic2));
        // The voice stops on the skip itself, and the comic view is destroyed within 1.7 s.
        s.SkipComic();
        Assert.False(Playing(s._voComic2));
        Run(1.7f);
        Assert.True(s._viewComic == null);
        // Three road lines, each waited on, checked and tapped through in order.
        Line(s, s._talkRight, "Hey, need a ride?");
        Line(s, s._talkLeft, "Sure! I will need to get to the school hall as soon as possible!");
        Line(s, s._talkRight, "You are welcome! And don’t be nervous. I know you are the best!");
        // The flower panel is instantiated from its prefab within 2 s of the third line, with the
        // mall background enabled.
        Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<Level6FlowerController>() != null, 2f));
        Assert.True(s._bgMall.enabled);
        // Closing the panel starts the mall effect, after which the last line plays.
        Object.FindObjectOfType<Level6FlowerController>().Close();
        Assert.True(Playing(s._effectMall));
        Line(s, s._talkLeft, "Oh, thank you. It’s beautiful!");
        // Half a second after the last tap the mall effect has stopped, level 6 is passed and the
        // reward is shown.
        Run(0.5f);
        Assert.False(Playing(s._effectMall));
        Assert.Equal(6, GameManager.Instance.PassLevelIndex);
        Assert.Equal(7, GameManager.Instance.CurrentLevelIndex);
        Assert.NotNull(GameObject.Find("Reward(Clone)"));
        NoErrors();
    }

    [Fact] // L7-1: the piano piece from the note chart; the level ends only once the last tile has passed.
    public void Level7EndsWhenThePieceIsOver()
    {
        // Level 7 has no story; after the gate its piano starts the chart.
        SceneLevel7Manager m = Level7();
        Step();
        BuyLevels();
        Run(1f);
        DropHandler tile = m._musicPlayer._tileContainer.GetComponentsInChildren<DropHandler>().First();
        tile.OnPointerDown(Touch(0, 0));
        Assert.True(tile.HasPlayed());
        // Level 7 is still not passed at 11.5 s, and it is passed by 13.5 s, once no tiles remain.
        Run(10.5f);
        Assert.Equal(0, GameManager.Instance.PassLevelIndex);
        Run(2f);
        Assert.Equal(7, GameManager.Instance.PassLevelIndex);
        Assert.Equal(8, GameManager.Instance.CurrentLevelIndex);
        Assert.Equal(0, m._musicPlayer._tileContainer.childCount);
        Assert.NotNull(GameObject.Find("Reward(Clone)"));
        NoErrors();
    }

    [Fact] // L7-1 gate: an unpaid purchase leaves the level locked and the piano still; a watched video opens it.
    public void Level7GateHoldsUntilPaidOrWatched()
    {
        SceneLevel7Manager m = Level7();
        // Reads the manager's lock handler for the level lock object.
        GameObject levelLock = Get<LockItemHandler>(m, "_lockItemHandler")._arrayLockItem[0];
        Step();
        // A buy click without BuyLevels leaves the purchase unpaid.
        Object.FindObjectOfType<ShopController>().OnClickBuyLevels();
        Run(1f);
        Assert.True(levelLock.activeSelf);
        Assert.Equal(0, m._musicPlayer._tileContainer.childCount);
        // Arms the ads plugin so that the next rewarded video counts as watched.
        PluginManager.Instance.adsPlugin.WatchNextRewardedVideo();
        Object.FindObjectOfType<ShopController>().OnClickWatchVideo();
        Run(1f);
        Assert.False(levelLock.activeSelf);
        Assert.True(m._musicPlayer._tileContainer.childCount > 0);
        NoErrors();
    }

    // Finishes tasks from..to-1 as the tools would, each after the last fill.
    private static void Missions(MissionProgressController mc, int from, int to)
    {
        // Each task gets a fresh object, so no two completions share an argument.
        for (int i = from; i < to; i++)
        {
            mc.MissionDone(Rect("Task" + i).gameObject);
            Run(0.6f);
        }
    }

    // Waits for the line's pause, checks its bubble and taps to go on.
    private static void Line(Level6StoryController s, RectTransform talk, string text)
    {
        SkeletonGraphicEventHandler h = s._modelRoad.GetComponent<SkeletonGraphicEventHandler>();
        // Waits up to 10 s for the road model's handler to pause on a line.
        Assert.True(EngineLoop.RunUntil(() => h.IsAnimPaused, 10f));
        // The bubble must show the line's full text, and its tap hint must be enabled.
        Assert.Equal(text, talk.Find("Text").GetComponent<Text>().text);
        Assert.True(talk.Find("Tap").GetComponent<Image>().enabled);
        s.NextStep();
    }

    /// <summary>
    /// True when any AudioSource under the AudioManager is playing this clip.
    /// </summary>
    private static bool Playing(AudioClip clip) =>
        AudioManager.Instance.GetComponentsInChildren<AudioSource>().Any(a => a.clip == clip && a.isPlaying);

    private static SceneLevel5Manager Level5(SceneLevel5Manager.START_STEP step)
    {
        SceneLevel5Manager m = Make<SceneLevel5Manager>();
        LevelParts(m);
        // The start step decides whether the story runs or the makeup or dress-up part comes
        // first.
        m._startStep = step;
        Level5CanvasController c = m._canvasController = Make<Level5CanvasController>("Canvas", m);
        c.gameObject.AddComponent<Canvas>();
        c._bench = Rect("Bench", c);
        Rect("Background", c._bench);
        c._cleanTool = Rect("CleanTool", c._bench).gameObject;
        c._dressupTool = Rect("DressupTool", c._bench).gameObject;
        c._arrayCleanTool = new[] { Rect("Comb", c._cleanTool.transform) };
        c._arrayDressupTool = new[] { Rect("Cloth", c._dressupTool.transform) };
        Level5MakeupController mk = m._makeupController = Make<Level5MakeupController>("Makeup", m);
        mk._canvasController = c;
        mk._bench = Rect("MakeupBench", mk);
        // Starts hidden; milestone 5 or a makeup start is what shows it.
        mk._bench.gameObject.SetActive(false);
        Level5ViewController v = m._viewController = Make<Level5ViewController>("View", m);
        v._model = Rect("Model", v);
        v._halfCloth = Make<SpriteRenderer>("HalfCloth", v._model);

        Level5StoryController s = m._storyController = Make<Level5StoryController>("Story", m);
        s._block = Make<Image>("Block", s);
        s._viewCalendar = Rect("Calendar", s);
        s._calendarAnim = Make<SkeletonGraphic>("CalendarAnim", s._viewCalendar);
        s._calendarAnim.skeletonDataAsset = new SkeletonDataAsset();
        // A 5 s calendar animation with no events.
        s._calendarAnim.skeletonDataAsset.AddAnimation("lv5_rili", 5f);
        s._bgCalendar = Make<Image>("BgCalendar", s._viewCalendar);
        s._btnSkipCalendar = Make<Image>("Skip", s._viewCalendar);
        // Disabled at first; the flow test waits for the calendar to enable it.
        s._btnSkipCalendar.enabled = false;
        s._viewIntro = Rect("Intro", s);
        s._introTalk = Rect("Talk", s._viewIntro);
        s._introModel = Make<SkeletonGraphic>("IntroModel", s._viewIntro);
        s._viewEnding = Rect("Ending", s);
        s._endingTalk = Rect("Talk", s._viewEnding);
        s._phone = Rect("Phone", s._viewEnding);
        // The phone cannot be tapped until the ending turns its raycast on.
        s._phone.gameObject.AddComponent<Image>().raycastTarget = false;
        s._phoneVibrate = Clip(1f);
        s._endingModel = Make<SkeletonGraphic>("EndingModel", s._viewEnding);
        s._phoneTip = Make<Image>("PhoneTip", s._viewEnding);

        MissionProgressController mc = m._missionController = Make<MissionProgressController>("Mission", m);
        mc._progress = Make<Image>("Progress", mc);
        mc._missionDoneParticle = Make<ParticleSystem>("Particle", mc);
        // A total of 8, with milestones at 5 and 6, reported to both the manager and the makeup
        // controller.
        mc._totalMissionCount = 8;
        mc._arrayMilestone = new[] { 5, 6 };
        mc.OnMilestone.AddListener(m.OnMissionMilestone);
        mc.OnMilestone.AddListener(mk.OnMissionMilestone);
        mc.OnAllDone.AddListener(m.OnAllMissionDone);
        return m;
    }

    private static SceneLevel6Manager Level6()
    {
        SceneLevel6Manager m = Make<SceneLevel6Manager>();
        LevelParts(m);
        m._startStep = SceneLevel6Manager.START_STEP.COMIC;
        m._canvasController = Make<Level6CanvasController>("Canvas", m);
        m._canvasController.gameObject.AddComponent<Canvas>();
        // Registers the flower panel prefab; each instance gets five item images.
        Prefab<Level6FlowerController>("Level6/DesignRose/Level6FlowerDesignCanvas",
            f => f._arrayItem = Enumerable.Range(0, 5).Select(i => Make<Image>("Item" + i, f)).ToArray());

        Level6StoryController s = m._storyController = Make<Level6StoryController>("Story", m);
        s._block = Make<Image>("Block", s);
        s._viewComic = Rect("ComicView", s);
        s._comic1 = Rect("Comic1", s._viewComic);
        s._comic2 = Rect("Comic2", s._viewComic);
        s._comic2Talk = Rect("Talk", s._viewComic);
        s._btnSkip = Rect("Skip", s._viewComic);
        s._btnSkip.gameObject.SetActive(false);
        // A 3 s voice, long enough to still be playing at the skip.
        s._voComic2 = Clip(3f);
        s._particleBtnSkip = Make<Particle2DUGUI>("SkipParticle", s);
        s._viewRoad = Rect("RoadView", s);
        s._bgRunning = Make<Image>("BgRunning", s._viewRoad);
        s._bgSubway = Make<Image>("BgSubway", s._viewRoad);
        s._bgMall = Make<Image>("BgMall", Rect("Mall", s._viewRoad));
        s._bgChange = Make<Image>("BgChange", s._viewRoad);
        s._effectMall = Clip(2f);
        s._talkLeft = Talk("TalkLeft", s._viewRoad);
        s._talkRight = Talk("TalkRight", s._viewRoad);
        // Level 6 has no mission controller, so the story's end finishes the level.
        s.OnStoryDone.AddListener(m.OnAllMissionDone);

        s._modelRoad = Make<SkeletonGraphic>("Model", s._viewRoad);
        SkeletonDataAsset data = s._modelRoad.skeletonDataAsset = new SkeletonDataAsset();
        // Three road animations of 3 s, with events at 0.5 s and 1 s in the first and at 0.5 s in
        // the others.
        data.AddAnimation("lv6_2", 3f, ("hei need a ride", 0.5f), ("sure", 1f));
        data.AddAnimation("lv6_3", 3f, ("you are welcome", 0.5f));
        data.AddAnimation("lv6_3song_hua_time", 3f, ("oh thank you", 0.5f));
        SkeletonGraphicEventHandler h = s._modelRoad.gameObject.AddComponent<SkeletonGraphicEventHandler>();
        h._arrayEventName = new[] { "hei need a ride", "sure", "you are welcome", "oh thank you" };
        // A 0.5 s voice line for each event.
        h._arrayVO = h._arrayEventName.Select(e => Clip(0.5f)).ToArray();
        // Wired straight to the story's methods here, without the call by name used for the levels
        // 2 to 4 talking models.
        h.OnEventCallback.AddListener(s.OnShowDialogue);
        h.OnTriggerPauseCallback.AddListener(s.OnTriggerPause);
        h.OnEventVOFinishCallback.AddListener(s.OnHideDialogue);
        return m;
    }

    private static SceneLevel7Manager Level7()
    {
        SceneLevel7Manager m = Make<SceneLevel7Manager>();
        LevelParts(m);
        m._canvasController = Make<Level7CanvasController>("Canvas", m);
        m._canvasController.gameObject.AddComponent<Canvas>();
        m._musicPlayer = Piano(m);
        m._musicPlayer.OnMusicDone.AddListener(m.OnAllMissionDone);
        return m;
    }
}
