/*
 * Fills the level's tool bench: showing it activates every tool and slides each one in from x =
 * -185 to its laid-out position, and every time the bench is shown or hidden each tool is passed
 * to the mission controller so it can refresh that tool's done mark.
 */
using UnityEngine;
using DG.Tweening;

public class Level2CanvasController : BaseUICanvas
{
    public MissionProgressController _missionController;
    public RectTransform[] _arrayTool;

    float _benchBarItemMoveTime = 0.4f;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitTool()
    {
    }

    public void ShowToolBench()
    {
        SetShowBench(true);
        float posX = -185f;
        Sequence enterSeq = DOTween.Sequence();
        enterSeq.AppendInterval(_benchBarMoveTime - 0.1f);
        float delayToolPutToBench = _benchBarItemMoveTime / 2;
        for (int i = 0; i < _arrayTool.Length; i++)
        {
            RectTransform tool = _arrayTool[i];
            tool.gameObject.SetActive(true);
            // From() makes -185 the starting x and the tool's current anchored x the end, with an
            // overshoot ease; each slide waits half the item time (0.2 s), and the enter sound
            // plays when the slide actually starts, after that delay.
            enterSeq.Join(tool.DOAnchorPosX(posX, _benchBarItemMoveTime).From().SetEase(Ease.OutBack).SetDelay(delayToolPutToBench).OnStart(() => { AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOL_ENTER); }));
        }
    }

    protected override void TriggerSetShowBench(bool isShow)
    {
        base.TriggerSetShowBench(isShow);
        for (int i = 0; i < _arrayTool.Length; i++)
        {
            RectTransform tool = _arrayTool[i];
            _missionController.CheckShowDoneMark(tool.gameObject); 
        }
    }

}
