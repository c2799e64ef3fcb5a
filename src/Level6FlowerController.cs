/*
 * Animates five flower parts into view, then lets the player drag each part into its slot until
 * all five are placed and the panel closes. Init staggers the entry tweens. Each OnFillWholeN
 * wrapper passes a fixed slot index to OnFillWhole. OnFillWhole snaps the dragged piece to its
 * target, shows the slot's SpriteRenderer, destroys the piece and counts the placement in _step.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level6FlowerController : BaseDesignPanel
{
    public SpriteRenderer[] _arrayWhole;

    public Image[]          _arrayItem;
    public RectTransform[]  _arrayTargetPos;

    public SpriteRenderer _target;

    public AudioClip _crackEffect;
    public AudioClip _putEffect;

    public Particle2DUGUI _putInParticle;

    /// <summary>
    /// Counts completed placements; the fifth one marks the mission done and closes the panel.
    /// </summary>
    private int _step;
    
    public override void Init()
    {
        // From() plays each tween from the given local position back to where the item already
        // sits. Delays of 0.1 to 0.9 s space the five tweens 0.2 s apart, and each tween plays the
        // crack sound as it starts.
        _arrayItem[0].GetComponent<RectTransform>().DOLocalMove(new Vector3(-22F, 175F, 0F), 1F, false).From().OnStart(()=> 
        {
            AudioManager.Instance.PlaySoundEffect(_crackEffect, 1F, 0F);
        }).SetDelay(0.1F);
        _arrayItem[1].GetComponent<RectTransform>().DOLocalMove(new Vector3(-63, 241, 0), 1F, false).From().OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_crackEffect, 1F, 0F);
        }).SetDelay(0.3F);
        _arrayItem[2].GetComponent<RectTransform>().DOLocalMove(new Vector3(22, 237, 0), 1F, false).From().OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_crackEffect, 1F, 0F);
        }).SetDelay(0.5F);
        _arrayItem[3].GetComponent<RectTransform>().DOLocalMove(new Vector3(-8, 242, 0), 1F, false).From().OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_crackEffect, 1F, 0F);
        }).SetDelay(0.7F);
        _arrayItem[4].GetComponent<RectTransform>().DOLocalMove(new Vector3(12, 261, 0), 1F, false).From().OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_crackEffect, 1F, 0F);
        }).SetDelay(0.9F);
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

    public void OnFillWhole5(CollisionTriggerTool tool)
    {
        OnFillWhole(tool, 4);
    }

    private void OnFillWhole(CollisionTriggerTool tool, int index)
    {
        // Nothing happens unless the tool is touching a collider; a destroyed collider also counts
        // as none.
        if (!tool.CurrentCollider)
        {
            return;
        }
        // Dragging and auto-return are both switched off, so the piece is left to the tween below.
        tool.GetComponent<UGUIDrag>().IsCanDrag = false;
        tool.GetComponent<UGUIDrag>()._isReleaseAutoBack = false;
        var dragTarget = tool.GetComponent<UGUIDrag>()._dragTarget;
        // Stays 0 when the tool matches none of the items, so slot 0's target position is used
        // then.
        var findArrayIndex = 0;
        for (int i = 0; i < _arrayItem.Length; i++)
        {
            var image = _arrayItem[i];
            if (null != image && tool.gameObject == image.gameObject)
            {
                findArrayIndex = i;
                break;
            }
        }
        // The target position depends on which item was dropped. The revealed SpriteRenderer and
        // the destroyed item below depend on the wrapper's index.
        var targetPos = _arrayTargetPos[findArrayIndex];
        var sequence = DOTween.Sequence();
        sequence.Append(dragTarget.DOAnchorPos(targetPos.anchoredPosition, 0.5f));
        // SetRelative adds 0.5 to the scale during the 0.5 s move (for example, 1 becomes 1.5).
        // The scale then settles back to one over 0.4 s.
        sequence.Join(dragTarget.DOScale(new Vector3(0.5f, 0.5f, 0), 0.5f).SetRelative());
        sequence.Append(dragTarget.DOScale(Vector3.one, 0.4f));
        sequence.AppendCallback(() =>
        {
            var particleRect = _putInParticle.GetComponent<RectTransform>();
            particleRect.anchoredPosition = targetPos.anchoredPosition;
            _putInParticle.Play();
            AudioManager.Instance.PlaySoundEffect(_putEffect, 1F, 0F);
            DestroyImmediate(tool.CurrentCollider.gameObject.GetComponent<BoxCollider2D>(), true);
            SpriteRenderer whole = _arrayWhole[index];
            Image item = _arrayItem[index];
            whole.enabled = true;
            // The drag target is destroyed as well as the item, because it can be a separate
            // object from the Image; when it is the Image itself, the item is gone already.
            DestroyImmediate(tool.GetComponent<UGUIDrag>()._dragTarget.gameObject, true);
            if (null != item)
                DestroyImmediate(item.gameObject, true);
            index += 1;
            _step += 1;

            // With fewer than five placements, the panel waits for the next drop.
            if (_step < 5)
            {
                return;
            }
            _isMissionDone = true;
            Close();
        });
    }
    protected override void ActionInClose()
    {
        
    }
}
