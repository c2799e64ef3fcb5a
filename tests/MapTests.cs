/*
 * Exercises the map scene. Each test first resets the static first-map level through reflection,
 * then builds the map hierarchy by hand with BuildMap. It advances frames with Run or Step and
 * checks spot visibility, the character's position, the map layer's zoom and the values left on
 * GameManager. BuildMap only assigns fields, so the map's own start-up does the layout, and every
 * test runs frames before asserting. The first test reaches the map through the loading screen and
 * a registered scene factory; the others build it directly.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapTests : GameTest
{
    /// <summary>
    /// Resets the static to -1 before every test, because a static keeps its value from one test to
    /// the next just as it does across scene loads. Tests that need another starting level set it
    /// again.
    /// </summary>
    public MapTests() => FirstMapLevel(-1);

    [Fact] // J08: the map pops in its spots and the character on MapRoleIndex, then pops the newly unlocked level on.
    public void MapShowsSpotsRoleAndNewlyUnlockedLevel()
    {
        // The map was first entered at level 2 and CurrentLevelIndex is now 3, so level 3 counts
        // as newly unlocked. Its spot is expected to switch from StateOff to StateOn, while level
        // 2 stays off.
        FirstMapLevel(2);
        GameManager.Instance.CurrentLevelIndex = 3;
        GameManager.Instance.MapRoleIndex = 1;
        // The loading screen loads SceneMap by name, so this factory builds the map when that
        // scene is activated. Four seconds cover the load and the pop-in animations.
        SceneManager.RegisterScene("SceneMap", () => BuildMap());
        Object.Instantiate(Resources.Load<Loading>("LoadingCustom"))._nextSceneName = "SceneMap";
        Run(4f);
        SceneMapManager map = Object.FindObjectOfType<SceneMapManager>();
        Transform spots = map._viewController._spots, role = map._viewController._role;
        for (int i = 1; i <= 8; i++) Assert.True(spots.Find("Spot" + i).gameObject.activeSelf);
        Assert.True(role.gameObject.activeSelf);
        // MapRoleIndex 1 is the second spot, which sits at (2, -2) in BuildMap. The expected (2,
        // -1.5) puts the character half a unit above it, matching its start (1, -0.5) above Spot1.
        Assert.Equal(new Vector3(2f, -1.5f, 0f), role.localPosition);
        Assert.True(State(spots, 3, "StateOn") && !State(spots, 3, "StateOff"));
        Assert.False(State(spots, 2, "StateOn"));
        // Entry 0 is level 1's hotspot. Its Image is expected fully transparent, so it catches
        // clicks without drawing anything.
        Assert.Equal(0f, map._listEntry[0].GetComponent<Image>().color.a);
        // _arrayUIBtn holds only the shop button, so this checks that the canvas buttons were
        // shown.
        Assert.True(map._canvasController._arrayUIBtn[0].activeSelf);
        Assert.False(map.IsBlocked);
        NoErrors();
    }

    [Fact] // J08 (mended slip): after level 8 CurrentLevelIndex is 9, past the 8 spots; the map still shows them all.
    public void MapAfterLastLevelShowsSpotsWithoutError()
    {
        FirstMapLevel(8);
        GameManager.Instance.PassLevelIndex = 8;
        // Index 9 points past the eight spots BuildMap creates, so the test passes only if the map
        // copes with it.
        GameManager.Instance.CurrentLevelIndex = 9;
        // Index 7 is Spot8, the last spot.
        GameManager.Instance.MapRoleIndex = 7;
        SceneMapManager map = BuildMap();
        Run(4f);
        Assert.True(map._viewController._spots.Find("Spot8").gameObject.activeSelf);
        Assert.True(map._viewController._role.gameObject.activeSelf);
        NoErrors();
    }

    [Fact] // J09: a level hotspot walks the character there, zooms in (clamped to the background) and loads the level.
    public void HotspotWalksZoomsAndLoadsLevel()
    {
        bool level3 = false;
        SceneManager.RegisterScene("SceneLevel3", () => level3 = true);
        GameManager.IsFromMap = false;
        SceneMapManager map = BuildMap();
        Run(3f);
        MapBtnArea entry = map._listEntry[2];
        // Overrides level 3's walk target so the zoom and walk results below can be traced.
        entry._toPos = new Vector2(3f, -4f);
        entry.OnPointerClick(Touch(0f, 0f));
        Step();
        // This click on level 8 comes one frame into the walk and must be ignored. The asserts
        // below still expect level 3 to load and MapRoleIndex to be 2.
        map._listEntry[7].OnPointerClick(Touch(0f, 0f)); // blocked while walking
        Run(2.4f);
        // At scale 1.5 the layer offset is (-1.92, 2.56). That is much nearer the origin than the
        // walk target (3, -4), which is the clamp to the background at work.
        Assert.Equal(new Vector3(-1.92f, 2.56f, 0f), map._mapLayer.transform.localPosition);
        Assert.Equal(1.5f, map._mapLayer.transform.localScale.x);
        // The character ends half a unit above the walk target (3, -4), the same offset it keeps
        // above each spot.
        Assert.Equal(new Vector3(3f, -2.5f, 0f), map._viewController._role.localPosition);
        // IsFromMap was set false above, so seeing it true after the level loads proves the map
        // set it.
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SceneLevel3", 3f));
        Assert.True(level3 && GameManager.IsFromMap);
        // Entry 2 is level 3, so index 2 and the overridden target are what the map records on
        // GameManager.
        Assert.Equal(2, GameManager.Instance.MapRoleIndex);
        Assert.Equal(new Vector2(3f, -4f), GameManager.Instance.FromLevelPos);
        NoErrors();
    }

    [Fact] // J09: the SHOP entry skips the walk, opens the full shop and zooms back out, taking clicks again.
    public void ShopEntryOpensShopAndZoomsBack()
    {
        SceneMapManager map = BuildMap();
        Run(3f);
        // Entry 8 is the one BuildMap typed as SHOP.
        map._listEntry[8].OnPointerClick(Touch(0f, 0f));
        Run(4f);
        Assert.True(Object.FindObjectOfType<ShopController>().IsFullShop);
        // After the shop opens, the layer is back at scale 1 and the origin. The role index and
        // FromLevelPos keep their defaults, so the shop path records nothing on GameManager.
        Assert.Equal(1f, map._mapLayer.transform.localScale.x);
        Assert.Equal(Vector3.zero, map._mapLayer.transform.localPosition);
        Assert.Equal(0, GameManager.Instance.MapRoleIndex);
        Assert.Equal(Vector2.zero, GameManager.Instance.FromLevelPos);
        Assert.False(map.IsBlocked);
        NoErrors();
    }

    /// <summary>
    /// True when that state child of the given spot has its renderer enabled. Find returns null for
    /// a missing child, so level must be 1 to 8.
    /// </summary>
    private static bool State(Transform spots, int level, string state)
    {
        return spots.Find("Spot" + level + "/" + state).GetComponent<SpriteRenderer>().enabled;
    }

    // The level the map was first entered at (kept in a static across scene loads).
    private static void FirstMapLevel(int level)
    {
        // The field is private and static, so it is written through reflection with a null target.
        // If the name does not match, GetField returns null and every test fails in its
        // constructor.
        typeof(MapViewController).GetField("_lastLevelIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, level);
    }

    // The map: Spot1..8 at (i, -i), the character above Spot1, hotspots for 8 levels and the shop.
    private static SceneMapManager BuildMap()
    {
        SceneMapManager map = Make<SceneMapManager>();
        map._blockView = new GameObject("Block");
        map._canvasController = Make<MapCanvasController>("MapCanvas");
        map._canvasController.gameObject.AddComponent<Canvas>();
        // The shop button is the only entry in _arrayUIBtn, which the first test checks.
        map._btnShop = Rect("BtnShop");
        map._canvasController._arrayUIBtn = new[] { map._btnShop.gameObject };
        map._btnMoreGame = Rect("BtnMoreGame");
        map._lockItemHandler = Make<LockItemHandler>("LockItemHandler");
        map._mapLayer = new GameObject("MapLayer");
        map._background = new GameObject("Background").AddComponent<SpriteRenderer>();
        MapViewController view = map._viewController = Make<MapViewController>("MapView");
        view._spots = new GameObject("Spots").transform;
        for (int i = 1; i <= 8; i++)
        {
            Transform spot = new GameObject("Spot" + i).transform;
            spot.SetParent(view._spots);
            spot.localPosition = new Vector3(i, -i, 0f);
            new GameObject("Number").transform.SetParent(spot);
            foreach (string state in new[] { "StateOn", "StateOff" })
            {
                SpriteRenderer r = new GameObject(state).AddComponent<SpriteRenderer>();
                r.transform.SetParent(spot);
                // Every spot starts locked, with only StateOff visible, until the map decides
                // which levels are on.
                r.enabled = state == "StateOff";
            }
        }
        view._role = new GameObject("Role").transform;
        // Half a unit above Spot1 at (1, -1), the character's place for index 0.
        view._role.localPosition = new Vector3(1f, -0.5f, 0f);
        map._listEntry = new MapBtnArea[9];
        for (int i = 0; i < 9; i++)
        {
            MapBtnArea entry = map._listEntry[i] = Make<Image>("Entry" + i).gameObject.AddComponent<MapBtnArea>();
            // Indexes 0 to 7 are cast straight onto the first eight enum values for the levels;
            // index 8 becomes SHOP.
            entry._entryType = i < 8 ? (SceneMapManager.MAP_ENTRY_TYPE)i : SceneMapManager.MAP_ENTRY_TYPE.SHOP;
            // A shared default walk target that the hotspot test overrides for one entry.
            entry._toPos = new Vector2(0.5f, 0.5f);
        }
        return map;
    }
}
