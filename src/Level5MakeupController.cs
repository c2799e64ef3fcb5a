using UnityEngine;
using DG.Tweening;

/// <summary>
/// The makeup bench of level 5, the step between clean (5 missions) and dress-up (from mission 6):
/// it slides in when cleaning is done and out when the makeup mission is done.
/// </summary>
public class Level5MakeupController : MonoBehaviour
{
    public Level5CanvasController _canvasController;

    public RectTransform _bench;
    public float _benchShowPosX = 0f;
    public float _benchHidePosX = -300f;
    public float _benchMoveTime = 0.3f;

    public void SetBenchShow(bool isShow)
    {
        _bench.DOKill();
        if (isShow)
        {
            _bench.gameObject.SetActive(true);
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
            _bench.DOAnchorPosX(_benchShowPosX, _benchMoveTime).SetEase(Ease.OutBack);
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_OUT);
            _bench.DOAnchorPosX(_benchHidePosX, _benchMoveTime).SetEase(Ease.InBack).OnComplete(() =>
            {
                _bench.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Wired to MissionProgressController.OnMilestone: the fifth mission ends cleaning, so the clean
    /// bench goes and the makeup bench comes. Milestone 6 is the scene manager's.
    /// </summary>
    public void OnMissionMilestone(int missionDone)
    {
        if (missionDone != 5)
        {
            return;
        }
        _canvasController.SetShowBench(false);
        SetBenchShow(true);
    }
}
