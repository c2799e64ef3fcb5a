/*
 * Drives the level 5 face and body tools through scripted drags, trigger messages, pointer state
 * and timed frames, then checks the scene they leave. Builders such as CombScene, ForcepsScene and
 * PimpleScene wire a tool's events to its handler component the way a scene would. Gesture helpers
 * such as Comb, Pluck, OpenPopup and Stroke then play the input. Played looks through the
 * AudioSource children of AudioManager.Instance to tell whether a clip was started.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level5ToolTests : GameTest
{
    [Fact] // L5-3: combing the messy hair long enough crossfades it clean and fires done once.
    public void CombHeldOnTheHairCleansItOnce()
    {
        // A one-second target, which the 1.5 s comb below runs past.
        var (tool, comb, hair) = CombScene(1f);
        int done = 0;
        comb.OnTriggerDone.AddListener(() => done++);
        Comb(tool, hair, 1.5f);
        // Reaching the target destroys the hair area; Unity's overloaded == shows that at once.
        Assert.True(hair == null);
        // After 4 s more, done has fired once, and front sprite 4 is shown over a fully
        // transparent sprite 3.
        Run(4f);
        Assert.Equal(1, done);
        Assert.True(comb._arrayHairFront[4].enabled);
        Assert.Equal(0f, comb._arrayHairFront[3].color.a);
        NoErrors();
    }

    [Fact] // L5-3 rules: leaving the area restarts the timer; a wrong tag is ignored.
    public void CombMustStayOnTheHairArea()
    {
        var (tool, comb, hair) = CombScene(1f);
        // Two 0.7 s combs with an exit between them: each stays under the 1 s target on its own,
        // so the area survives only if leaving resets the timer.
        Comb(tool, hair, 0.7f);
        tool.gameObject.SendMessage("OnTriggerExit2D", hair);
        Comb(tool, hair, 0.7f);
        Assert.True(hair != null);
        // Once untagged, even 2 s of combing, past the target, leaves the area in place.
        hair.tag = "Untagged";
        Comb(tool, hair, 2f);
        Assert.True(hair != null);
        NoErrors();
    }

    [Fact] // L5-3 mended slip: strands fall across the area's width, not all at x = 0.
    public void FallingStrandsSpreadAcrossTheHairArea()
    {
        // A 100 s target keeps the hair from finishing while strands fall.
        var (tool, comb, hair) = CombScene(100f);
        var xs = new List<float>();
        tool._drag.OnBeginDrag(Touch(0, 0));
        tool.gameObject.SendMessage("OnTriggerEnter2D", hair);
        for (int i = 0; i < 4; i++)
        {
            // Four moves 0.9 s apart; after each, the newest child of the hair area is read as the
            // latest strand and its local x is recorded.
            Run(0.9f);
            tool._drag.OnDrag(Touch(i, 0));
            xs.Add(hair.transform.GetChild(hair.transform.childCount - 1).localPosition.x);
        }
        // Every x lies within ±1, and at least two of them differ.
        Assert.All(xs, x => Assert.InRange(x, -1f, 1f));
        Assert.True(xs.Distinct().Count() > 1);
        NoErrors();
    }

    [Fact] // L5-4: each stray hair picked with the forceps and dropped on the plate; the last ends the mission.
    public void ForcepsPutEveryHairOnThePlate()
    {
        // Two to pick, though ForcepsScene builds three hairs, so the mission ends by count, with
        // one hair left.
        var (tool, forceps, hairs, plate) = ForcepsScene(2);
        int done = 0;
        forceps.OnMissionDone.AddListener(() => done++);
        Pluck(tool, hairs[0], plate);
        // A plucked hair ends up parented to the plate.
        Assert.Equal(plate.transform, hairs[0].transform.parent);
        Assert.Equal(0, done);
        Pluck(tool, hairs[1], plate);
        Assert.Equal(1, done);
        // The last pluck ends the mission, and the plate is destroyed.
        Assert.True(plate == null);
        NoErrors();
    }

    [Fact] // L5-4 mended slip: a hair let go before the plate can be picked again, so the mission ends.
    public void ForcepsReleasedHairCanBePickedAgain()
    {
        var (tool, forceps, hairs, plate) = ForcepsScene(1);
        int done = 0;
        forceps.OnMissionDone.AddListener(() => done++);
        tool._drag.OnBeginDrag(Touch(0, 0));
        // The hair is picked up, which shows as its object going inactive, then let go before any
        // plate is touched.
        tool.gameObject.SendMessage("OnTriggerEnter2D", hairs[0]);
        Run(1f);
        Assert.False(hairs[0].gameObject.activeSelf);
        tool._drag.OnEndDrag(Touch(0, 0));
        Run(1f);
        // One second after the release, the hair is back with both object and collider on.
        Assert.True(hairs[0].gameObject.activeSelf && hairs[0].enabled);
        Pluck(tool, hairs[0], plate);
        Assert.Equal(1, done);
        NoErrors();
    }

    [Fact] // L5-5: the tool dropped on a pimple zooms in; tapping pops it, closes and plays all-done.
    public void PimplePoppedInTheMagnifier()
    {
        var (tool, pimple) = PimpleScene();
        int done = 0;
        tool.OnTriggerDone.AddListener(() => done++);
        // Opening locks dragging, shows the magnifier and applies the PimplePosData values: model
        // scale 3 and mask position (1, 2, 0).
        OpenPopup(tool, pimple);
        Assert.False(tool._drag.IsCanDrag);
        Assert.True(tool._amplifier.activeSelf);
        Assert.Equal(3f, tool._model.localScale.x);
        Assert.Equal(new Vector3(1f, 2f, 0f), tool._mask.localPosition);
        tool.OnClickPimple();
        // The second click does not pop again: only one AudioSource holds the pop clip at the end.
        tool.OnClickPimple();
        Run(2f);
        Assert.True(pimple == null);
        Assert.False(tool._amplifier.activeSelf);
        // After closing, the model is back at scale 1 and the tool can be dragged again.
        Assert.Equal(1f, tool._model.localScale.x);
        Assert.True(tool._drag.IsCanDrag);
        Assert.Equal(1, done);
        Assert.True(Played(tool._voAllDone));
        Assert.Single(AudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.clip == tool._voPimplePop);
        NoErrors();
    }

    [Fact] // L5-5 rule: closing without popping keeps the pimple for another go.
    public void PimpleClosedWithoutPopStays()
    {
        var (tool, pimple) = PimpleScene();
        OpenPopup(tool, pimple);
        // Closing without a pop keeps the pimple and its collider, and no all-done clip plays.
        tool.OnClickClose();
        Run(1f);
        Assert.True(pimple != null && pimple.enabled);
        Assert.False(tool._amplifier.activeSelf);
        Assert.True(tool._drag.IsCanDrag);
        Assert.False(Played(tool._voAllDone));
        NoErrors();
    }

    [Fact] // L5-6: each wrinkle touched becomes a fading cream blob; the last one ends the mission.
    public void CreamCoversEveryWrinkle()
    {
        RectTransform face = Rect("face");
        // Two wrinkles to cover: an untagged area at x 0 and wrinkles at x 1 and 2 all sit under
        // face.
        var tool = DragTool<CollisionTriggerTool>();
        var cream = Make<ToolCream>();
        cream._totalWrinkle = 2;
        cream._prefabCream = Make<SpriteRenderer>("cream").gameObject;
        tool.OnTrigger.AddListener(cream.OnAreaTrigger);
        int done = 0;
        cream.OnMissionDone.AddListener(() => done++);
        var other = Area("Untagged", face, 0f);
        var wrinkles = new[] { Area("Wrinkle", face, 1f), Area("Wrinkle", face, 2f) };
        Step();
        tool._drag.OnBeginDrag(Touch(0, 0));
        tool.gameObject.SendMessage("OnTriggerEnter2D", other);
        // The untagged area adds nothing, so face still holds just its three areas.
        Assert.Equal(3, face.childCount);
        foreach (var w in wrinkles) tool.gameObject.SendMessage("OnTriggerEnter2D", w);
        // One drag move, then 0.5 s, is enough for both wrinkles to count and the mission to end.
        tool._drag.OnDrag(Touch(3, 0));
        Run(0.5f);
        Assert.Equal(1, done);
        // The first three children of face sit at x 0, 1 and 2, where the areas were placed.
        Assert.Equal(new[] { 0f, 1f, 2f }, Enumerable.Range(0, 3).Select(i => face.GetChild(i).localPosition.x));
        Run(2f);
        // After 2 s more, only one child is left under face.
        Assert.Equal(1, face.childCount);
        NoErrors();
    }

    [Fact] // L5-7: rubbing the foam fills bubbles, the soap swaps in the mop, wiping clears them: clean done.
    public void SoapFoamThenMopWipesItAway()
    {
        RectTransform bench = Rect("bench");
        var bubbles = Rect("bubbles", bench);
        var foam = DragTool<BubbleTool>(bench);
        // Four check points 100 px apart in one row, on a 100×100 grid, with a target of half of
        // them.
        foam._checkData = new ScribbleCheckData { _gridSize = new Vector2(100f, 100f) };
        for (int i = 1; i <= 4; i++) foam._checkData._listCheckPoint.Add(new Vector2(i * 100f, 0f));
        foam._bubblePrefab = Rect("bubble");
        foam._bubbleContainer = bubbles;
        foam._checkerTargetPercentage = 0.5f;
        var mop = DragTool<BubbleCleanTool>(bench);
        mop._bubbleTools = new[] { foam };
        // The mop clears foam bubbles within a 50 px radius and stamps on its painter.
        mop._cleanRadius = 50f;
        var painter = Make<RenderTexturePainter>();
        mop._painterCanvas = new[] { painter };
        // The mop starts hidden, and ToolSoap swaps it in once the foam is done.
        mop.gameObject.SetActive(false);
        var soap = Make<ToolSoap>();
        soap._toolFoam = (RectTransform)foam.transform;
        soap._toolMop = (RectTransform)mop.transform;
        var fills = new List<float>();
        // fills records every checker value the foam reports.
        foam.OnPainterCheckerCallback.AddListener(fills.Add);
        foam.OnPainterCheckerCallback.AddListener(soap.OnFillBubbleDone);
        foam.OnToolEnd.AddListener(soap.UpdateTool);
        int cleaned = 0;
        mop.OnCleanDone.AddListener(() => cleaned++);
        Step();

        // Each drag move is matched by a pressed mouse at the same x and a frame, so the checker
        // sees one stroke from 0 to 400.
        foam._drag.OnBeginDrag(Touch(0, 0));
        Input.SetMouse(true, Vector3.zero);
        Step();
        for (int x = 100; x <= 400; x += 100)
        {
            foam._drag.OnDrag(Touch(x, 0));
            Input.SetMouse(true, new Vector3(x, 0f, 0f));
            Step();
        }
        foam._drag.OnEndDrag(Touch(400, 0));
        Input.SetMouse(false, new Vector3(400f, 0f, 0f));
        Run(1f);
        // The checker reports once, with 0.75: three of the four points counted as covered, above
        // the 0.5 target.
        Assert.Equal(new[] { 0.75f }, fills);
        Assert.Equal(4, bubbles.childCount);
        // Ending the drag hides the foam and shows the mop.
        Assert.False(foam.gameObject.activeSelf);
        Assert.True(mop.gameObject.activeSelf);

        mop._drag.OnBeginDrag(Touch(0, 0));
        // Dragging the mop along the same four points clears all four bubbles and leaves four
        // eraser stamps.
        for (int x = 100; x <= 400; x += 100) mop._drag.OnDrag(Touch(x, 0));
        mop._drag.OnEndDrag(Touch(400, 0));
        Run(1f);
        Assert.Equal(1, cleaned);
        Assert.Equal(0, bubbles.childCount);
        Assert.Equal(4, painter.Stamps.Count(s => s.isEraser));
        foam._imageDefault = Make<Image>("FoamImage");
        foam.ResetStatus();     // a tool without a hand resets too
        Run(1f);
        NoErrors();
    }

    [Fact] // L5-8: a click squeezes the bottle (no input meanwhile), then one finger stroke paints lotion and plays the VO.
    public void TanLotionSqueezedThenPainted()
    {
        RectTransform canvas = Rect("canvas");
        var tan = DragTool<TanTool>(canvas);
        tan._bottle = Make<Image>("bottle", canvas);
        tan._bottleSqueeze = Rect("squeeze", canvas).gameObject;
        tan._liquid = Rect("liquid", canvas).gameObject;
        tan._blockLayer = Rect("block", canvas).gameObject;
        var painter = Make<RenderTexturePainter>();
        tan._arrayPainter = new[] { painter };
        // A one-channel clip of 441000 samples at 44100 Hz, ten seconds long.
        tan._voDone = AudioClip.Create("done", 441000, 1, 44100, false);
        tan._finger = Make<Image>("finger", canvas);
        Step();

        // The first click starts the squeeze; a second click one second later, and a stroke, come
        // while the block layer is up, and neither paints anything.
        tan._drag.OnPointerClick(Touch(0, 0));
        Run(1f);
        tan._drag.OnPointerClick(Touch(0, 0));
        Stroke(384f);
        Assert.True(tan._blockLayer.activeSelf);
        Assert.Empty(painter.Stamps);
        // The tan tool stays the current tool during the squeeze.
        Assert.Same(tan, BaseTool._currentTool);

        // After 3 s more, the block layer is gone and the next stroke paints.
        Run(3f);
        Assert.False(tan._blockLayer.activeSelf);
        Stroke(384f);
        Run(1f);
        Assert.NotEmpty(painter.Stamps);
        Assert.True(Played(tan._voDone));
        // Once the lotion is painted, no tool is current and the finger hint is hidden.
        Assert.Null(BaseTool._currentTool);
        Assert.False(tan._finger.gameObject.activeSelf);
        NoErrors();
    }

    // A pressed pointer moved 100 px across the screen, then released.
    private static void Stroke(float x)
    {
        // Three pressed frames at x, x + 50 and x + 100, all at y 500, then a release at x + 100.
        for (int i = 0; i < 3; i++)
        {
            Input.SetMouse(true, new Vector3(x + i * 50f, 500f, 0f));
            Step();
        }
        Input.SetMouse(false, new Vector3(x + 100f, 500f, 0f));
        Step();
    }

    private static T DragTool<T>(Component parent = null) where T : BaseTool
    {
        // The object is named after T and carries the UGUIDrag that T is added beside.
        return Make<UGUIDrag>(typeof(T).Name, parent).gameObject.AddComponent<T>();
    }

    private static BoxCollider2D Area(string tag, Component parent, float x)
    {
        // A collider with the given tag, placed at local x under parent.
        var area = Make<BoxCollider2D>(tag, parent);
        area.tag = tag;
        area.transform.localPosition = new Vector3(x, 0f, 0f);
        return area;
    }

    private static bool Played(AudioClip clip)
    {
        // True if any AudioSource under the AudioManager holds the clip.
        return AudioManager.Instance.GetComponentsInChildren<AudioSource>().Any(s => s.clip == clip);
    }

    private static (CollisionTriggerTool, ToolLevel5Comb, BoxCollider2D) CombScene(float targetTime)
    {
        var tool = DragTool<CollisionTriggerTool>();
        var comb = Make<ToolLevel5Comb>();
        comb._targetTriggerTime = targetTime;
        // Five front and five back hair sprites; the clean test reads front sprites 3 and 4.
        comb._arrayHairFront = Enumerable.Range(0, 5).Select(i => Make<SpriteRenderer>("front" + i)).ToArray();
        comb._arrayHairBack = Enumerable.Range(0, 5).Select(i => Make<SpriteRenderer>("back" + i)).ToArray();
        tool.OnTrigger.AddListener(comb.OnHairAreaTrigger);
        tool.OnTriggerOut.AddListener(comb.OnHairAreaOutTrigger);
        // The hair area is a 4 by 2 MessyHair collider at the origin.
        var hair = Area("MessyHair", null, 0f);
        hair.size = new Vector2(4f, 2f);
        // Registers the Level1 MessyHairFall prefab before the first frame runs.
        Prefab<SpriteRenderer>("Level1/MessyHairFall");
        Step();
        return (tool, comb, hair);
    }

    // Drags the comb onto the hair area and holds it there, moving, for the given time.
    private static void Comb(CollisionTriggerTool tool, Collider2D hair, float seconds)
    {
        tool._drag.OnBeginDrag(Touch(0, 0));
        tool.gameObject.SendMessage("OnTriggerEnter2D", hair);
        // Steps of 0.1 s with a drag move after each, so the comb keeps moving for the whole time.
        for (float t = 0f; t < seconds; t += 0.1f)
        {
            Run(0.1f);
            tool._drag.OnDrag(Touch(t, 0));
        }
    }

    private static (CollisionTriggerTool, ToolForceps, BoxCollider2D[], BoxCollider2D) ForcepsScene(int total)
    {
        var tool = DragTool<CollisionTriggerTool>();
        var forceps = Make<ToolForceps>();
        forceps._totalMessy = total;
        forceps._messyOnTool = Make<Image>("messyOnTool", tool);
        var plate = Area("Plate", null, -7.14f);
        plate.gameObject.AddComponent<SpriteRenderer>();
        forceps._plate = plate.transform;
        // One hair more than total, at x 0, 1, 2 and so on, each tagged MessyEyebrow and given a
        // SpriteRenderer.
        var hairs = Enumerable.Range(0, total + 1).Select(i => Area("MessyEyebrow", null, i)).ToArray();
        foreach (var hair in hairs) hair.gameObject.AddComponent<SpriteRenderer>();
        tool.OnTrigger.AddListener(forceps.OnTriggerArea);
        // Ending a drag calls ReleaseHand; ForcepsReleasedHairCanBePickedAgain checks that path.
        tool.OnToolEnd.AddListener(forceps.ReleaseHand);
        Step();
        return (tool, forceps, hairs, plate);
    }

    // One forceps drag: onto the hair, then onto the plate, then let go.
    private static void Pluck(CollisionTriggerTool tool, Collider2D hair, Collider2D plate)
    {
        tool._drag.OnBeginDrag(Touch(0, 0));
        tool.gameObject.SendMessage("OnTriggerEnter2D", hair);
        // After 1.2 s on the hair, the hair is picked up and its object is inactive.
        Run(1.2f);
        Assert.False(hair.gameObject.activeSelf);
        tool._drag.OnDrag(Touch(5, 5));
        // The plate is entered in the same drag and the tool is let go there; the 2 s that follow
        // let the hair settle on it.
        tool.gameObject.SendMessage("OnTriggerEnter2D", plate);
        tool._drag.OnEndDrag(Touch(5, 5));
        Run(2f);
    }

    private static (ToolPimple, BoxCollider2D) PimpleScene()
    {
        var tool = DragTool<ToolPimple>();
        // One pimple, so a single pop ends the mission.
        tool._totalPimples = 1;
        tool._amplifier = Rect("amplifier").gameObject;
        tool._amplifier.SetActive(false);
        tool._mask = Rect("mask");
        tool._model = Rect("model");
        tool._hand1 = Make<SpriteRenderer>("hand1");
        tool._hand2 = Make<SpriteRenderer>("hand2");
        tool._split = Make<SpriteRenderer>("split");
        tool._voPimplePop = AudioClip.Create("pop", 441000, 1, 44100, false);
        tool._voAllDone = AudioClip.Create("allDone", 441000, 1, 44100, false);
        var pimple = Area("Untagged", null, 0f);
        // PimplePosData gives the magnifier its mask position and the scales for mask and model.
        var data = pimple.gameObject.AddComponent<PimplePosData>();
        data._maskPosition = new Vector3(1f, 2f, 0f);
        data._maskScale = 2f;
        data._modelScale = 3f;
        Step();
        return (tool, pimple);
    }

    private static void OpenPopup(ToolPimple tool, Collider2D pimple)
    {
        tool._drag.OnBeginDrag(Touch(0, 0));
        // Dropped on the pimple, then 2 s for the magnifier to open.
        tool.gameObject.SendMessage("OnTriggerEnter2D", pimple);
        tool._drag.OnEndDrag(Touch(0, 0));
        Run(2f);
    }
}
