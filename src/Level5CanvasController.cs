using UnityEngine;
using DG.Tweening;

/// <summary>
/// Canvas for level 5: the clean bench after the intro and the dress-up bench after makeup (the
/// makeup bench is Level5MakeupController's). Tool items slide in as the bench arrives.
/// </summary>
public class Level5CanvasController : BaseUICanvas
{
    private float _benchBarItemMoveTime = 0.4F;

    public GameObject _cleanTool;
    public GameObject _dressupTool;

    public RectTransform[] _arrayCleanTool;
    public RectTransform[] _arrayDressupTool;

    // Bench background heights: the clean bench holds five tools, the dress-up bench two.
    public float _cleanBenchHeight = 770f;
    public float _dressupBenchHeight = 400f;

    public void Init()
    {
        _cleanTool.SetActive(false);
        _dressupTool.SetActive(false);
    }

    public void ShowCleanBench()
    {
        ShowToolBench(_cleanTool, _arrayCleanTool, _cleanBenchHeight);
    }

    public void ShowDreesupBench()
    {
        _cleanTool.SetActive(false);
        ShowToolBench(_dressupTool, _arrayDressupTool, _dressupBenchHeight);
    }

    private void ShowToolBench(GameObject toolGroup, RectTransform[] arrayTool, float benchHeight)
    {
        toolGroup.SetActive(true);

        RectTransform rt = _bench.Find("Background").GetComponent<RectTransform>();
        Vector2 size = rt.sizeDelta;
        size.y = benchHeight;
        rt.sizeDelta = size;

        SetShowBench(true);

        // Tool items start 0.1 seconds before the bench finishes moving in, all together.
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(_benchBarMoveTime - 0.1f);
        for (int i = 0; i < arrayTool.Length; i++)
        {
            RectTransform toolItem = arrayTool[i];
            toolItem.gameObject.SetActive(true);
            seq.Join(toolItem.DOAnchorPosX(-185f, _benchBarItemMoveTime).From().SetEase(Ease.OutBack).SetDelay(_benchBarItemMoveTime / 2).OnStart(() =>
            {
                AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOL_ENTER, 1.0F, 0);
            }));
        }
    }
}
