using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's progress and map state, kept across scenes and in PlayerPrefs across runs, plus the
/// banner-ad area of the scene canvases.
/// </summary>
public class GameManager : MonoBehaviour
{
    private const string KEY_CURRENT_LEVEL = "GameManager_CurrentLevelIndex";
    private const string KEY_PASS_LEVEL = "GameManager_PassLevelIndex";
    private const string KEY_UNLOCK_LEVEL = "GameManager_UnlockLevelIndex";
    private const string KEY_MAP_ROLE = "GameManager_MapRoleIndex";
    private const string KEY_FROM_LEVEL_POS_X = "GameManager_FromLevelPosX";
    private const string KEY_FROM_LEVEL_POS_Y = "GameManager_FromLevelPosY";

    private static GameManager _instance;

    public static GameManager Instance
    {
        get
        {
            // Unity's null: also true once the object was destroyed, so it is made again.
            if (_instance == null)
            {
                GameObject gObj = new GameObject("GameManager");
                DontDestroyOnLoad(gObj);
                _instance = gObj.AddComponent<GameManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set just before a level is loaded from the map; for this run only.
    /// </summary>
    public static bool IsFromMap = false;

    /// <summary>
    /// Canvases that hold a banner area at the moment.
    /// </summary>
    private List<Canvas> _listBannerCanvas = new List<Canvas>();

    /// <summary>
    /// The level the player is on, from 1; a finished level N writes N + 1.
    /// </summary>
    public int CurrentLevelIndex
    {
        get { return PlayerPrefs.GetInt(KEY_CURRENT_LEVEL, 1); }
        set
        {
            SetInt(KEY_CURRENT_LEVEL, value);

            // The highest level ever reached; replaying an earlier level does not lower it.
            if (value > UnlockLevelIndex)
            {
                SetInt(KEY_UNLOCK_LEVEL, value);
            }
        }
    }

    /// <summary>
    /// The last level finished (0 for none).
    /// </summary>
    public int PassLevelIndex
    {
        get { return PlayerPrefs.GetInt(KEY_PASS_LEVEL, 0); }
        set { SetInt(KEY_PASS_LEVEL, value); }
    }

    /// <summary>
    /// The highest CurrentLevelIndex so far.
    /// </summary>
    public int UnlockLevelIndex
    {
        get { return PlayerPrefs.GetInt(KEY_UNLOCK_LEVEL, 1); }
    }

    /// <summary>
    /// The map spot (0 to 7) the character stands on.
    /// </summary>
    public int MapRoleIndex
    {
        get { return PlayerPrefs.GetInt(KEY_MAP_ROLE, 0); }
        set { SetInt(KEY_MAP_ROLE, value); }
    }

    /// <summary>
    /// The map zoom focus kept between the map and a level; Vector2.zero means no focus.
    /// </summary>
    public Vector2 FromLevelPos
    {
        get
        {
            return new Vector2(PlayerPrefs.GetFloat(KEY_FROM_LEVEL_POS_X, 0f), PlayerPrefs.GetFloat(KEY_FROM_LEVEL_POS_Y, 0f));
        }
        set
        {
            PlayerPrefs.SetFloat(KEY_FROM_LEVEL_POS_X, value.x);
            PlayerPrefs.SetFloat(KEY_FROM_LEVEL_POS_Y, value.y);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The screen name that GameSceneManager.EnterModule records for a screen key such as "home",
    /// "map" or "noncore_level1".
    /// </summary>
    public static string ScreenName(string key)
    {
        return string.IsNullOrEmpty(key) ? "" : key;
    }

    /// <summary>
    /// Gives the canvas a banner area and shows the banner ad, unless no-ads was bought.
    /// </summary>
    public void ShowAdBannerRect(Canvas canvas)
    {
        if (null == canvas)
        {
            return;
        }

        if (UnlockManager.Instance.IsNoAdsUnlocked())
        {
            RemoveAdBannerRect(canvas);
            return;
        }

        // Canvases of scenes already left are gone.
        _listBannerCanvas.RemoveAll((Canvas item) => item == null);
        if (!_listBannerCanvas.Contains(canvas))
        {
            _listBannerCanvas.Add(canvas);
        }

        PluginManager.Instance.ShowBanner();
    }

    /// <summary>
    /// Releases the canvas's banner area; the banner ad goes when no canvas holds one.
    /// </summary>
    public void RemoveAdBannerRect(Canvas canvas)
    {
        _listBannerCanvas.Remove(canvas);
        _listBannerCanvas.RemoveAll((Canvas item) => item == null);

        if (_listBannerCanvas.Count == 0)
        {
            PluginManager.Instance.HideBanner();
        }
    }

    /// <summary>
    /// Clears the game's progress and map state (purchases are not progress and stay).
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.DeleteKey(KEY_CURRENT_LEVEL);
        PlayerPrefs.DeleteKey(KEY_PASS_LEVEL);
        PlayerPrefs.DeleteKey(KEY_UNLOCK_LEVEL);
        PlayerPrefs.DeleteKey(KEY_MAP_ROLE);
        PlayerPrefs.DeleteKey(KEY_FROM_LEVEL_POS_X);
        PlayerPrefs.DeleteKey(KEY_FROM_LEVEL_POS_Y);
        PlayerPrefs.Save();

        IsFromMap = false;
    }

    private void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
