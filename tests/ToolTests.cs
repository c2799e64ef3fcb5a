// Tool framework (drag, collision, scribble painting) and the level 1 and level 6 tools.
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class ToolTests : GameTest
{
    /// <summary>
    /// Path format for level 1 decoration art, with {0} as the item index.
    /// </summary>
    const string Art = "Level1/Design/Art/Decoration/{0}.png";

    [Fact] // J23 MoveFinger: a click selects the tool, a pointer stroke paints via the finger, release ends it.
    public void FingerToolPaintsWhileSelected()
    {
        // In MoveFinger mode a click selects the tool, and strokes then paint from the pointer
        // through the finger image.
        ScribbleTool tool = Brush(ScribbleTool.ScribbleMode.MoveFinger);
        // ends[0] is read as the number of OnToolEnd calls so far.
        int[] ends = Count(tool.OnToolEnd);
        Step();
        tool._drag.OnPointerClick(Touch(0, 0));
        Assert.Same(tool, BaseTool._currentTool);
        Assert.True(tool._finger.gameObject.activeSelf);
        // Waits out the selection before the stroke.
        Run(0.6f);
        // Three pointer positions a frame apart give three stamps, and the last lands at the last
        // point (180, 120).
        Stroke(new Vector3(100, 100), new Vector3(140, 100), new Vector3(180, 120));

        List<RenderTexturePainter.Stamp> stamps = tool._arrayPainter[0].Stamps;
        Assert.Equal(3, stamps.Count);
        Assert.Equal(180f, stamps[2].position.x, 2);
        Assert.Equal(120f, stamps[2].position.y, 2);
        Assert.Equal(1, ends[0]);
        NoErrors();
    }

    [Fact] // J23 DragTool: a drag paints; the checker fires once per drag past the target, and painting stops there.
    public void DragToolCheckerFiresOncePerDrag()
    {
        ScribbleTool tool = Brush(ScribbleTool.ScribbleMode.DragTool);
        List<float> got = new List<float>();
        tool.OnPainterCheckerCallback.AddListener(got.Add);
        int[] ends = Count(tool.OnToolEnd);
        Step();

        // Checker points lie at x 0, 1, 2 and 3. Reaching three of them gives 0.75, past the 0.5
        // target, so the checker fires with 0.75. The four drag positions leave only three stamps.
        Paint(tool, 0, 1, 2, 3);
        Assert.Equal(new[] { 0.75f }, got);
        Assert.Equal(3, tool._arrayPainter[0].Stamps.Count);
        Assert.All(tool._arrayPainter[0].Stamps, s => Assert.False(s.isEraser));
        Assert.Equal(1, ends[0]);
        // A second drag fires the checker once more with the same 0.75, and the tool stays current
        // after the drag ends.
        Paint(tool, 3, 2, 1);
        Assert.Equal(new[] { 0.75f, 0.75f }, got);
        Assert.Same(tool, BaseTool._currentTool);
        NoErrors();
    }

    [Theory] // J23 painters: Erase erases and keeps its canvas on reset; Replace(Erase) shows the last texture, erases the main one, merges the temp into it.
    [InlineData(ScribbleTool.ScribbleType.Scribble)]
    [InlineData(ScribbleTool.ScribbleType.Erase)]
    [InlineData(ScribbleTool.ScribbleType.Replace)]
    [InlineData(ScribbleTool.ScribbleType.ReplaceErase)]
    public void PaintersEraseOrMergeByType(ScribbleTool.ScribbleType type)
    {
        ScribbleTool tool = Brush(ScribbleTool.ScribbleMode.DragTool);
        // The checker is switched off and the last texture on, so only the painter type decides
        // the result.
        tool._scribbleType = type;
        tool._painterChecker = null;
        tool._useLastTexture = true;
        tool._lastTexture = new Texture2D(1, 1);
        RenderTexturePainter main = tool._arrayPainter[0], temp = tool._arrayPainter[1];
        Step();
        Paint(tool, 0, 1);
        // The two Replace types are the enum values from Replace on. They leave 4 stamps in main
        // and none in temp, against 2 in each for the other types.
        bool replace = type >= ScribbleTool.ScribbleType.Replace, keep = type == ScribbleTool.ScribbleType.Erase;
        Assert.Same(replace ? tool._lastTexture : null, main.SourceTexture);
        Assert.Equal(replace ? 4 : 2, main.Stamps.Count);
        // Every type except Scribble puts eraser stamps into main, yet main's own IsEraser flag
        // stays off.
        Assert.Equal(type != ScribbleTool.ScribbleType.Scribble, main.Stamps[0].isEraser);
        Assert.Equal(replace ? 0 : 2, temp.Stamps.Count);
        Assert.False(main.IsEraser);

        // After the reset and 120 frames, only Erase keeps main initialised with its 2 stamps; the
        // other types are cleared.
        tool.ResetStatus();
        Step(120);
        Assert.Equal(keep, main.IsInited);
        Assert.Equal(keep ? 2 : 0, main.Stamps.Count);
        NoErrors();
    }

    [Fact] // BaseTool._currentTool: a click switches tools (the old one unselected); only the current one paints.
    public void ClickSwitchesCurrentTool()
    {
        ScribbleTool a = Brush(ScribbleTool.ScribbleMode.MoveFinger, "A");
        ScribbleTool b = Brush(ScribbleTool.ScribbleMode.MoveFinger, "B");
        // C is in DragTool mode, so clicking it must not take over from B.
        ScribbleTool dragOnly = Brush(ScribbleTool.ScribbleMode.DragTool, "C");
        Step();
        a._drag.OnPointerClick(Touch(0, 0));
        Run(0.2f);
        // Clicking B twice, the current tool, keeps it selected.
        b._drag.OnPointerClick(Touch(0, 0));
        b._drag.OnPointerClick(Touch(0, 0));
        dragOnly._drag.OnPointerClick(Touch(0, 0));
        Run(0.5f);
        Assert.Same(b, BaseTool._currentTool);
        // A is no longer selected, so it is back to no rotation and scale 1. B, selected, is
        // scaled to 1.1.
        Assert.Equal(Vector3.zero, a._imageDefault.transform.localEulerAngles);
        Assert.Equal(1f, a._imageDefault.transform.localScale.x, 3);
        Assert.Equal(1.1f, b._imageDefault.transform.localScale.x, 3);

        // Only the current tool paints from the pointer.
        Stroke(new Vector3(100, 100), new Vector3(150, 100));
        Assert.Empty(a._arrayPainter[0].Stamps);
        Assert.NotEmpty(b._arrayPainter[0].Stamps);
        // Deselects the current tool. After the deselect animation, no tool is current and B's
        // finger is hidden.
        ScribbleTool.DisableCurrentScribbleTool();
        Run(0.6f);
        Assert.Null(BaseTool._currentTool);
        Assert.False(b._finger.gameObject.activeSelf);
        NoErrors();
    }

    [Fact] // UGUIDrag: a released tool goes home; IsCanDrag off or a lock refuses drag and click; unlock hides it.
    public void DragGoesHomeAndLockRefuses()
    {
        CollisionTriggerTool tool = Tool<CollisionTriggerTool>();
        UGUIDrag drag = tool._drag;
        RectTransform target = drag._dragTarget;
        // Home is (10, 20). A drag by (100, 50) moves the target to (110, 70), so the pointer
        // delta is added to the position.
        Vector3 home = target.localPosition = new Vector3(10, 20, 0);
        int over = 0, clicks = 0;
        drag.DragTweenOver += d => over++;
        drag.Click += () => clicks++;

        drag.OnBeginDrag(Touch(0, 0));
        drag.OnDrag(Touch(100, 50));
        Assert.Equal(new Vector3(110, 70, 0), target.localPosition);
        drag.OnEndDrag(Touch(100, 50));
        // Released over nothing, the target tweens home within half a second and DragTweenOver
        // fires once.
        Run(0.5f);
        Assert.Equal(home, target.localPosition);
        Assert.Equal(1, over);

        // With IsCanDrag off, a drop leaves the tool at home.
        drag.IsCanDrag = false;
        Drop(tool, null);
        drag.IsCanDrag = true;
        GameObject lockSign = Rect("Lock").gameObject;
        lockSign.SetActive(false);
        // While locked, the tool stays home and Click does not fire. The refused click shows the
        // lock sign.
        drag.SetItemLock(lockSign);
        Drop(tool, null);
        drag.OnPointerClick(Touch(0, 0));
        Assert.True(lockSign.activeSelf);
        Assert.Equal(home, target.localPosition);
        Assert.Equal(0, clicks);

        // Clearing the lock hides the sign and lets the next click through.
        drag.SetItemLock(null);
        drag.OnPointerClick(Touch(0, 0));
        Assert.False(lockSign.activeSelf);
        Assert.Equal(1, clicks);
        NoErrors();
    }

    [Fact] // CollisionTriggerTool: CurrentCollider is the latest entered, listed, switched-on one; home again it is none.
    public void CurrentColliderFollowsEnterAndExit()
    {
        CollisionTriggerTool tool = Tool<CollisionTriggerTool>();
        BoxCollider2D a = Make<BoxCollider2D>("A"), b = Make<BoxCollider2D>("B"), other = Make<BoxCollider2D>("C");
        // Only colliders in _colliders count, and C is not in the list.
        tool._colliders = new List<Collider2D> { a, b };
        int[] outs = Count(tool.OnTriggerOut);
        int triggers = 0;
        tool.OnTrigger.AddListener(t => triggers++);

        // Entering before a drag has begun raises no OnTrigger.
        tool.SendMessage("OnTriggerEnter2D", a);
        Assert.Equal(0, triggers);
        tool._drag.OnBeginDrag(Touch(0, 0));
        tool.SendMessage("OnTriggerEnter2D", b);
        // B entered during the drag raises OnTrigger once. C is ignored, so B stays current.
        tool.SendMessage("OnTriggerEnter2D", other);
        Assert.Same(b, tool.CurrentCollider);
        Assert.Equal(1, triggers);
        // Disabling B makes CurrentCollider fall back to A, which is still inside, so enabled is
        // checked when the property is read.
        b.enabled = false;
        Assert.Same(a, tool.CurrentCollider);
        b.enabled = true;
        // Exiting C changes nothing. Exiting B leaves A current and raises OnTriggerOut once.
        tool.SendMessage("OnTriggerExit2D", other);
        tool.SendMessage("OnTriggerExit2D", b);
        Assert.Same(a, tool.CurrentCollider);
        Assert.Equal(1, outs[0]);
        // A drag move while over A raises OnTrigger again, for a total of two.
        tool._drag.OnDrag(Touch(5, 5));
        Assert.Equal(2, triggers);
        tool._drag.OnEndDrag(Touch(5, 5));
        // Returning home clears CurrentCollider and raises a second OnTriggerOut.
        Run(0.5f);
        Assert.Null(tool.CurrentCollider);
        Assert.Equal(2, outs[0]);
        NoErrors();
    }

    [Fact] // L1-3: work clothes dropped on the model (not elsewhere) replace the default ones; half view, tool gone.
    public void WorkClothDroppedOnModelChangesClothes()
    {
        Level1ViewController view = Make<Level1ViewController>("View");
        view._missionController = Make<MissionProgressController>("Missions");
        view._model = Rect("Model", view);
        view._wholeDefaultCloth = Make<SpriteRenderer>("Default", view._model);
        view._wholeWorkCloth = Make<SpriteRenderer>("Work", view._model);
        view._halfCloth = Make<SpriteRenderer>("Half", view._model);
        // The default whole cloth shows; the work and half cloths start hidden.
        view._wholeWorkCloth.enabled = view._halfCloth.enabled = false;
        BoxCollider2D body = Make<BoxCollider2D>("Body", view._model);
        // Only a collider tagged Model counts as a drop on the model.
        body.tag = "Model";
        BoxCollider2D other = Make<BoxCollider2D>("Other");
        CollisionTriggerTool tool = Tool<CollisionTriggerTool>();
        tool.OnDrop.AddListener(view.OnChangeWorkCloth);
        int[] done = Count(view.OnDoneChangeWorkCloth), after = Count(view.OnAfterChangeWorkCloth);

        // Drops on nothing and on an untagged collider leave the default cloth in place.
        Drop(tool, null);
        Drop(tool, other);
        Run(1f);
        Assert.True(view._wholeDefaultCloth != null);
        // The drop on the model destroys the body collider at once. Within 1.2 s the work cloth
        // shows and OnDoneChangeWorkCloth fires.
        Drop(tool, body);
        Assert.True(body == null);
        Run(1.2f);
        Assert.Equal(1, done[0]);
        Assert.True(view._wholeWorkCloth.enabled);
        // About 3.5 s later the follow-up runs: the tool and the whole work cloth are destroyed,
        // the half cloth shows, and the model is scaled to 1.05.
        Run(3.5f);
        Assert.Equal(1, after[0]);
        Assert.True(tool == null);
        Assert.True(view._wholeWorkCloth == null);
        Assert.True(view._halfCloth.enabled);
        Assert.Equal(1.05f, view._model.localScale.x, 3);
        NoErrors();
    }

    [Fact] // L1-6: pick a style, paint past the checker: complete, then the delayed event; the texture moves on.
    public void EyebrowPaintCompletesAndAdvances()
    {
        ScribbleTool brush = Brush(ScribbleTool.ScribbleMode.DragTool);
        brush._scribbleType = ScribbleTool.ScribbleType.Replace;
        // The eyebrow tool sits on the brush and is wired to the brush's checker and end events.
        ToolEyebrow eyebrow = brush.gameObject.AddComponent<ToolEyebrow>();
        eyebrow._formatImage = Art;
        eyebrow._totalTextureCount = 3;
        brush.OnPainterCheckerCallback.AddListener(eyebrow.OnPaintPercentage);
        brush.OnPainterCheckerCallback.AddListener(p => eyebrow.PaintComplete());
        brush.OnToolEnd.AddListener(eyebrow.OnToolDragEnd);
        brush.OnToolEnd.AddListener(eyebrow.CheckPaintComplete);
        int[] change = Count(eyebrow.OnTriggerChange), notDone = Count(eyebrow.OnPaintNotComplete);
        int[] done = Count(eyebrow.OnPaintComplete), delay = Count(eyebrow.OnPaintCompleteDelay);
        Step();
        eyebrow.UpdateUniquePaintTexture();
        Step();
        // Choosing 3 and then 2 in the same frame gives a single OnTriggerChange. Item 2 ends as
        // _currentIndex 1, one less than the item.
        eyebrow.OnClickSidebarItem(3);
        eyebrow.OnClickSidebarItem(2);
        Step(2);
        Assert.Equal(1, change[0]);
        Assert.Equal(1, Get<int>(eyebrow, "_currentIndex"));
        // The chosen texture goes to the temp painter, where the Replace type draws.
        Assert.NotNull(brush._arrayPainter[1].SourceTexture);

        // A drag over x 0 alone stays below the checker target, so the drag end reports the paint
        // as not complete.
        Paint(brush, 0);
        Assert.Equal(1, notDone[0]);
        // A drag over 0 to 2 reaches 0.75 and completes. OnPaintCompleteDelay follows between 1.4
        // and 1.6 s later, and the index moves on to 2.
        Paint(brush, 0, 1, 2);
        Assert.Equal(1, done[0]);
        Run(1.4f);
        Assert.Equal(0, delay[0]);
        Run(0.2f);
        Assert.Equal(1, delay[0]);
        Assert.Equal(2, Get<int>(eyebrow, "_currentIndex"));
        NoErrors();
    }

    [Theory] // L1-7: lipstick on the lips, or the design button: colour, pattern, decorations, close: the lip lands on the target.
    [InlineData(true)]
    [InlineData(false)]
    public void LipDesignMovesLipOntoTarget(bool fromTool)
    {
        // The two paths open different prefabs, and LipPanel registers the one this case loads.
        LipPanel(fromTool ? "Level1/DesignLip/Level1LipDesignCanvas" : "Level1/Design/LipDesignCanvas");
        ToolLipstick tool = Tool<ToolLipstick>();
        tool._target = Make<SpriteRenderer>("Lips").transform;
        BoxCollider2D lips = tool._target.gameObject.AddComponent<BoxCollider2D>();
        Level1CanvasController canvas = Make<Level1CanvasController>("Canvas");
        canvas._viewCanvas = Rect("ViewCanvas");
        // The finished lip goes under the lipstick target on the tool path and under the view
        // canvas otherwise. A placeholder Layer is already there.
        Transform target = fromTool ? tool._target : canvas._viewCanvas;
        Rect("Layer", target);
        int[] done = Count(tool.OnTriggerDone);
        // Dropping the lipstick on the lips opens the panel and disables the lips collider while
        // it is open.
        if (fromTool) Drop(tool, lips); else canvas.ShowDesignLip();
        Step();
        Level1DesignCanvasController panel = Object.FindObjectOfType<Level1DesignCanvasController>();
        if (fromTool) Assert.False(lips.enabled);

        panel.ChangeColor(2);
        panel.ChangeColor(3);
        // The stroke is drawn after ChangeColor(3), and every stamp is expected to be blue, the
        // second entry of _arrayColor.
        Stroke(new Vector3(100, 100), new Vector3(140, 120));
        panel.ShowPatternBar();
        panel.ChangePattern(1);
        panel.ChangePattern(2);
        panel.ShowDecorationBar();
        panel.AddDecoration(3);
        panel.AddDecoration(4);
        // After two patterns and two decorations, the mask is expected to hold three children.
        Assert.Equal(3, panel._mask.childCount);
        // Close destroys the panel and moves the lip into the target in place of the placeholder,
        // so the target still has one child.
        panel.Close();
        Step();

        Assert.True(panel == null);
        Transform lip = target.Find("Layer");
        Assert.Equal(1, target.childCount);
        // The moved lip is scaled to 0.24. Its renderers move from the item prefab's Popup sorting
        // layer to Default, and each has a sprite.
        Assert.Equal(new Vector3(0.24f, 0.24f, 1f), lip.localScale);
        Assert.All(lip.GetComponentsInChildren<SpriteRenderer>(), r => { Assert.Equal("Default", r.sortingLayerName); Assert.NotNull(r.sprite); });
        RenderTexturePainter color = lip.Find("Base").GetComponent<RenderTexturePainter>();
        Assert.NotEmpty(color.Stamps);
        Assert.All(color.Stamps, s => Assert.Equal(new Color(0f, 0f, 1f, 1f), s.color));
        // Only the tool path raises OnTriggerDone and hides the lips sprite. Both paths re-enable
        // the lips collider and dragging.
        Assert.Equal(fromTool ? 1 : 0, done[0]);
        Assert.Equal(!fromTool, tool._target.GetComponent<SpriteRenderer>().enabled);
        Assert.True(lips.enabled);
        Assert.True(tool._drag.IsCanDrag);
        NoErrors();
    }

    [Fact] // L6-4: five flower pieces dropped on their slots fill the bouquet; the panel closes, the mall story goes on.
    public void FlowerPuzzleFillsFiveSlotsThenMall()
    {
        Level6StoryController story = Make<Level6StoryController>("Story");
        story._block = Make<Image>("Block", story);
        story._bgChange = Make<Image>("BgChange", story);
        story._talkLeft = Rect("TalkLeft", story);
        story._talkRight = Rect("TalkRight", story);
        story._modelRoad = Make<SkeletonGraphic>("Model", story);
        int[] rose = Count(story.OnRoseDone);
        // The panel prefab has five hidden whole-flower renderers, five slot colliders and five
        // draggable pieces. Each piece's drop is wired to its own OnFillWhole handler.
        Prefab<Level6FlowerController>("Level6/DesignRose/Level6FlowerDesignCanvas", f =>
        {
            f._putInParticle = Make<Particle2DUGUI>("Put", f);
            f._arrayWhole = Enumerable.Range(0, 5).Select(i => Make<SpriteRenderer>("Whole" + i, f)).ToArray();
            f._arrayTargetPos = Enumerable.Range(0, 5).Select(i => Rect("Slot" + i, f)).ToArray();
            f._arrayItem = new Image[5];
            UnityAction<CollisionTriggerTool>[] fill = { f.OnFillWhole1, f.OnFillWhole2, f.OnFillWhole3, f.OnFillWhole4, f.OnFillWhole5 };
            for (int i = 0; i < 5; i++)
            {
                f._arrayWhole[i].enabled = false;
                f._arrayTargetPos[i].gameObject.AddComponent<BoxCollider2D>();
                CollisionTriggerTool piece = Tool<CollisionTriggerTool>("Piece" + i, f);
                f._arrayItem[i] = piece.gameObject.AddComponent<Image>();
                if (i == 4) piece.GetComponent<UGUIDrag>()._dragTarget = piece.GetComponent<RectTransform>();   // the piece drags itself
                piece.OnDrop.AddListener(fill[i]);
            }
        });

        // Opens the puzzle from its prefab and gives it two seconds to show.
        story.ShowPuzzleGame();
        Run(2f);
        Level6FlowerController panel = Object.FindObjectOfType<Level6FlowerController>();
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(0, rose[0]);
            RectTransform slot = panel._arrayTargetPos[i];
            // Each piece dropped on its slot removes that slot's collider and shows its flower
            // part. OnRoseDone waits for the fifth piece.
            Drop(panel._arrayItem[i].GetComponent<CollisionTriggerTool>(), slot.GetComponent<Collider2D>());
            Run(1f);
            Assert.True(slot.GetComponent<BoxCollider2D>() == null);
            if (i < 4) Assert.True(panel._arrayWhole[i].enabled);
        }
        Step();

        // After the fifth piece the panel is destroyed and OnRoseDone fires once. The block turns
        // off and the left talk bubble shows as the story goes on.
        Assert.True(panel == null);
        Assert.Equal(1, rose[0]);
        Assert.False(story._block.enabled);
        Assert.True(story._talkLeft.gameObject.activeSelf);
        NoErrors();
    }

    // A tool T with its UGUIDrag, dragging a child image.
    private static T Tool<T>(string name = "Tool", Component parent = null) where T : BaseTool
    {
        // The drag component sits on the tool's object and moves the Image child, which also
        // serves as the tool's default image.
        UGUIDrag drag = Make<UGUIDrag>(name, parent);
        drag._dragTarget = Make<Image>("Image", drag).rectTransform;
        T tool = drag.gameObject.AddComponent<T>();
        tool._imageDefault = drag._dragTarget.GetComponent<Image>();
        return tool;
    }

    // A scribble tool: main and temp painters, a finger, a checker over (0..3, 0) firing past half.
    private static ScribbleTool Brush(ScribbleTool.ScribbleMode mode, string name = "Brush")
    {
        ScribbleTool tool = Tool<ScribbleTool>(name);
        tool._scribbleMode = mode;
        // Painter 0 is the main canvas and painter 1 the temp one the Replace types draw into.
        tool._arrayPainter = new[] { Make<RenderTexturePainter>("Painter", tool), Make<RenderTexturePainter>("Temp", tool) };
        tool._finger = Make<Image>("Finger", Rect("Fingers"));
        tool._finger.gameObject.SetActive(false);
        tool._painterChecker = Make<PaintCompleteChecker>("Checker");
        // Four check points at x 0 to 3 on y 0, matching Paint's drag points, so each painted x
        // reaches one point.
        tool._painterChecker._checkData._listCheckPoint = Enumerable.Range(0, 4).Select(i => new Vector2(i, 0)).ToList();
        // Reaching three of the four points gives 0.75, which is past this target.
        tool._checkerTargetPercentage = 0.5f;
        return tool;
    }

    // The lip design panel prefab: lip (Default, Base painter, Cover, ItemMask) and the colour tool.
    private static void LipPanel(string path)
    {
        Prefab<Level1DesignCanvasController>(path, p =>
        {
            p._lip = Rect("Layer", p);
            SpriteRenderer face = Make<SpriteRenderer>("Default", p._lip);
            face.sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            face.gameObject.AddComponent<RenderTexturePainter>();
            p._colorPainter = Make<RenderTexturePainter>("Base", p._lip);
            Make<RenderTexturePainter>("Cover", p._lip);
            p._mask = Rect("ItemMask", p._lip);
            p._arrayColor = new[] { new Color(1f, 0f, 0f, 1f), new Color(0f, 0f, 1f, 1f) };
            p._itemContainerColor = Rect("Colors", p);
            p._itemContainerPattern = Rect("Patterns", p);
            p._itemContainerDecoration = Rect("Decorations", p);
            p._formatImgPattern = p._formatImgDecoration = Art;
            p._patternItemPrefab = p._decorationItemPrefab = Prefab<SpriteRenderer>("LipItem", r => r.sortingLayerName = "Popup").gameObject;
            p._colorTool = Make<ScribbleTool>("ColorTool", p);
            p._colorTool._arrayPainter = new[] { p._colorPainter };
        });
    }

    // Drag the tool onto a target collider (none: onto nothing) and release it there.
    // One drag of a tool through world points (x, 0), a frame apart.
    private static void Paint(ScribbleTool tool, params float[] xs)
    {
        // Each OnDrag is followed by one frame, so the tool paints once per position. The final
        // half second lets the drag end finish.
        tool._drag.OnBeginDrag(Touch(0, 0));
        foreach (float x in xs) { tool._drag.OnDrag(Touch(x, 0)); Step(); }
        tool._drag.OnEndDrag(Touch(0, 0));
        Run(0.5f);
    }

    // Pointer press, moves a frame apart, release.
    private static void Stroke(params Vector3[] points)
    {
        // MoveFinger tools read the pointer each frame, so one frame per point gives one stamp per
        // point.
        foreach (Vector3 p in points) { Input.SetMouse(true, p); Step(); }
        // Releases at the last point, then runs one frame so the release is handled.
        Input.SetMouse(false, points[points.Length - 1]);
        Step();
    }
}
