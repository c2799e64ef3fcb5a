using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact] // J01: the launch scene hands on through LoadingDefault to SceneHome, whose manager starts.
    public void LaunchLoadsHomeAndStartsItsManager()
    {
        bool homeBuilt = false;
        SceneManager.RegisterScene("SceneHome", () => homeBuilt = true);
        Make<SceneLaunchManager>();
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SceneHome", 5f));
        Run(1f);
        Assert.True(homeBuilt);
        Assert.Null(Object.FindObjectOfType<Loading>());
        NoErrors();
    }
}
