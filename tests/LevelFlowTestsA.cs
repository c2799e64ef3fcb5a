// Level flows 1-4 and the piano parts (J21, J22): from the scene manager's start to the level's result.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the first four level scenes and the piano parts on a stepped clock, from the scene
/// manager's start to the pass record and the reward. Private builders assemble each level's
/// manager with its canvas, view, story, mission or piano objects and wire their events as the
/// scene would. Each test then advances time with Run, Step or RunUntil, fires taps, skips, answers
/// and finished missions, and checks positions, scales, active states, playing clips and the
/// GameManager level indices. Level 1 starts straight from the comic, while levels 2 to 4 first
/// need Step and BuyLevels to get past the lock gate. Every test ends by calling NoErrors.
/// </summary>
public class LevelFlowTestsA : GameTest
{
    [Fact] // L1-1, L1-2, L1-4, L1-8: comic, skip, walk-in and cloth bench, half-body zoom, missions, walk-out ending, reward.
    public void Level1RunsFromComicToReward()
    {
        // Level 1 is never stepped through a gate or bought, so the comic starts as soon as the
        // clock runs.
        SceneLevel1Manager m = Level1();
        Level1StoryController s = m._storyController;
        Transform model = m._viewController._model;
        // Eight seconds into the comic, the skip button is expected to have appeared.
        Run(8f);
        Assert.True(s._btnSkip.gameObject.activeSelf);
        s.SkipComic();
        // After 3.2 s the comic object is gone, the story is inactive and the model has walked
        // from its built x of -5 to 0.
        Run(3.2f);
        Assert.True(s._comic == null);
        Assert.False(s.gameObject.activeSelf);
        Assert.Equal(0f, model.localPosition.x);
        Assert.True(m._canvasController._clothTool.activeSelf);

        // The half-body switch is expected to finish within 1.1 s, leaving a 1.05 scale, the half
        // cloth on and the whole work cloth destroyed.
        m._viewController.ChangeModelHalf(true);
        Run(1.1f);
        Assert.Equal(new Vector3(1.05f, 1.05f, 1f), model.localScale);
        Assert.True(m._viewController._halfCloth.enabled);
        Assert.True(m._viewController._wholeWorkCloth == null);
        // The zoom into the half body settles within 0.4 s at (-0.4, -2.47).
        m._viewController.ChangeHalfModelBig(true);
        Run(0.4f);
        Assert.Equal(new Vector3(-0.4f, -2.47f, 0f), model.localPosition);

        // The mission controller is built with a total of 2, so these two completions finish the
        // level and reach OnAllMissionDone.
        m._missionController.MissionDone(m._canvasController._clothTool);
        m._missionController.MissionDone(m._canvasController._makeupTool);
        // 2.7 s later the pass index is 1 and the current index has moved to 2, before the
        // walk-out ending has played.
        Run(2.7f);
        Assert.Equal(1, GameManager.Instance.PassLevelIndex);
        Assert.Equal(2, GameManager.Instance.CurrentLevelIndex);
        Assert.False(m._canvasController._arrayUIBtn[0].activeSelf);
        // The ending model has walked out to x 300 after 5 s, but the reward appears only in the
        // next 1.5 s.
        Run(5f);
        Assert.Equal(300f, s._model.transform.localPosition.x);
        Assert.Null(GameObject.Find("Reward(Clone)"));
        Run(1.5f);
        Assert.NotNull(GameObject.Find("Reward(Clone)"));
        NoErrors();
    }

