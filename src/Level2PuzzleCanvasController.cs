/*
 * Runs a four-piece puzzle panel: pieces fly in on open, and each drop on a slot snaps the dragged
 * piece into place, reveals the matching filled sprite and advances a shared step count. The count
 * drives both a number sprite loaded by its value and a progress bar filled to step/4. When the
 * fill tween finishes at four steps, the target is shown, the mission is marked done and the panel
 * closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level2PuzzleCanvasController : BaseDesignPanel
{
    public Image _progress;

    public Image _doneIndex;

    public SpriteRenderer[] _arrayWhole;

    public Image[] _arrayItem;
    public RectTransform[] _arrayTargetPos;

    public SpriteRenderer _target;

    public Particle2DUGUI _putInParticle;

    public AudioClip _crackEffect;

    public AudioClip _putEffect;

    /// <summary>
    /// Number of placed pieces, 0 to 4; only the placement callback increments it.
    /// </summary>
    private int _step;

    public override void Init()
    {
        // From() makes each piece start at the given offset and tween back to its scene position
        // over 1s. Delays of 0.1, 0.3, 0.5 and 0.7s stagger the four pieces, each playing the
        // crack sound as it starts, so _arrayItem needs at least four entries.
        _arrayItem[0].GetComponent<RectTransform>().DOLocalMove(new Vector3(-49f, 399f, 0f), 1f).From().OnStart(delegate
        {
            AudioManager.Instance.PlaySoundEffect(_crackEffect);
        }).SetDelay(0.1f);
        _arrayItem[1].GetComponent<RectTransform>().DOLocalMove(new Vector3(59f, 394f, 0f), 1f).From().OnStart(delegate
        {
            AudioManager.Instance.PlaySoundEffect(_crackEffect);
        }).SetDelay(0.3f);
        _arrayItem[2].GetComponent<RectTransform>().DOLocalMove(new Vector3(-69f, 266f, 0f), 1f).From().OnStart(delegate
        {
            AudioManager.Instance.PlaySoundEffect(_crackEffect);
        }).SetDelay(0.5f);
        _arrayItem[3].GetComponent<RectTransform>().DOLocalMove(new Vector3(155f, 260f, 0f), 1f).From().OnStart(delegate
        {
            AudioManager.Instance.PlaySoundEffect(_crackEffect);
        }).SetDelay(0.7f);
    }

    public void OnFillWhole1(CollisionTriggerTool tool)
    {
        OnFillWhole(tool, 0);
    }

    public void OnFillWhole2(CollisionTriggerTool tool)
    {
        OnFillWhole(tool, 1);
    }

    public void OnFillWhole3(CollisionTriggerTool tool)
    {
        OnFillWhole(tool, 2);
    }

    public void OnFillWhole4(CollisionTriggerTool tool)
    {
        OnFillWhole(tool, 3);
    }

    private void OnFillWhole(CollisionTriggerTool tool, int index)
    {
        // Ignored unless the tool currently overlaps a collider.
        if (!tool.CurrentCollider)
        {
            return;
        }

        // Dragging and auto-return on release are turned off so the piece stays put for the snap
        // animation.
        tool.GetComponent<UGUIDrag>().IsCanDrag = false;
        tool.GetComponent<UGUIDrag>()._isReleaseAutoBack = false;
        RectTransform dragTarget = tool.GetComponent<UGUIDrag>()._dragTarget;

        // Finds which item the tool is, to pick its target position; if none matches, index 0 is
        // used.
        int arrayIndex = 0;
        for (int i = 0; i < _arrayItem.Length; i++)
        {
            Image image = _arrayItem[i];
            if (null != image && tool.gameObject == image.gameObject)
            {
                arrayIndex = i;
                break;
            }
        }
        RectTransform targetPos = _arrayTargetPos[arrayIndex];

        Sequence mySequence = DOTween.Sequence();
        // Moves to the slot over 0.5s while SetRelative adds 0.5 to the scale, e.g. 1 to 1.5. The
        // piece then settles back to scale one over 0.4s.
        mySequence.Append(dragTarget.DOAnchorPos(targetPos.anchoredPosition, 0.5f));
        mySequence.Join(dragTarget.DOScale(new Vector3(0.5f, 0.5f, 0f), 0.5f).SetRelative());
        mySequence.Append(dragTarget.DOScale(Vector3.one, 0.4f));
        mySequence.AppendCallback(delegate
        {
            _putInParticle.GetComponent<RectTransform>().anchoredPosition = targetPos.anchoredPosition;
            _putInParticle.Play();
            AudioManager.Instance.PlaySoundEffect(_putEffect);

            // Removing the slot's BoxCollider2D keeps it from accepting another drop.
            DestroyImmediate(tool.CurrentCollider.gameObject.GetComponent<BoxCollider2D>(), true);

            SpriteRenderer whole = _arrayWhole[index];
            Image item = _arrayItem[index];
            whole.enabled = true;
            DestroyImmediate(tool.GetComponent<UGUIDrag>()._dragTarget.gameObject, true);
            DestroyImmediate(item.gameObject, true);
            index++;
            _step++;
            UpdateCount(_step);
            UpdateProgress(_step);
        });
    }

    private void UpdateCount(int count)
    {
        // For example, a count of 3 loads Level2/DesignPuzzle/Number/3.png, and the image is
        // resized to the sprite.
        string spriteUrl = string.Format("Level2/DesignPuzzle/Number/{0}.png", count);
        ResManager.Instance.LoadAsset(new ResManager.Asset(spriteUrl, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), obj =>
        {
            _doneIndex.sprite = obj.sprite;
            _doneIndex.SetNativeSize();
        }
        );
    }

    private void UpdateProgress(int count)
    {
        // Each step fills a quarter, e.g. 3 gives 0.75. DOKill drops any running fill tween so
        // rapid placements don't stack.
        float fillAmount = count / 4f;

        _progress.DOKill();
        _progress.DOFillAmount(fillAmount, 0.4f).OnComplete(delegate
        {
            // Reads the field when the tween completes; below four placements the panel stays
            // open.
            if (_step < 4)
            {
                return;
            }
            bool bSolved = true;
            _target.enabled = bSolved;
            _isMissionDone = bSolved;
            Close();
        });
    }

    protected override void ActionInClose()
    {
    }
}
