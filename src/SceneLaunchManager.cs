/*
 * After the loading screen is removed, waits for the end of the frame and then creates the default
 * loading screen to move on to SceneHome.
 */
using UnityEngine;
using System.Collections;


public class SceneLaunchManager : GameSceneManager
{
    protected override void Init()
    {
    }

    protected override void OnLoadingRemoved()
    {
        this.StartCoroutine(this.StartGame());
    }

    public IEnumerator StartGame()
    {
        yield return new WaitForEndOfFrame();
        Loading loading = Instantiate<Loading>(Resources.Load<Loading>("LoadingDefault"));
        loading._nextSceneName = "SceneHome";
    }
}