    [Fact] // L1-2: the comic never ends by itself; the level waits on the skip button, which stops the voice.
    public void Level1ComicWaitsForSkip()
    {
        SceneLevel1Manager m = Level1();
        Level1StoryController s = m._storyController;
        // A 20 s third line means the voice is still playing when the skip comes at 30 s.
        s._talk3 = Clip(20f);
        // Thirty seconds without a skip leave the comic in place, the model at its built x of -5
        // and the cloth bench hidden.
        Run(30f);
        Assert.True(s._comic != null);
        Assert.Equal(-5f, m._viewController._model.localPosition.x);
        Assert.False(m._canvasController._clothTool.activeSelf);
        s.SkipComic();   // skipped during the third line, whose voice stops too
        // Checks every AudioSource under the AudioManager, so the third line's voice must have
        // stopped on the skip itself, with no frame stepped.
        Assert.DoesNotContain(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), a => a.clip == s._talk3 && a.isPlaying);
        NoErrors();
    }

    [Fact] // L2-1, L2-2, L2-3: gate, street, in-house talk by taps, tool bench, area zoom, missions, ending talk, reward.
    public void Level2RunsFromGateToReward()
    {
        SceneLevel2Manager m = Level2();
        Level2StoryController s = m._storyController;
        // One step lets the scene start and show the level lock before anything is bought.
        Step();
        Assert.True(m._lockItemHandler._arrayLockItem[0].activeSelf);
        BuyLevels();
        // The street part takes no more than 9.5 s, after which the OnStreet view has been
        // destroyed.
        Run(9.5f);
        Assert.True(s.transform.Find("OnStreet") == null);
        // The in-house talk advances only by taps; tapping every frame finishes it once the duster
        // tool is shown, by which point the lock is also hidden.
        Assert.True(Tapping(s.NextStep, () => m._canvasController._arrayTool[0].gameObject.activeSelf));
        Assert.False(m._lockItemHandler._arrayLockItem[0].activeSelf);
        Assert.False(s.gameObject.activeSelf);

        m._viewController.ChangeToDuster();
        Run(0.8f);
        // The area view takes the DusterSize transform's position (3, 4) and scale 2 from the
        // builder, within 0.8 s.
        Assert.Equal(new Vector3(3f, 4f, 0f), m._viewController._view.localPosition);
        Assert.Equal(new Vector3(2f, 2f, 1f), m._viewController._view.localScale);

        // The level 2 mission total is 1, so this single completion ends the missions.
        m._canvasController._missionController.MissionDone(m._canvasController._arrayTool[0].gameObject);
        Run(2.6f);
        Assert.Equal(2, GameManager.Instance.PassLevelIndex);
        Assert.Equal(3, GameManager.Instance.CurrentLevelIndex);
        // The ending talk is also tapped through until the reward appears, and the in-house view
        // is destroyed by then.
        Assert.True(Tapping(s.NextStep, () => GameObject.Find("Reward(Clone)") != null));
        Assert.True(s._viewInHouse == null);
        NoErrors();
    }

    [Theory] // L3-1, L3-2: gate, the café talk by taps with every question answered the same way, each answer's branch, reward.
    [InlineData(1, "lv3_5", "lv3_8", "lv3_19")]
    [InlineData(2, "lv3_6", "lv3_9", "lv3_20")]
    public void Level3TalkFollowsTheAnswers(int answer, string a1, string a2, string a3)
    {
        SceneLevel3Manager m = Level3();
        Level3StoryController s = m._storyController;
        List<string> lines = new List<string>();
        // Records every Spine event name the model fires, so the branch taken can be checked as a
        // sequence.
        s._modelAnim.GetComponent<SkeletonGraphicEventHandler>().OnEventCallback.AddListener(lines.Add);
        Step();
        BuyLevels();
        Run(1f);
        // Three questions: each is tapped up to until the question scales to one, answered, and
        // then shrinks back to zero within 1 s.
        for (int q = 0; q < 3; q++)
        {
            Assert.True(Tapping(s.NextStep, () => s._question.localScale == Vector3.one));
            if (answer == 1) s.OnClickAnswer1(); else s.OnClickAnswer2();
            Run(1f);
            Assert.Equal(Vector3.zero, s._question.localScale);
        }
        Assert.True(Tapping(s.NextStep, () => GameObject.Find("Reward(Clone)") != null));
        // With answer 1 the branch events are lv3_5, lv3_8 and lv3_19, and with answer 2 lv3_6,
        // lv3_9 and lv3_20; the shared lines between them stay the same.
        Assert.Equal(new[] { "lv3_1", "lv3_4.3", a1, "lv3_7", a2, "lv3_10", "lv3_11", "lv3_12", "lv3_18", a3, "lv3_22", "lv3_27" }, lines);
        Assert.Equal(3, GameManager.Instance.PassLevelIndex);
        Assert.Equal(4, GameManager.Instance.CurrentLevelIndex);
        NoErrors();
    }

    [Fact] // L4-1, L4-2, L4-3: gate, letter intro by taps, the piano plays the chart as tiles, a tile plays its note, reward at the end.
    public void Level4RunsFromLetterThroughPianoToReward()
    {
        // The clip is registered under the path that the chart's C4 note loads, so the piano can
        // play it without a real asset.
        AudioClip c4 = AudioClip.Create("C4", 1000, 1, 1000, false);
        Resources.Register("Sound/Piano/C4", c4);
        SceneLevel4Manager m = Level4();
        Level4StoryController s = m._storyController;
        RectTransform tiles = m._musicPlayer._tileContainer;
        Step();
        BuyLevels();
        // The letter intro is tapped through until the first tile exists, at which point the story
        // is hidden and the UI buttons are shown.
        Assert.True(Tapping(s.NextStep, () => tiles.childCount > 0));
        Assert.False(s.gameObject.activeSelf);
        Assert.True(m._canvasController._arrayUIBtn[0].activeSelf);
        // Pressing the first tile must start the registered C4 clip, so the chart's first note is
        // C4.
        DropHandler first = tiles.GetChild(0).GetComponent<DropHandler>();
        first.OnPointerDown(Touch(0, 0));
        Assert.Contains(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), a => a.clip == c4 && a.isPlaying);

        // Tiles are removed as they pass, so each frame's children are gathered into a set to
        // count every tile the piece produced.
        HashSet<DropHandler> seen = new HashSet<DropHandler>();
        // Runs until level 4 is recorded as passed, for at most 20 s.
        EngineLoop.RunUntil(() =>
        {
            foreach (Transform t in tiles) seen.Add(t.GetComponent<DropHandler>());
            return GameManager.Instance.PassLevelIndex == 4;
        }, 20f);
        // The chart yields 14 distinct tiles, exactly one of them LONG, and none are left once the
        // piece is done.
        Assert.Equal(14, seen.Count);
        Assert.Equal(1, seen.Count(t => t._dropType == DropHandler.DropType.LONG));
        Assert.Equal(0, tiles.childCount);
        Assert.Equal(5, GameManager.Instance.CurrentLevelIndex);
        Assert.NotNull(GameObject.Find("Reward(Clone)"));
        NoErrors();
    }

    [Fact] // J21: the repo's chart parses into music → chapter → section → note; a missing file is logged, nothing is called back.
    public void NoteChartParsesAndMissingFileCallsNothing()
    {
        bool parsed = false;
        // One step inside Parser is enough for the load to finish, since the callback is checked
        // right after.
        MusicJsonParser p = Parser("Music/MusicNotes.json", () => parsed = true);
        Assert.True(parsed);
        Assert.True(p.HasMusicData(0));
        // The chart holds only one music, and its first chapter has no section 2.
        Assert.False(p.HasMusicData(1));
        Assert.False(p.HasSectionData(0, 0, 2));
        // Indices are music, chapter, section, note; section 1 holds 7 notes and its last note
        // (index 6) is the chord C4 and E4.
        Assert.Equal(7, p.GetListNoteCount(0, 0, 1));
        Assert.Equal(new[] { "C4" }, p.GetListNoteString(0, 0, 0, 0));
        Assert.Equal(0.4f, p.GetNoteRhythm(0, 0, 0, 0));
        Assert.Equal(new[] { "C4", "E4" }, p.GetListNoteString(0, 0, 1, 6));
        Assert.Equal(0.35f, p.GetNoteRhythm(0, 0, 1, 6));

        bool called = false;
        // A missing file leaves the callback uncalled and no music data, and the file name is
        // written to the debug log.
        MusicJsonParser missing = Parser("Music/None.json", () => called = true);
        Assert.False(called);
        Assert.False(missing.HasMusicData(0));
        Assert.Contains(Debug.Entries, e => e.Contains("None.json"));
        NoErrors();
    }

    [Fact] // J21: rhythm letters L 0.3, M and others 0; a note without brackets is a rest; a trailing ';' adds an empty section.
    public void NoteRhythmsAndRests()
    {
        // A temporary chart written per run, read through a path relative to
        // Application.streamingAssetsPath.
        string file = Path.Combine(Path.GetTempPath(), "levelsA_chart.json");
        // One music with one score: four comma-separated notes, and a trailing ';' that ends the
        // section.
        File.WriteAllText(file, "{\"baseBpm\":\"1\",\"musics\":[{\"id\":1,\"scores\":[\"D4[L],E4[M],F4[X],R;\"]}]}");
        MusicJsonParser p = Parser(Path.GetRelativePath(Application.streamingAssetsPath, file), null);
        // L gives 0.3, while M, the unknown letter X and the rest R all give 0.
        Assert.Equal(new[] { 0.3f, 0f, 0f, 0f }, Enumerable.Range(0, 4).Select(i => p.GetNoteRhythm(0, 0, 0, i)));
        Assert.Equal(new[] { "F4" }, p.GetListNoteString(0, 0, 0, 2));
        // R has no brackets, so it parses as a note with no pitches.
        Assert.Empty(p.GetListNoteString(0, 0, 0, 3));
        // Text after the final ';' is empty, yet it still forms section 1 with one empty note.
        Assert.Equal(1, p.GetListNoteCount(0, 0, 1));
        Assert.Empty(p.GetListNoteString(0, 0, 1, 0));
        NoErrors();
    }

    [Fact] // J22: a press takes the tile's look by type, plays its notes once and reports once; release passes it; reset restores it.
    public void NoteTilePressPlaysOnceUntilReset()
    {
        AudioClip c4 = AudioClip.Create("C4", 1000, 1, 1000, false);
        Resources.Register("Sound/Piano/C4", c4);
        // A bare Image tile with alpha 0.5, so the look set on press and the one restored on reset
        // can be told apart.
        Image img = Make<Image>("Tile");
        img.color = new Color(1f, 1f, 1f, 0.5f);
        DropHandler tile = img.gameObject.AddComponent<DropHandler>();
        tile.AddAudioClipPath("Sound/Piano/C4");
        int reports = 0;
        tile.SetPointerDownCallback(() => reports++);
        // MarkDropInfo is called with alpha still 0.5, which is the look ResetDropInfo later
        // brings back.
        tile.MarkDropInfo();
        tile.OnPointerDown(Touch(0, 0));
        // The second press on an already played tile neither reports nor starts a second C4
        // source.
        tile.OnPointerDown(Touch(0, 0));
        Assert.Equal(1, reports);
        Assert.Equal(1, AudioManager.Instance.GetComponentsInChildren<AudioSource>().Count(a => a.clip == c4 && a.isPlaying));
        // The default type's press look is alpha 207/255, compared to 4 decimal places.
        Assert.Equal(207f / 255f, img.color.a, 4);
        tile.OnPointerUp(Touch(0, 0));
        // Releasing after a press marks the tile passed.
        Assert.True(tile.IsPassed);
        // Reset clears both the passed and played flags, so the next press reports again.
        tile.ResetDropInfo();
        Assert.Equal(0.5f, img.color.a);
        Assert.False(tile.IsPassed || tile.HasPlayed());
        tile.OnPointerDown(Touch(0, 0));
        Assert.Equal(2, reports);

        // A MISS tile takes opaque white on press.
        tile._dropType = DropHandler.DropType.MISS;
        tile.ResetDropInfo();
        tile.OnPointerDown(Touch(0, 0));
        Assert.Equal(new Color(1f, 1f, 1f, 1f), img.color);
        // A LONG tile enables its touch image on press and keeps the marked 0.5 alpha instead of
        // taking a press look.
        tile._dropType = DropHandler.DropType.LONG;
        tile._touchImage = Make<Image>("Touch", img);
        tile._touchImage.enabled = false;
        tile.ResetDropInfo();
        tile.OnPointerDown(Touch(0, 0));
        Assert.True(tile._touchImage.enabled);
        Assert.Equal(0.5f, img.color.a);
        NoErrors();
    }

    // Steps the clock, tapping the story's tap area each frame (a tap counts only while a line is paused).
    private static bool Tapping(Action tap, Func<bool> done) => EngineLoop.RunUntil(() => { tap(); return done(); }, 60f);

    /// <summary>
    /// Builds a parser for a chart path and runs Init with the given callback (null is allowed),
    /// then steps once so the load has completed before the caller reads it.
    /// </summary>
    private static MusicJsonParser Parser(string path, CallbackType.CallbackV done)
    {
        MusicJsonParser p = Make<MusicJsonParser>();
        p._jsonPath = path;
        p.Init(done);
        Step();
        return p;
    }

    // A Spine model: each animation (1 s) fires its lines at 0.2 s, 0.5 s; its handler gives each a 0.1 s voice line and
    // reports to the story's OnShowDialogue/OnTriggerPause/OnHideDialogue, as wired in the Inspector.
    private static SkeletonGraphic Talker(Component parent, MonoBehaviour story, params (string anim, string lines)[] anims)
    {
        // Animation n's events fire at 0.2 + 0.3·n s, so a two-line animation fires at 0.2 s and
        // 0.5 s within its 1 s length.
        SkeletonGraphic model = Make<SkeletonGraphic>("Model", parent);
        model.skeletonDataAsset = new SkeletonDataAsset();
        foreach ((string anim, string lines) in anims)
            model.skeletonDataAsset.AddAnimation(anim, 1f, lines.Split(' ').Select((l, n) => (l, 0.2f + 0.3f * n)).ToArray());
        SkeletonGraphicEventHandler h = model.gameObject.AddComponent<SkeletonGraphicEventHandler>();
        // Event names are flattened across all animations in order, and each gets a 100-sample
        // voice clip at 1000 Hz, which lasts 0.1 s.
        h._arrayEventName = anims.SelectMany(a => a.lines.Split(' ')).ToArray();
        h._arrayVO = h._arrayEventName.Select(e => AudioClip.Create(e, 100, 1, 1000, false)).ToArray();
        // The story's handlers are invoked by name through Call, the same three for every level
        // that uses this builder.
        h.OnEventCallback.AddListener(e => Call(story, "OnShowDialogue", e));
        h.OnTriggerPauseCallback.AddListener(e => Call(story, "OnTriggerPause", e));
        h.OnEventVOFinishCallback.AddListener(e => Call(story, "OnHideDialogue", e));
        return model;
    }

    private static T Canvas<T>(GameSceneManager m) where T : BaseUICanvas
    {
        // Each level canvas gets a Unity Canvas and a single button group as _arrayUIBtn[0], which
        // the level 1 and level 4 tests check.
        T c = Make<T>("Canvas", m);
        c.gameObject.AddComponent<Canvas>();
        c._arrayUIBtn = new[] { Rect("Buttons", c).gameObject };
        return c;
    }

    private static MissionProgressController Mission(int total, Component parent)
    {
        // A mission controller whose progress image and particle are real children;
        // _totalMissionCount sets how many MissionDone calls finish it.
        MissionProgressController mc = Make<MissionProgressController>("Mission", parent);
        mc._progress = Make<Image>("Progress", mc);
        mc._missionDoneParticle = Make<ParticleSystem>("Particle", mc);
        mc._totalMissionCount = total;
        return mc;
    }

    private static SceneLevel1Manager Level1()
    {
        SceneLevel1Manager m = Make<SceneLevel1Manager>();
        LevelParts(m);
        // COMIC makes level 1 start from the comic rather than a later step.
        m._startStep = SceneLevel1Manager.START_STEP.COMIC;
        // The same controller is kept on the manager and on the canvas, and its OnAllDone ends the
        // level.
        MissionProgressController mc = m._missionController = Mission(2, m);
        mc.OnAllDone.AddListener(m.OnAllMissionDone);
        Level1CanvasController c = m._canvasController = Canvas<Level1CanvasController>(m);
        c._missionController = mc;
        c._clothTool = Rect("ClothTool", c).gameObject;
        c._makeupTool = Rect("MakeupTool", c).gameObject;
        c._bench = Rect("Bench", c);
        Rect("Background", c._bench);
        Level1ViewController v = m._viewController = Make<Level1ViewController>("View", m);
        v._model = Rect("Model", v);
        // Placed at x -5 so the walk-in to 0 after the skip can be seen.
        v._model.localPosition = new Vector3(-5f, 0f, 0f);
        v._halfCloth = Make<SpriteRenderer>("HalfCloth", v._model);
        v._wholeWorkCloth = Make<SpriteRenderer>("WorkCloth", v._model);
        Level1StoryController s = m._storyController = Make<Level1StoryController>("Story", m);
        s._comic = Rect("Comic", s);
        s._comic1 = Rect("1", s._comic);
        s._comic2 = Rect("2", s._comic);
        s._comic3 = Rect("3", s._comic);
        s._comic4 = Rect("4", s._comic);
        s._btnSkip = Rect("Skip", s._comic);
        // Starts hidden; the comic is expected to show it by itself.
        s._btnSkip.gameObject.SetActive(false);
        s._particleBtnSkip = Make<Particle2DUGUI>("SkipParticle", s._comic);
        s._talk = Rect("Talk", s._comic);
        // Three text lines under the comic's talk bubble.
        for (int i = 1; i <= 3; i++) Make<Text>("Text " + i, s._talk);
        s._block = Make<Image>("Block", s);
        s._ending = Rect("Ending", s);
        s._model = Make<SkeletonGraphic>("EndModel", s._ending);
        s._modelTalk = Rect("EndTalk", s._ending);
        return m;
    }

    private static SceneLevel2Manager Level2()
    {
        SceneLevel2Manager m = Make<SceneLevel2Manager>();
        LevelParts(m);
        Level2CanvasController c = m._canvasController = Canvas<Level2CanvasController>(m);
        // This level's mission controller sits under the canvas rather than the manager, with a
        // total of 1.
        c._missionController = Mission(1, c);
        c._missionController.OnAllDone.AddListener(m.OnAllMissionDone);
        c._arrayTool = new[] { Rect("Duster", c) };
        // Hidden until the in-house talk ends; the flow test waits on it becoming active.
        c._arrayTool[0].gameObject.SetActive(false);
        Level2ViewController v = m._viewController = Make<Level2ViewController>("View", m);
        v._view = Rect("Area", v);
        v._sizeDuster = Rect("DusterSize", v);
        // The duster zoom target; the view is expected to take exactly this position and scale.
        v._sizeDuster.localPosition = new Vector3(3f, 4f, 0f);
        v._sizeDuster.localScale = new Vector3(2f, 2f, 1f);
        Level2StoryController s = m._storyController = Make<Level2StoryController>("Story", m);
        s._block = Make<Image>("Block", s);
        s._viewOnStreet = Rect("OnStreet", s).gameObject;
        s._streetModel = Make<SkeletonGraphic>("StreetModel", s._viewOnStreet.transform);
        s._viewInHouse = Rect("InHouse", s).gameObject;
        s._inHouseTalkStart = Rect("TalkStart", s._viewInHouse.transform).gameObject;
        s._inHouseTalkEnd = Rect("TalkEnd", s._viewInHouse.transform).gameObject;
        s._inHouseStartTalk1 = Rect("Start1", s._inHouseTalkStart.transform);
        s._inHouseStartTalk2 = Rect("Start2", s._inHouseTalkStart.transform);
        s._endingTalk1 = Rect("End1", s._inHouseTalkEnd.transform);
        s._endingTalk2 = Rect("End2", s._inHouseTalkEnd.transform);
        // Two talking animations on the in-house model: the start talk with lv2_1 and lv2_2, and
        // the ending with lv2_9 and lv2_10.
        s._houseModel = Talker(s, s, ("level2_1~2", "lv2_1 lv2_2"), ("level2_9~10", "lv2_9 lv2_10"));
        return m;
    }

    private static SceneLevel3Manager Level3()
    {
        SceneLevel3Manager m = Make<SceneLevel3Manager>();
        LevelParts(m);
        m._canvasController = Canvas<Level3CanvasController>(m);
        Level3StoryController s = m._storyController = Make<Level3StoryController>("Story", m);
        s._tapArea = Make<Image>("Tap", s);
        s._view = Rect("View", s);
        s._model = Rect("Model", s._view);
        s._talkLeft = Talk("TalkLeft", s._model);
        s._talkRight = Talk("TalkRight", s._model);
        s._posDefault = Rect("PosDefault", s);
        s._posBrooklyn = Rect("PosBrooklyn", s);
        s._qa = Rect("QA", s);
        s._question = Talk("Question", s._qa);
        s._answer1 = Talk("Answer1", s._qa);
        s._answer2 = Talk("Answer2", s._qa);
        // A 0.5 s footstep clip.
        s._effectFootStep = AudioClip.Create("Steps", 500, 1, 1000, false);
        // Each answer branch has its own one-event animation, so the recorded event names show
        // which branch was played.
        s._modelAnim = Talker(s._model, s, ("lv3_1~4.3", "lv3_1 lv3_4.3"), ("lv3_5_question1_a", "lv3_5"), ("lv3_6_question2_a", "lv3_6"),
            ("lv3_7_suri", "lv3_7"), ("lv3_8_question2_a", "lv3_8"), ("lv3_9_question2_b", "lv3_9"), ("lv3_10suri", "lv3_10"), ("lv3_11_selena", "lv3_11"),
            ("lv3_12~18_brooklyn&selena_1", "lv3_12 lv3_18"), ("lv3_19_question3_a", "lv3_19"), ("lv3_20_question3_b", "lv3_20"),
            ("lv3_21~22_brooklyn&selena_2", "lv3_22"), ("lv3_23~27_suri&selena", "lv3_27"));
        return m;
    }

    private static SceneLevel4Manager Level4()
    {
        SceneLevel4Manager m = Make<SceneLevel4Manager>();
        LevelParts(m);
        m._canvasController = Canvas<Level4CanvasController>(m);
        Level4StoryController s = m._storyController = Make<Level4StoryController>("Story", m);
        s._block = Make<Image>("Block", s);
        s._tapArea = Make<Image>("Tap", s);
        s._viewIntro = Rect("Intro", s);
        // The mailbox has two door images.
        s._arrayMailBoxDoor = new[] { Make<Image>("Door1", s._viewIntro), Make<Image>("Door2", s._viewIntro) };
        s._talkBg = Talk("Talk", s);
        s._modelIntro = Talker(s, s, ("leve4_1~5", "lv4_1 lv4_5"));
        // The piano's OnMusicDone is the only link to OnAllMissionDone, so level 4 ends when the
        // piece does.
        m._musicPlayer = Piano(m);
        m._musicPlayer.OnMusicDone.AddListener(m.OnAllMissionDone);
        return m;
    }
}
