// Shared test helper: builds the objects a job's code looks up, sets Inspector fields, steps the clock.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    protected GameTest()
    {
        EngineLoop.Reset();
        UnityEngine.Random.InitState(1);
        BaseTool._currentTool = null;
    }

    // A new object (with a RectTransform, as in a canvas) holding T. Parent is optional.
    protected static T Make<T>(string name = null, Component parent = null) where T : Component
    {
        GameObject go = new GameObject(name ?? typeof(T).Name);
        RectTransform rt = go.AddComponent<RectTransform>();
        if (parent != null) rt.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    protected static RectTransform Rect(string name, Component parent = null)
    {
        return Make<RectTransform>(name, parent);
    }

    // A prefab in the Resources table: built without messages, then registered.
    protected static T Prefab<T>(string path, Action<T> build = null) where T : Component
    {
        GameObject go = new GameObject(path);
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        T c = go.AddComponent<T>();
        build?.Invoke(c);
        Resources.Register(path, go);
        go.SetActive(true);
        return c;
    }

    // Sets an Inspector field (private or inherited) by name.
    protected static void Set(object target, string field, object value)
    {
        Field(target.GetType(), field).SetValue(target, value);
    }

    protected static V Get<V>(object target, string field)
    {
        return (V)Field(target.GetType(), field).GetValue(target);
    }

    // Calls a method a button, an event or Unity would call (private ones too).
    protected static object Call(object target, string method, params object[] args)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == method && m.GetParameters().Length == args.Length)
                    return m.Invoke(target, args);
        throw new MissingMethodException(target.GetType().Name, method);
    }

    protected static void Run(float seconds) => EngineLoop.Run(seconds);

    protected static void Step(int frames = 1) => EngineLoop.Step(frames);

    protected static PointerEventData Touch(float x, float y) => new PointerEventData(null) { position = new Vector2(x, y) };

    protected static void NoErrors() => Assert.Empty(Debug.Errors);

    // A silent clip of the given length.
    protected static AudioClip Clip(float seconds, string name = "clip") => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    // One drag of a tool onto a target collider (null: onto nothing), then the release.
    protected static void Drop(CollisionTriggerTool tool, Collider2D target)
    {
        tool._drag.OnBeginDrag(Touch(0, 0));
        if (target != null) tool.SendMessage("OnTriggerEnter2D", target);
        tool._drag.OnDrag(Touch(5, 5));
        tool._drag.OnEndDrag(Touch(5, 5));
    }

    // Counts an event's calls.
    protected static int[] Count(UnityEvent e)
    {
        int[] n = new int[1];
        e.AddListener(() => n[0]++);
        return n;
    }

    // A speech bubble with its "Text" and "Tap" children.
    protected static RectTransform Talk(string name, Component parent)
    {
        RectTransform talk = Rect(name, parent);
        Make<Text>("Text", talk);
        Make<Image>("Tap", talk).enabled = false;
        return talk;
    }

    // The piano of levels 4 and 7: the repo's note chart, a tile container and an inactive tile prefab.
    protected static MusicPlayer Piano(Component parent)
    {
        MusicPlayer p = Make<MusicPlayer>("Piano", parent);
        p._musicParser = Make<MusicJsonParser>("Parser", p);
        p._musicParser._jsonPath = "Music/MusicNotes.json";
        p._tileContainer = Rect("Tiles", p);
        p._tilePrefab = Make<DropHandler>("Tile", p);
        p._tilePrefab.gameObject.AddComponent<Image>();
        p._tilePrefab.gameObject.SetActive(false);
        return p;
    }

    // The reward canvas as in the level scenes: popup, three boxes (Close/Open images), titles, tap area.
    protected static RewardCanvasController Reward()
    {
        GameObject root = new GameObject("Reward");
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        root.AddComponent<Canvas>();
        RewardCanvasController reward = root.AddComponent<RewardCanvasController>();
        reward._popup = Rect("Popup", reward);
        reward._box = Rect("Box", reward._popup);
        for (int i = 0; i < 3; i++)
        {
            BaseButton button = Make<BaseButton>("Box" + i, reward._box);
            int index = i;
            button.OnClick.AddListener(() => reward.OnClickBox(index));
            Make<Image>("Close", button);
            Make<Image>("Open", button).enabled = false;
        }
        reward._titleChoose = Rect("TitleChoose", reward._popup);
        reward._titleNew = Rect("TitleNew", reward._popup);
        reward._tapArea = Rect("TapArea", reward);
        reward._levelParticle = Make<ParticleSystem>("LevelParticle", reward);
        reward._openBoxParticle = Make<ParticleSystem>("OpenParticle", reward);
        reward._rewardItemPrefab = Prefab<Image>("RewardItem").gameObject;
        root.SetActive(true);
        return reward;
    }

    private static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(type.Name, name);
    }

    // Level scenes 2-8: lock handler (element 0 the level lock), shop and more-games buttons, and a plain
    // reward prefab "Reward" (the popup itself is J13's), set on the scene manager. Returns the level lock.
    protected static GameObject LevelParts(GameSceneManager manager)
    {
        LockItemHandler lockHandler = Make<LockItemHandler>("LockItemHandler", manager);
        GameObject levelLock = Rect("LevelLock", lockHandler).gameObject;
        lockHandler._arrayLockItem = new[] { levelLock };
        levelLock.SetActive(false);
        Set(manager, "_lockItemHandler", lockHandler);
        Set(manager, "_btnShop", Rect("BtnShop", manager));
        Set(manager, "_btnMoreGame", Rect("BtnMoreGame", manager));
        Set(manager, "_prefabRewardCanvas", Prefab<Canvas>("Reward").gameObject);
        return levelLock;
    }

    // The level gate (J10) as a player opens it: the next levels purchase is paid, then the open shop's buy button.
    protected static void BuyLevels()
    {
        PluginManager.Instance.billingPlugin.ApproveNextPurchase(ShopController.GetProductId(UnlockManager.IAP_TYPE.LEVELS));
        UnityEngine.Object.FindObjectOfType<ShopController>().OnClickBuyLevels();
    }
}
