using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RewardTests : GameTest
{
    [Fact] // J13: boxes shuffle (no click meanwhile), the chosen one opens with a decoration, Next goes back to the map once.
    public void RewardBoxOpensAndNextGoesToMap()
    {
        int mapBuilt = 0;
        SceneManager.RegisterScene("SceneMap", () => mapBuilt++);
        RewardCanvasController reward = Reward();
        BaseButton[] buttons = reward._box.GetComponentsInChildren<BaseButton>(true);
        Run(2f);
        buttons[1].OnPointerClick(Touch(0, 0));
        Run(2f);
        Assert.Equal(1f, reward._box.GetChild(0).localScale.x, 3);
        Run(1.5f);

        buttons[1].OnPointerClick(Touch(0, 0));
        Run(1.5f);
        Transform box = reward._box.GetChild(1);
        Assert.Equal(Vector3.zero, reward._box.GetChild(0).localScale);
        Assert.False(box.Find("Close").GetComponent<Image>().enabled);
        Assert.True(box.Find("Open").GetComponent<Image>().enabled);
        Assert.True(reward._tapArea.gameObject.activeSelf);
        Image item = reward._box.GetChild(3).GetComponent<Image>();
        Assert.True(item.sprite.texture.width > 0);

        reward.OnClickNextStep();
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SceneMap", 2f));
        Run(6f);
        Assert.Equal(1, mapBuilt);
        NoErrors();
    }

    [Fact] // J13: without a tap the popup returns to the map by itself; an index outside the boxes gives no reward.
    public void RewardReturnsAloneAndIgnoresOutOfRangeBox()
    {
        RewardCanvasController reward = Reward();
        Run(5f);
        reward.OnClickBox(3);
        Run(2f);
        Assert.Equal(3, reward._box.childCount);
        Assert.False(reward._tapArea.gameObject.activeSelf);

        reward.OnClickBox(0);
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "SceneMap", 7f));
        Assert.True(Time.time > 5f + 2f + 1.2f + 4f - 0.1f);
        NoErrors();
    }

    [Fact] // J13 (mended slip at RewardCanvasController.cs:237): the last decoration path can be the reward too.
    public void RewardCanPickTheLastDecoration()
    {
        RewardCanvasController reward = Reward();
        Set(reward, "_hasClickNext", true);
        string[] paths = Get<string[]>(reward, "_arrayRewardItemPath");
        Dictionary<string, ResManager.Asset> loaded = Get<Dictionary<string, ResManager.Asset>>(ResManager.Instance, "_dicAsset");
        Run(5f);
        for (int i = 0; i < 150 && !loaded.ContainsKey(paths[paths.Length - 1]); i++)
        {
            reward.OnClickBox(i % 3);
            Run(1.3f);
        }
        Assert.Contains(paths[paths.Length - 1], loaded.Keys);
        NoErrors();
    }

    [Theory] // J14: Yes or No closes the popup and reports the choice once; a second click while closing is refused.
    [InlineData(true)]
    [InlineData(false)]
    public void PlayAgainReportsTheChoice(bool yes)
    {
        GameObject go = new GameObject("PlayAgain");
        go.SetActive(false);
        go.AddComponent<Canvas>();
        PlayAgainController popup = go.AddComponent<PlayAgainController>();
        popup._view = Rect("View", popup).gameObject;
        List<bool> answers = new List<bool>();
        popup.Callback = answers.Add;
        go.SetActive(true);
        Run(1f);
        Assert.Equal(Vector3.one, popup._view.transform.localScale);

        if (yes) popup.OnClickYes(); else popup.OnClickNo();
        popup.OnClickNo();
        popup.OnClickYes();
        Run(1f);
        Assert.Equal(new[] { yes }, answers);
        Assert.True(go == null);
        NoErrors();
    }
}
