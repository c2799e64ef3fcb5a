/*
 * Drives the level 2 cleaning and design tools, and the level 5 outfit swap, through scripted
 * drags, trigger messages and timed frames, then checks what each one leaves in the scene. Each
 * test builds its own objects with the helpers at the bottom: Tool<T> makes a draggable tool, Spot
 * and Tagged make tagged colliders, and Duster and Disk add the parts that several tests reuse.
 * The popup tests first give Prefab a lambda that fills the panel's fields under a resource path.
 * Open then drops the tool on its target and returns the panel that came up.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class Level2ToolTests : GameTest
{
    [Fact] // L2-4: rubbing the duster over every DirtWall spot clears them and fires OnTriggerDone.
    public void DusterClearsEverySpotThenDone()
    {
        CollisionTriggerTool tool = Tool<CollisionTriggerTool>();
        ToolDuster duster = Duster(tool, 2);
        // done[0] is read as the number of times OnTriggerDone has fired.
        int[] done = Count(duster.OnTriggerDone);
        SpriteRenderer[] spots = { Spot("DirtWall", tool), Spot("DirtWall", tool) };
        // Lets the tip loop run for 0.7 s before hiding it, so the check below shows that showing
        // it again puts the Tip back at zero instead of leaving it mid-loop.
        duster.ShowTargetTip(tool);
        Run(0.7f);
        duster.HideTargetTip();
        duster.ShowTargetTip(tool);     // the tip's loop starts again from its rest position
        Assert.Equal(Vector3.zero, spots[0].transform.Find("Tip").localPosition);

        // Four strokes per spot, each half a second apart inside Rub; with a total of two, both
        // spots must be cleared for the single done below.
        foreach (SpriteRenderer spot in spots) Rub(tool, spot, 4);

        Assert.Equal(1, done[0]);
        // A cleared spot ends fully transparent and without its BoxCollider2D.
        Assert.All(spots, s => { Assert.Equal(0f, s.color.a); Assert.Null(s.GetComponent<BoxCollider2D>()); });
        // After both spots the tool's Image shows _states[4], the last of the five sprites Duster
        // made.
        Assert.Same(duster._states[4], tool.GetComponentInChildren<Image>().sprite);
        NoErrors();
    }

    [Theory] // L2-4: another tag, a switched-off (fading) collider or a clear spot: nothing fades or counts.
    [InlineData("tag")]
    [InlineData("off")]
    [InlineData("clear")]
    public void DusterIgnoresWhatIsNoDirt(string c)
    {
        CollisionTriggerTool tool = Tool<CollisionTriggerTool>();
        ToolDuster duster = Duster(tool, 1);
        int[] done = Count(duster.OnTriggerDone);
        // Only the tag case uses DirtWindow, and only the clear case starts at alpha 0; the others
        // are DirtWall spots at full alpha.
        SpriteRenderer spot = Spot(c == "tag" ? "DirtWindow" : "DirtWall", tool, c == "clear" ? 0f : 1f);
        // Only the off case switches the collider off before the tool touches it.
        spot.GetComponent<Collider2D>().enabled = c != "off";

        // Both the trigger message and a direct OnDirtTrigger call are tried, and neither may fade
        // or count the spot.
        tool.gameObject.SendMessage("OnTriggerEnter2D", spot.GetComponent<Collider2D>());
        duster.OnDirtTrigger(tool);
        Run(1f);

        // The alpha stays where it started: 0 for clear, 1 for the other two cases.
        Assert.Equal(c == "clear" ? 0f : 1f, spot.color.a);
        Assert.NotNull(spot.GetComponent<BoxCollider2D>());
        Assert.Equal(0, done[0]);
        NoErrors();
    }

    [Fact] // L2-5: spray the window until the water is opaque, the bottle becomes a mop, mop the dirt: done.
    public void CleanSpraysThenMopsThenDone()
    {
        CollisionTriggerTool tool = Tool<CollisionTriggerTool>();
        // Wires ToolClean by hand: the mop starts hidden under the tool with a TriggerPos child,
        // and the tool's events are routed to the cleaner.
        ToolClean clean = tool.gameObject.AddComponent<ToolClean>();
        clean._toolMop = Make<Image>("Mop", tool).rectTransform;
        Rect("TriggerPos", clean._toolMop);
        clean._toolMop.gameObject.SetActive(false);
        clean._tool = tool;
        // Two, the dirt spot and the water window that the mop phase wipes.
        clean._totalDirt = 2;
        clean._water = Spot("WaterWindow", tool);
        SpriteRenderer dirt = Spot("DirtWindow", tool);
        // The three tool events a scene would route to ToolClean: each trigger, the end of a drag
        // and the start of one.
        tool.OnTrigger.AddListener(clean.OnDirtTrigger);
        tool.OnToolEnd.AddListener(clean.CheckWaterDone);
        tool.OnToolStart.AddListener(clean.StopMopTipAnim);
        int[] done = Count(clean.OnTriggerDone);
        // One frame so the new components start before the first drag.
        Step();

        Rub(tool, dirt, 4);     // dirt waits for the water
        Assert.Equal(1f, dirt.color.a);
        // Rubbing the water window is the spray phase; the 2 s that follow let the swap to the mop
        // finish.
        Rub(tool, clean._water, 4);
        Run(2f);
        // The tool's UGUIDrag now moves the mop instead of the tool's own image.
        Assert.Same(clean._toolMop, tool.GetComponent<UGUIDrag>()._dragTarget);
        Assert.True(clean._toolMop.gameObject.activeSelf);
        Rub(tool, dirt, 4);
        Rub(tool, clean._water, 4);     // the opaque window is wiped too

        // One done after both spots are wiped in the mop phase, with the dirt and the water both
        // at alpha 0.
        Assert.Equal(1, done[0]);
        Assert.Equal(0f, dirt.color.a);
        Assert.Equal(0f, clean._water.color.a);
        Assert.Null(dirt.GetComponent<BoxCollider2D>());
        NoErrors();
    }

    [Fact] // L2-6: drop the paint tool on the wall; paint a colour, pick a pattern, add a decoration, close.
    public void PaintPanelPaintsThenSavesWallAndIsDone()
    {
        // The lambda fills the fields the paint panel reads, before the tool is dropped and the
        // panel comes up.
        Prefab<Level2PaintColorCanvasController>("Level2/DesignPaint/Level2PaintCanvas", p =>
        {
            p._wall = Rect("Wall", p);
            // The base painter is also the colour ScribbleTool's only painter, so strokes land on
            // it.
            p._colorPainter = Make<RenderTexturePainter>("Base", p._wall);
            p._base = p._colorPainter.transform;
            p._cover = Make<SpriteRenderer>("Cover", p._wall).transform;
            // Cover and both item prefabs start on the Popup layer; the check after closing
            // expects every renderer under the wall back on Default.
            p._cover.GetComponent<SpriteRenderer>().sortingLayerName = "Popup";
            p._mask = Rect("Mask", p._wall);
            p._arrayColor = new[] { new Color(1f, 0f, 0f, 1f), new Color(0f, 0f, 1f, 1f) };
            p._itemContainerColor = Rect("Colors", p);
            p._itemContainerPattern = Rect("Patterns", p);
            p._itemContainerDecoration = Rect("Decorations", p);
            // Patterns and decorations format their index into the same path.
            p._formatImgPattern = p._formatImgDecoration = "Level2/DesignPaint/Art/Decoration/{0}.png";
            p._patternItemPrefab = Prefab<SpriteRenderer>("PatternItem", r => r.sortingLayerName = "Popup").gameObject;
            p._decorationItemPrefab = Prefab<SpriteRenderer>("DecorationItem", r => r.sortingLayerName = "Popup").gameObject;
            p._colorTool = Make<ScribbleTool>("ColorTool", p);
            p._colorTool._arrayPainter = new[] { p._colorPainter };
        });
        ToolPaint tool = Tool<ToolPaint>();
        // The paint target needs a collider: Open drops the tool onto it and expects it to be
        // switched off.
        tool._target = Make<BoxCollider2D>("PaintTarget").transform;
        int[] done = Count(tool.OnTriggerDone);

        Level2PaintColorCanvasController panel = Open<Level2PaintColorCanvasController>(tool, tool._target);
        // The index is counted from one: ChangeColor(2) selects _arrayColor[1], the blue the
        // stamps are checked against, and 3 lies past the two colours.
        panel.ChangeColor(2);
        panel.ChangeColor(3);   // out of range: kept
        // A pressed pointer moved from (100, 100) to (140, 120) over two frames, then released,
        // paints one stroke in the chosen colour.
        Input.SetMouse(true, new Vector3(100, 100));
        Step();
        Input.SetMouse(true, new Vector3(140, 120));
        Step();
        Input.SetMouse(false, new Vector3(140, 120));
        panel.ShowPatternBar();
        panel.ChangePattern(1);
        panel.ChangePattern(2);
        panel.ShowDecorationBar();
        panel.AddDecoration(3);
        // Two pattern picks and one decoration leave two children under the mask, so the second
        // pattern replaces the first instead of adding to it.
        Assert.Equal(2, panel._mask.childCount);
        panel.Close();
        Step();

        // Unity's overloaded == reports the destroyed panel as null, while its managed fields stay
        // readable for the checks below.
        Assert.True(panel == null);
        Assert.Same(tool._target, panel._wall.parent);
        // The saved wall keeps this scale under the target.
        Assert.Equal(new Vector3(0.75f, 0.75f, 1f), panel._wall.localScale);
        Assert.NotEmpty(panel._colorPainter.Stamps);
        Assert.All(panel._colorPainter.Stamps, st => Assert.Equal(panel._arrayColor[1], st.color));
        Assert.All(panel._wall.GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal("Default", r.sortingLayerName));
        Assert.All(panel._mask.GetComponentsInChildren<SpriteRenderer>(), r => Assert.NotNull(r.sprite));
        Assert.Equal(1, done[0]);
        // Closing turns the target collider back on and lets the tool be dragged again.
        Assert.True(tool._target.GetComponent<Collider2D>().enabled);
        Assert.True(tool.GetComponent<UGUIDrag>().IsCanDrag);
        NoErrors();
    }

    [Fact] // L2-7: drop the disk tool on the plate; drag the four pieces onto their slots; the panel closes done.
    public void PuzzleFillsFourSlotsThenClosesDone()
    {
        ToolDisk tool = Disk();
        int[] done = Count(tool.OnTriggerDone);

        // The panel gets 2 s of frames before the first piece is dropped.
        Level2PuzzleCanvasController panel = Open<Level2PuzzleCanvasController>(tool, tool._target);
        Run(2f);
        for (int i = 0; i < 4; i++)
        {
            // Each piece is dropped on the collider of its own slot, the one Disk wired to the
            // matching OnFillWhole handler.
            Drop(panel._arrayItem[i].GetComponent<CollisionTriggerTool>(), panel._arrayWhole[i].GetComponent<Collider2D>());
            Run(1.5f);
            // After the fourth piece the panel has closed, so the per-piece checks stop at three.
            if (i == 3) break;
            // Progress grows by a quarter per piece: 0.25, 0.5, then 0.75 after the third.
            Assert.Equal((i + 1) / 4f, panel._progress.fillAmount);
            // The filled slot's hidden SpriteRenderer is switched on.
            Assert.True(panel._arrayWhole[i].enabled);
            Assert.NotNull(panel._doneIndex.sprite);
        }

        Assert.True(panel == null);
        // The plate, which Disk made hidden, is shown once the puzzle is done.
        Assert.True(tool._target.enabled);
        Assert.Equal(1, done[0]);
        Assert.True(tool._target.GetComponent<Collider2D>().enabled);
        NoErrors();
    }

    [Fact] // L2-7: a piece dropped off the slots stays; the tool is locked while open; closed undone, nothing is reported.
    public void PuzzleClosedUndoneReportsNothing()
    {
        ToolDisk tool = Disk();
        int[] done = Count(tool.OnTriggerDone);
        Level2PuzzleCanvasController panel = Open<Level2PuzzleCanvasController>(tool, tool._target);
        Run(2f);

        // A null collider drops the piece on nothing.
        Drop(panel._arrayItem[0].GetComponent<CollisionTriggerTool>(), null);
        Run(1.5f);
        Assert.Equal(0f, panel._progress.fillAmount);
        Assert.True(panel._arrayItem[0].GetComponent<UGUIDrag>().IsCanDrag);
        // While the panel is open, the disk tool itself cannot be dragged.
        Assert.False(tool.GetComponent<UGUIDrag>().IsCanDrag);
        panel.Close();
        Step();

        Assert.True(panel == null);
        Assert.Equal(0, done[0]);
        // Closed undone, the plate stays hidden even though its collider is back on.
        Assert.False(tool._target.enabled);
        Assert.True(tool._target.GetComponent<Collider2D>().enabled);
        Assert.True(tool.GetComponent<UGUIDrag>().IsCanDrag);
        NoErrors();
    }

    [Fact] // L2-8: drop the coffee tool; beans, then water, switch on, switch off: the cup fills, the panel closes done.
    public void CoffeeInStepOrderThenClosesDone()
    {
        Prefab<Level2CoffeeCanvasController>("Level2/DesignCoffee/Level2CoffeeCanvas", p =>
        {
            // Each string names a new RectTransform under the panel and is passed to Set with it
            // as the field name.
            foreach (string f in new[] { "_cup", "_posBeanBag", "_posBottle", "_posWaterGlass", "_posSwitch", "_triggerPosBox", "_triggerPosGlass", "_beanBag", "_waterGlass" })
                Set(p, f, Rect(f, p));
            p._bottle = Make<BoxCollider2D>("Bottle", p).transform;
            p._bottleCap = Rect("Cap", p._bottle);
            p._bottleBean = Make<SpriteRenderer>("Bean", p._bottle);
            p._bottleWater = Rect("Water", p._bottle);
            Make<SpriteRenderer>("Before", p._bottleWater);
            Make<SpriteRenderer>("After", p._bottleWater);
            // The bag's Bean image and glass states 2 to 4 start hidden, so State1 is the only one
            // shown.
            Make<Image>("Bean", p._beanBag).enabled = false;
            for (int i = 1; i <= 4; i++) Make<Image>("State" + i, p._waterGlass).enabled = i == 1;
            // Bean bag and water glass are both draggable tools whose only trigger collider is the
            // bottle.
            foreach (RectTransform item in new[] { p._beanBag, p._waterGlass })
            {
                item.gameObject.AddComponent<UGUIDrag>();
                item.gameObject.AddComponent<CollisionTriggerTool>()._colliders.Add(p._bottle.GetComponent<Collider2D>());
            }
            // Beans and water reach the panel through separate handlers.
            p._beanBag.GetComponent<CollisionTriggerTool>().OnTrigger.AddListener(p.OnTriggerBeanBag);
            p._waterGlass.GetComponent<CollisionTriggerTool>().OnTrigger.AddListener(p.OnTriggerWaterGlass);
            // Value changes on the switch go to OnSwitch; the clicks below drive it through
            // OnPointerClick.
            p._switch = Make<Toggle>("Switch", p);
            p._switch.onValueChanged.AddListener(p.OnSwitch);
            p._flush = Make<Image>("Flush", p);
            p._coffee = Make<Image>("Coffee", p);
            // The coffee starts empty.
            p._coffee.fillAmount = 0f;
            p._tipFinger = Make<Image>("TipFinger", p);
        });
        ToolCoffee tool = Tool<ToolCoffee>();
        tool._target = Make<BoxCollider2D>("Machine").transform;
        // The cup is hidden while the panel is open and shown once the coffee is done.
        tool._cup = Make<SpriteRenderer>("Cup");
        int[] done = Count(tool.OnTriggerDone);

        Level2CoffeeCanvasController panel = Open<Level2CoffeeCanvasController>(tool, tool._target);
        Assert.False(tool._cup.enabled);
        Collider2D bottle = panel._bottle.GetComponent<Collider2D>();
        panel._switch.OnPointerClick(Touch(0, 0));      // not before the water
        Assert.False(panel._switch.isOn);
        // Beans go in first, then 5 s pass before the water glass is dropped on the same bottle.
        Drop(panel._beanBag.GetComponent<CollisionTriggerTool>(), bottle);
        Run(5f);
        Drop(panel._waterGlass.GetComponent<CollisionTriggerTool>(), bottle);
        Run(2.5f);
        // The first click turns the switch on; the second, right after it, is ignored, so isOn
        // stays true.
        panel._switch.OnPointerClick(Touch(0, 0));
        panel._switch.OnPointerClick(Touch(0, 0));      // locked while brewing
        Assert.True(panel._switch.isOn);
        Run(3.5f);
        // After 3.5 s of brewing, a click switches it off, and 3 s later the panel has closed.
        panel._switch.OnPointerClick(Touch(0, 0));
        Run(3f);

        Assert.True(panel == null);
        Assert.True(tool._cup.enabled);
        Assert.Equal(1, done[0]);
        Assert.True(tool._target.GetComponent<Collider2D>().enabled);
        NoErrors();
    }

    [Fact] // L5-10: drag the outfit onto the body and the shoes onto the feet; each swaps, goes home, reports done.
    public void Level5ClothAndShoeChangeByDrag()
    {
        // Wires a level 5 view by hand: the old outfit shown, the new outfit and the shoes hidden,
        // and a particle system whose plays are counted.
        Level5ViewController view = Make<Level5ViewController>();
        view._clothBefore = Make<SpriteRenderer>("ClothBefore", view);
        view._clothAfter = Make<SpriteRenderer>("ClothAfter", view);
        view._shoe = Make<SpriteRenderer>("Shoe", view);
        view._clothAfter.enabled = view._shoe.enabled = false;
        view._changeParticle = Make<Particle2DSystem>("Particle", view);
        int[] cloth = Count(view.OnDoneChangeCloth), shoe = Count(view.OnDoneChangeShoe);
        // The body collider is tagged Cloth and the feet collider Shoe; each drop handler acts
        // only on its own tag.
        Collider2D body = Tagged("Cloth"), feet = Tagged("Shoe");
        CollisionTriggerTool outfit = Tool<CollisionTriggerTool>(), shoes = Tool<CollisionTriggerTool>();
        outfit.OnDrop.AddListener(view.OnChangeCloth);
        shoes.OnDrop.AddListener(view.OnChangeShoe);
        // The outfit's dragged image and its place before any drag, both checked again at the end.
        RectTransform item = outfit.GetComponent<UGUIDrag>()._dragTarget;
        Vector3 home = item.localPosition;

        Drop(shoes, body);      // the wrong place: back home, nothing changes
        Run(1f);
        // The outfit and the shoes each land on their own target within the same run of frames.
        Drop(outfit, body);
        Drop(shoes, feet);
        Run(2f);

        // The old outfit is destroyed, the new outfit and the shoes are shown, and the particle
        // plays once per change.
        Assert.True(view._clothBefore == null);
        Assert.True(view._clothAfter.enabled && view._shoe.enabled);
        Assert.Equal(2, view._changeParticle.PlayCount);
        Assert.Equal(1, cloth[0]);
        Assert.Equal(1, shoe[0]);
        // Both targets lose their colliders.
        Assert.True(body.GetComponent<BoxCollider2D>() == null && feet.GetComponent<BoxCollider2D>() == null);
        Assert.Equal(home, item.localPosition);
        Assert.Equal(Vector3.one, item.localScale);
        // The dragged outfit is back home at full scale and cannot be dragged again.
        Assert.False(outfit.GetComponent<UGUIDrag>().IsCanDrag);
        NoErrors();
    }

    // The disk tool on a hidden plate, and the puzzle prefab: four pieces, each dragging a child onto its slot.
    private static ToolDisk Disk()
    {
        Prefab<Level2PuzzleCanvasController>("Level2/DesignPuzzle/Level2PuzzleCanvas", p =>
        {
            p._progress = Make<Image>("Progress", p);
            p._progress.fillAmount = 0f;
            p._doneIndex = Make<Image>("DoneIndex", p);
            p._putInParticle = Make<Particle2DUGUI>("PutIn", p);
            p._arrayWhole = new SpriteRenderer[4];
            p._arrayItem = new Image[4];
            p._arrayTargetPos = new RectTransform[4];
            // OnFillWhole1 to OnFillWhole4 line up with pieces 0 to 3, each fired by that piece's
            // drop.
            UnityAction<CollisionTriggerTool>[] fill = { p.OnFillWhole1, p.OnFillWhole2, p.OnFillWhole3, p.OnFillWhole4 };
            for (int i = 0; i < 4; i++)
            {
                p._arrayWhole[i] = Make<SpriteRenderer>("Whole" + i, p);
                p._arrayWhole[i].enabled = false;
                p._arrayTargetPos[i] = Rect("Pos" + i, p);
                p._arrayItem[i] = Make<Image>("Item" + i, p);
                UGUIDrag drag = p._arrayItem[i].gameObject.AddComponent<UGUIDrag>();
                // The piece's UGUIDrag moves a child Image, and the piece's only trigger collider
                // is its matching slot.
                drag._dragTarget = Make<Image>("Piece", drag).rectTransform;
                CollisionTriggerTool piece = drag.gameObject.AddComponent<CollisionTriggerTool>();
                // Slot colliders sit on the hidden Whole renderers, so a piece triggers on its
                // slot while the slot is not yet shown.
                piece._colliders.Add(p._arrayWhole[i].gameObject.AddComponent<BoxCollider2D>());
                piece.OnDrop.AddListener(fill[i]);
            }
        });
        ToolDisk tool = Tool<ToolDisk>();
        // The plate starts hidden but carries a collider for the tool to be dropped on.
        tool._target = Make<SpriteRenderer>("Plate");
        tool._target.enabled = false;
        tool._target.gameObject.AddComponent<BoxCollider2D>();
        return tool;
    }

    // Drops a popup tool on its target: the target's collider goes off and the panel starts.
    private static T Open<T>(BaseTriggerPopupTool tool, Component target) where T : BaseDesignPanel
    {
        Drop(tool, target.GetComponent<Collider2D>());
        // One frame for the panel to come up before it is looked for.
        Step();
        Assert.False(target.GetComponent<Collider2D>().enabled);
        // Returns the first panel of type T in the scene, or null if none came up.
        return Object.FindObjectOfType<T>();
    }

    // Drag the tool onto a target collider (none: onto nothing) and release it there.
    // One drag of the tool over a spot: enter, strokes half a second apart, release, leave.
    private static void Rub(CollisionTriggerTool tool, SpriteRenderer spot, int strokes)
    {
        UGUIDrag drag = tool.GetComponent<UGUIDrag>();
        drag.OnBeginDrag(Touch(0, 0));
        // The trigger enter is sent by message, after the drag has begun.
        tool.gameObject.SendMessage("OnTriggerEnter2D", spot.GetComponent<Collider2D>());
        // Each stroke waits half a second before moving, so with four strokes the tool stays on
        // the spot 2.5 s from enter to release.
        for (int i = 0; i < strokes; i++) { Run(0.5f); drag.OnDrag(Touch(i, 0)); }
        Run(0.5f);
        drag.OnEndDrag(Touch(0, 0));
        tool.gameObject.SendMessage("OnTriggerExit2D", spot.GetComponent<Collider2D>());
        // Half a second more runs after the exit, before the next Rub starts.
        Run(0.5f);
    }

    // A dragged tool as in a scene: UGUIDrag moving a child Image, then the tool T that listens to it.
    private static T Tool<T>() where T : CollisionTriggerTool
    {
        UGUIDrag drag = Make<UGUIDrag>("Tool");
        drag._dragTarget = Make<Image>("Image", drag).rectTransform;
        return drag.gameObject.AddComponent<T>();
    }

    private static ToolDuster Duster(CollisionTriggerTool tool, int total)
    {
        // _states gets five 1×1 sprites; only which one the tool shows is checked.
        ToolDuster duster = tool.gameObject.AddComponent<ToolDuster>();
        duster._totalDirt = total;
        duster._states = new Sprite[5];
        for (int i = 0; i < 5; i++) duster._states[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        // OnTrigger is routed to the duster as a scene would route it.
        tool.OnTrigger.AddListener(duster.OnDirtTrigger);
        return duster;
    }

    // A target spot with tag, SpriteRenderer, BoxCollider2D and a Tip, listed in the tool's colliders.
    private static SpriteRenderer Spot(string tag, CollisionTriggerTool tool, float alpha = 1f)
    {
        // The object is named after its tag, and alpha sets how clean it starts, 0 meaning already
        // clear.
        SpriteRenderer spot = Make<SpriteRenderer>(tag);
        spot.gameObject.tag = tag;
        spot.color = new Color(1f, 1f, 1f, alpha);
        // The collider also joins the tool's _colliders list.
        tool._colliders.Add(spot.gameObject.AddComponent<BoxCollider2D>());
        // The Tip child is what the tip check reads.
        Make<SpriteRenderer>("Tip", spot);
        return spot;
    }

    private static Collider2D Tagged(string tag)
    {
        // A bare collider named and tagged with tag, for use as a drop target.
        BoxCollider2D c = Make<BoxCollider2D>(tag);
        c.gameObject.tag = tag;
        return c;
    }
}
