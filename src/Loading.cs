using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading screen (prefabs "LoadingDefault" and "LoadingCustom"). The caller sets
/// _nextSceneName right after instantiating it; from Start it survives the scene change, loads
/// that scene, runs the new scene manager's Init, then destroys itself and lets the manager run
/// OnLoadingRemoved.
/// </summary>
public class Loading : MonoBehaviour
{
    public string _nextSceneName;

    /// <summary>
    /// The loading screen at work; Unity's null once it is destroyed.
    /// </summary>
    private static Loading _current;

    /// <summary>
    /// True from a loading screen's start until it has handed over; a scene manager started
    /// meanwhile leaves its start to the loading screen.
    /// </summary>
    public static bool IsLoading
    {
        get { return _current != null; }
    }

    void Start()
    {
        // Only one scene change at a time: a second loading screen (a double click) goes.
        if (_current != null && _current != this)
        {
            Destroy(gameObject);
            return;
        }

        if (string.IsNullOrEmpty(_nextSceneName))
        {
            Debug.LogError("Loading: no scene name set");
            Destroy(gameObject);
            return;
        }

        _current = this;
        DontDestroyOnLoad(gameObject);
        StartCoroutine(LoadScene());
    }

    private IEnumerator LoadScene()
    {
        // One frame with the loading screen over the old scene, then the new scene.
        yield return null;
        SceneManager.LoadScene(_nextSceneName);

        // The new scene's objects run Awake and Start first.
        yield return null;

        GameSceneManager manager = FindObjectOfType<GameSceneManager>();
        if (null != manager)
        {
            manager.LoadingInit();
        }

        // The loading screen stays over the scene for this frame, then goes.
        yield return null;

        _current = null;
        Destroy(gameObject);
        if (null != manager)
        {
            manager.LoadingDone();
        }
    }
}
