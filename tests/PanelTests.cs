/*
 * Tests the level 1 makeup bench and item bars, the sidebar item list, sprite-swapping tools, the
 * resource preload handler for images and Spine skeletons, the tip finger and Spine event voice
 * lines. Each test builds the smallest object graph it needs, then drives it through public
 * handlers or simulated pointer clicks. It advances time with Run or Step and ends with NoErrors.
 * Private helpers build the sidebar prefab, a Spine data asset from texture pages, and a talking
 * skeleton whose animation fires named events at given times.
 */
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests : GameTest
{
    /// <summary>
    /// Decoration art path with {0} as the item index. Index 99 is used where the asserts show
    /// nothing loads.
    /// </summary>
    private const string Deco = "Level1/Design/Art/Decoration/{0}.png";

    [Fact] // L1-5: bench slides in (tools load a texture), a bar opens over the hidden bench, closing it brings the bench back.
    public void MakeupBenchAndItemBar()
    {
        Make<LockItemHandler>("LockItemHandler");
        Level1CanvasController canvas = Make<Level1CanvasController>();
        canvas._bench = Rect("Bench", canvas);
        // Bench and sidebar start at x -300, and the slide-in is expected to end the bench at 0.
        canvas._bench.anchoredPosition = new Vector2(-300, 0);
        Rect("Background", canvas._bench);
        canvas._sidebar = Rect("Sidebar", canvas);
        canvas._sidebar.anchoredPosition = canvas._bench.anchoredPosition;
        canvas._makeupTool = Rect("Makeup", canvas._bench).gameObject;
        canvas._arrayMakeupTool = new[] { Rect("Tool1", canvas._makeupTool.transform) };
        canvas._missionController = Make<MissionProgressController>();
        // All three paint tools share the Deco format, and opening the bench is expected to load
        // an asset for each. The test reads this from their private _lastAsset.
        BaseTexturePaintTool[] tools = { canvas._toolEyebrow = Make<ToolEyebrow>(), canvas._toolEyeshadow = Make<ToolEyeshadow>(), canvas._toolBlusher = Make<ToolBlusher>() };
        foreach (BaseTexturePaintTool t in tools) t._formatImage = Deco;
        // Three items and no reset item; the bar stays inactive until its button opens it.
        SidebarItemSetting bar = Sidebar(3, false);
        bar.gameObject.SetActive(false);
        canvas._itemContainerEyebrow = (RectTransform)bar.transform;

        canvas.ShowMakeupBench();
        // Halfway through the move time the bench must lie strictly between -300 and 0, which
        // shows it tweens rather than jumps.
        Run(canvas._benchBarMoveTime / 2);
        Assert.InRange(canvas._bench.anchoredPosition.x, -299f, -1f);
        Run(1.5f);
        Assert.Equal(0f, canvas._bench.anchoredPosition.x);
        // Once the bench is in, its background is expected resized to a height of 770.
        Assert.Equal(770f, ((RectTransform)canvas._bench.Find("Background")).sizeDelta.y);
        Assert.All(tools, t => Assert.NotNull(Get<ResManager.Asset>(t, "_lastAsset")));

        canvas.ShowEyebrowBar();
        Run(1.5f);
        // Opening a bar moves the bench to _benchHidePosX and slides the sidebar to 0.
        Assert.Equal(canvas._benchHidePosX, canvas._bench.anchoredPosition.x);
        Assert.True(bar.gameObject.activeSelf);
        Assert.Equal(0f, canvas._sidebar.anchoredPosition.x);
        Assert.Equal(3, bar.transform.childCount);
        List<int> chosen = new List<int>();
        bar.OnClickEvent.AddListener(chosen.Add);
        bar.transform.GetChild(0).GetComponent<Toggle>().OnPointerClick(Touch(0, 0));
        Assert.Equal(new[] { 1 }, chosen); // no reset item: indexes start at 1

        // Closing reverses both moves: the sidebar goes to its hide position, the bench returns to
        // 0, and the bar is deactivated.
        canvas.OnClickCloseBar();
        Run(1.5f);
        Assert.False(bar.gameObject.activeSelf);
        Assert.Equal(canvas._sidebarHidePosX, canvas._sidebar.anchoredPosition.x);
        Assert.Equal(0f, canvas._bench.anchoredPosition.x);
        NoErrors();
    }

    [Fact] // J15: items come from the prefab with their icons; a tap enlarges the item and reports its index.
    public void SidebarReportsTheChosenItem()
    {
        Make<LockItemHandler>("LockItemHandler");
        // Registered under the path the sidebar loads for its reset item, so the first child's
        // icon can be compared by reference.
        Sprite reset = Sprite.Create(new Texture2D(40, 30), new Rect(0, 0, 40, 30), Vector2.zero);
        Resources.Register("Button/reset_item", reset);
        SidebarItemSetting bar = Sidebar(3, true);
        List<int> chosen = new List<int>();
        bar.OnClickEvent.AddListener(chosen.Add);
        bool built = false;
        Step();
        bar.InitItem(() => built = true);

        Assert.True(built);
        // Three items plus the reset item make four children. The reset item is child 0, so child
        // i is item i and its icon comes from Icon/{i}.
        Assert.Equal(4, bar.transform.childCount);
        Transform first = bar.transform.GetChild(0);
        Assert.Same(reset, first.GetChild(0).GetComponent<Image>().sprite);
        Assert.Same(Resources.Load<Sprite>("Icon/2"), bar.transform.GetChild(2).GetChild(0).GetComponent<Image>().sprite);

        Toggle item3 = bar.transform.GetChild(3).GetComponent<Toggle>();
        Toggle item1 = bar.transform.GetChild(1).GetComponent<Toggle>();
        // The items share one ToggleGroup. Clicking 3 and then 1 reports 3 and 1, turns item 3 off
        // at scale 1, and enlarges item 1 to 1.2.
        item3.OnPointerClick(Touch(0, 0));
        item1.OnPointerClick(Touch(0, 0));
        Assert.Equal(new[] { 3, 1 }, chosen);
        Assert.False(item3.isOn);
        Assert.Equal(Vector3.one, item3.transform.localScale);
        Assert.Equal(1.2f, item1.transform.localScale.x, 3);
        NoErrors();
    }

    [Fact] // J16: a sidebar choice swaps the sprite, plays the sparkle and reports the index; the old asset is freed.
    public void SpriteSwapFromSidebar()
    {
        // Registers the sparkle prefab that the tool is expected to spawn under
        // _changeEffectParent.
        Prefab<Particle2DSystem>("Particle/selection_sparkle");
        BaseSpriteUpdateTool tool = Make<BaseSpriteUpdateTool>();
        tool._target = Make<SpriteRenderer>();
        tool._changeEffectParent = Rect("Effects");
        tool._formatImage = Deco;
        List<int> done = new List<int>();
        tool.OnTriggerChangeDone.AddListener(done.Add);

        tool.OnClickSidebarItem(3);
        Sprite first = tool._target.sprite;
        Assert.NotNull(first);
        // The sparkle is expected to have played once after 0.3 s and to be removed within a
        // further 3.2 s.
        Run(0.3f);
        Particle2DSystem played = tool._changeEffectParent.GetComponentInChildren<Particle2DSystem>();
        Assert.Equal(1, played.PlayCount);
        Run(3.2f);
        Assert.Equal(0, tool._changeEffectParent.childCount);

        tool.OnClickSidebarItem(4);
        Sprite second = tool._target.sprite;
        // Index 99 loads nothing. The target renderer is expected disabled, yet the index is still
        // reported to listeners.
        tool.OnClickSidebarItem(99);
        Step();
        // Unity's overloaded == treats a destroyed object as null. So the first sprite was freed
        // when the second replaced it, and the second survives the failed load of 99.
        Assert.True(first == null);
        Assert.False(tool._target.enabled);
        Assert.True(second != null);
        Assert.Equal(new[] { 3, 4, 99 }, done);
        NoErrors();
    }

    [Fact] // J20: an Image and a SpriteRenderer get their sprite; a Spine skeleton its texture, put back on destroy.
    public void PreloadIntoImageSpriteAndSpine()
    {
        List<bool> reports = new List<bool>();
        Image image = Make<Image>();
        SpriteRenderer sprite = Make<SpriteRenderer>();
        // One handler type serves both an Image and a SpriteRenderer. Both load index 1 and are
        // expected to end up with the same Sprite object.
        foreach (Component c in new Component[] { image, sprite })
        {
            SceneResPreloadHandler h = c.gameObject.AddComponent<SceneResPreloadHandler>();
            h._asset = new ResManager.Asset(string.Format(Deco, 1), ResManager.AssetType.Sprite);
            // The asserts follow right after the calls, so the handler is expected to report and
            // assign without waiting a frame.
            h.DoPreloadRes(reports.Add);
        }
        Assert.NotNull(image.sprite);
        Assert.Same(image.sprite, sprite.sprite);

        Texture original = new Texture2D(1, 1);
        SkeletonDataAsset data = Skeleton(original);
        SkeletonAnimation spine = Make<SkeletonAnimation>();
        spine.skeletonDataAsset = data;
        SceneResPreloadHandler sh = spine.gameObject.AddComponent<SceneResPreloadHandler>();
        sh._asset = new ResManager.Asset(string.Format(Deco, 2), ResManager.AssetType.Texture2D);
        sh.DoPreloadRes(reports.Add);
        // For Spine the handler swaps the main texture of the atlas's first material instead of
        // setting a sprite.
        Assert.NotSame(original, data.atlasAssets[0].materials[0].mainTexture);
        Assert.NotNull(data.atlasAssets[0].materials[0].mainTexture);
        // Destroy takes effect at the end of the frame, hence the Step. After it, the original
        // texture must be back.
        Object.Destroy(spine.gameObject);
        Step();
        Assert.Same(original, data.atlasAssets[0].materials[0].mainTexture);
        // One successful report each for the image, the sprite and the skeleton.
        Assert.Equal(new[] { true, true, true }, reports);
        NoErrors();
    }

    [Theory] // J20: the array form reports once every page has loaded, found or not, and restores every page on destroy.
    [InlineData(1, 2)]
    [InlineData(1, 99)]
    [InlineData(99, 2)]
    public void PreloadArrayOfSpinePages(int firstPage, int secondPage)
    {
        // Two atlas pages, one per material; asset i in _arrayAsset goes to page i.
        Texture page0 = new Texture2D(1, 1), page1 = new Texture2D(1, 1);
        SkeletonDataAsset data = Skeleton(page0, page1);
        SkeletonGraphic spine = Make<SkeletonGraphic>();
        spine.skeletonDataAsset = data;
        SceneResPreloadHandler h = spine.gameObject.AddComponent<SceneResPreloadHandler>();
        h._arrayAsset = new[] { firstPage, secondPage }.Select(i => new ResManager.Asset(string.Format(Deco, i), ResManager.AssetType.Texture2D)).ToArray();
        int reports = 0;
        // The callback fires once for the whole array, even when a page is missing in the cases
        // that use 99.
        h.DoPreloadRes(ok => reports++);
        Assert.Equal(1, reports);
        // Page 0 keeps its original texture only when its asset is 99 and fails to load.
        Assert.Equal(firstPage == 99, page0 == data.atlasAssets[0].materials[0].mainTexture);
        Object.Destroy(spine.gameObject);
        Step();
        // On destroy, both pages get their original textures back, whether they were swapped or
        // not.
        Assert.Same(page0, data.atlasAssets[0].materials[0].mainTexture);
        Assert.Same(page1, data.atlasAssets[0].materials[1].mainTexture);
        NoErrors();
    }

    [Fact] // J17: the finger bobs over the target, moves to a new one without the old loop, and stops when hidden.
    public void TipFingerShowsAndHides()
    {
        TipFingerController tip = Make<TipFingerController>();
        RectTransform finger = Rect("Tip");
        tip._tipFinger = finger.gameObject;
        tip._finger = Make<Image>("Finger").gameObject;
        RectTransform a = Rect("A"), b = Rect("B");
        // With A at (100, 200), the finger is expected near (150, 150) after half a second, one
        // point on its bob loop. After moving to B, it is back at B's own position one second in.
        a.anchoredPosition = new Vector2(100, 200);
        b.anchoredPosition = new Vector2(-50, 0);

        tip.ShowTipInUGUI(a);
        Assert.True(tip._finger.GetComponent<Image>().enabled);
        Run(0.5f);
        Near(new Vector2(150, 150), finger.anchoredPosition);
        tip.ShowTipInUGUI(b);
        Run(1f);
        Near(new Vector2(-50, 0), finger.anchoredPosition);
        Run(0.25f);
        Vector2 at = finger.anchoredPosition;
        // A quarter second later the finger has moved right of B into -49..0, so it is still
        // looping.
        Assert.InRange(at.x, -49f, 0f);
        // Hiding stops the tween: the position stays exactly where it was and the finger image is
        // disabled.
        tip.HideTipInUGUI();
        Run(0.5f);
        Assert.Equal(at, finger.anchoredPosition);
        Assert.False(tip._finger.GetComponent<Image>().enabled);
        NoErrors();
    }

    [Theory] // J18: a Spine event plays its line and shows the bubble, the end pauses the skeleton, a tap resumes and hides it.
    [InlineData(true)]
    [InlineData(false)]
    public void SpineEventVoicePauseAndResume(bool graphic)
    {
        // One second of mono audio at 44.1 kHz. The event at 0.5 s plays it, and by 1.9 s the line
        // has ended and the skeleton is paused.
        AudioClip vo = AudioClip.Create("vo", 44100, 1, 44100, false);
        List<string> log = new List<string>();
        // The event name "talk" is index 0 in names, so it selects clip 0.
        BaseSpineEventHandler h = Talker(graphic, new[] { "talk" }, new[] { vo }, ("talk", 0.5f));
        h.OnEventCallback.AddListener(n => log.Add("show " + n));
        h.OnTriggerPauseCallback.AddListener(n => log.Add("pause " + n));
        h.OnEventVOFinishCallback.AddListener(n => log.Add("hide " + n));

        Run(0.7f);
        Assert.Equal(new[] { "show talk" }, log);
        Assert.True(Played(vo));
        Run(1.2f);
        Assert.True(h.IsAnimPaused);
        // A paused skeleton has timeScale 0. ResumeAnim restores 1 and raises the finish event
        // that hides the bubble.
        Assert.Equal(0f, TimeScale(h));
        Assert.Equal("pause talk", log.Last());

        h.ResumeAnim();
        Step();
        Assert.Equal("hide talk", log.Last());
        Assert.Equal(1f, TimeScale(h));
        NoErrors();
    }

    [Fact] // J18: events with an empty name, no clip or an index past the clips are skipped.
    public void SpineEventWithoutClipIsSkipped()
    {
        AudioClip vo = AudioClip.Create("vo", 44100, 1, 44100, false);
        // Event "" is skipped for its empty name, "b" for its null clip, and "c" because index 2
        // is past the two clips. None of them shows a bubble or pauses.
        BaseSpineEventHandler h = Talker(true, new[] { "", "b", "c" }, new AudioClip[] { vo, null }, ("", 0.1f), ("b", 0.2f), ("c", 0.3f));
        int shown = 0;
        h.OnEventCallback.AddListener(n => shown++);
        Run(3f);
        Assert.Equal(0, shown);
        Assert.False(h.IsAnimPaused);
        NoErrors();
    }

    [Fact] // J19: PlayVO(i) plays clip i; an index past the end or no clips play nothing.
    public void SpineAudioPlaysVoiceLine()
    {
        AudioClip[] clips = { AudioClip.Create("a", 44100, 1, 44100, false), AudioClip.Create("b", 44100, 1, 44100, false) };
        SpineAudioHandler h = Make<SpineAudioHandler>();
        h._arrayVO = clips;
        // Index 1 plays the second clip. Index 2 is past the end and plays nothing, so the first
        // clip never plays.
        h.PlayVO(1);
        h.PlayVO(2);
        Assert.True(Played(clips[1]));
        Assert.False(Played(clips[0]));
        // With no clips at all, PlayVO must still return without logging an error, which NoErrors
        // checks.
        h._arrayVO = null;
        h.PlayVO(0);
        NoErrors();
    }

    private static void Near(Vector2 expected, Vector2 actual)
    {
        // Compares to one decimal place, since tweened positions are only near their targets at a
        // sampled moment.
        Assert.Equal(expected.x, actual.x, 1);
        Assert.Equal(expected.y, actual.y, 1);
    }

    /// <summary>
    /// True if any AudioSource under the AudioManager is playing that clip right now.
    /// </summary>
    private static bool Played(AudioClip clip) =>
        AudioManager.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.clip == clip && s.isPlaying);

    /// <summary>
    /// Reads the timeScale of whichever skeleton component the handler's object has, trying
    /// SkeletonGraphic first.
    /// </summary>
    private static float TimeScale(BaseSpineEventHandler h) =>
        h.GetComponent<SkeletonGraphic>()?.timeScale ?? h.GetComponent<SkeletonAnimation>().timeScale;

    // A sidebar container as in the scenes: layout group, toggle group, an item prefab (icon, checker).
    private static SidebarItemSetting Sidebar(int count, bool reset)
    {
        SidebarItemSetting bar = Make<SidebarItemSetting>("Items");
        bar.gameObject.AddComponent<VerticalLayoutGroup>();
        bar.gameObject.AddComponent<ToggleGroup>();
        bar._itemCount = count;
        bar._isNeedReset = reset;
        bar._iconFormat = "Icon/{0}";
        // Each item is a Toggle with an Icon image and a Checker child; the bar takes each icon
        // from _iconFormat.
        bar._itemPrefab = Prefab<Toggle>("Item", t => { Make<Image>("Icon", t); Rect("Checker", t); }).gameObject;
        return bar;
    }

    private static SkeletonDataAsset Skeleton(params Texture[] pages)
    {
        // Each texture becomes the main texture of its own material on a single atlas, so page i
        // is materials[i].
        AtlasAsset atlas = new AtlasAsset { materials = pages.Select(p => new Material(Shader.Find("Spine")) { mainTexture = p }).ToArray() };
        return new SkeletonDataAsset { atlasAssets = new[] { atlas } };
    }

    // A talking skeleton (UI or world) with its event handler, playing "anim" with the given events.
    private static BaseSpineEventHandler Talker(bool graphic, string[] names, AudioClip[] vo, params (string, float)[] events)
    {
        SkeletonDataAsset data = new SkeletonDataAsset();
        // One four-second animation whose events fire at the given times.
        data.AddAnimation("anim", 4f, events);
        GameObject go = new GameObject("Talk");
        // Kept inactive until the handler's arrays are set, so that its start-up already sees the
        // names and clips.
        go.SetActive(false);
        BaseSpineEventHandler h;
        if (graphic) { go.AddComponent<RectTransform>(); go.AddComponent<SkeletonGraphic>().skeletonDataAsset = data; h = go.AddComponent<SkeletonGraphicEventHandler>(); }
        else { go.AddComponent<SkeletonAnimation>().skeletonDataAsset = data; h = go.AddComponent<SkeletonAnimationEventHandler>(); }
        h._arrayEventName = names;
        h._arrayVO = vo;
        go.SetActive(true);
        (go.GetComponent<SkeletonGraphic>()?.AnimationState ?? go.GetComponent<SkeletonAnimation>().AnimationState).SetAnimation(0, "anim", false);
        return h;
    }
}
