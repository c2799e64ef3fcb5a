/*
 * Erases a painted layer and pops bubbles from the listed bubble tools along a drag path. Drag
 * begin prepares every painter as an eraser and puts away the selected bubble tool. Each drag step
 * removes bubbles near the drag point, fires the clean-done event at most once per drag, and
 * erases at that point. Drag end finishes the strokes and turns eraser mode off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

public class BubbleCleanTool : BaseTool
{
    [Space]
    [Header("Bubble Clean Tool")]
    public ParticleSystem _cleanParticle;
    public BubbleTool[] _bubbleTools;

    public float _cleanRadius = 0.2f;

    public RenderTexturePainter[] _painterCanvas;

    public Texture2D _penTexture;
    public float _penScale = 1f;

    public AudioClip _cleanDoneVO;

    [SerializeField]
    protected UnityEvent _onCleanDone = new UnityEvent();

    public UnityEvent OnCleanDone { get { return _onCleanDone; } }

    private bool _isCleanDone = false;

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        _isCleanDone = false;

        if (_cleanParticle)
        {
            _cleanParticle.Play();
        }

        foreach (RenderTexturePainter painter in _painterCanvas)
        {
            if (!painter.IsInited)
            {
                painter.Init();
            }

            // Keeps the painter's own pen when no override texture is assigned.
            painter._penTexture = null != _penTexture ? _penTexture : painter._penTexture;
            painter._brushScale = _penScale;

            painter.IsEraser = true;

        }

        // Fades out the hand of whichever bubble tool is selected and clears the selection, so
        // that tool's Update stops adding bubbles during cleaning.
        BubbleTool.DisableCurrentBubbleTool();

        _onToolStart.Invoke();
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        bool isClean = true;
        bool hasCleanBubble = false;

        for(int i = 0; i < _bubbleTools.Length; ++i)
        {
            BubbleTool bubbleTool = _bubbleTools[i];
            // Count before removal; comparing it afterwards tells whether this step popped any
            // bubble.
            int count = bubbleTool.DicBubbleCount;
            // Falls back to _dragTarget when _triggerPosition is unset, as the drawing below does.
            Transform center = (null != _drag._triggerPosition) ? _drag._triggerPosition : _drag._dragTarget;
            // The radius is measured in the bubble container's local space, since RemoveBubble
            // converts the point into that space first.
            bubbleTool.RemoveBubble(center.position , _cleanRadius);
            if(count > bubbleTool.DicBubbleCount)
            {
                hasCleanBubble = true;
            }

            if(bubbleTool.DicBubbleCount > 0)
            {
                isClean = false;
            }
        }

        // Fires only when this step removed a bubble and every tool is now empty, so a scene that
        // is already empty does not trigger it; the flag limits it to once per drag.
        if(!_isCleanDone && isClean && hasCleanBubble)
        {
            _isCleanDone = true;

            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_SHINY, 1.0f);
            if (_cleanDoneVO)
            {
                AudioManager.Instance.PlaySoundEffect(_cleanDoneVO, 1.0f);
            }

            OnCleanDone.Invoke();
        }

        foreach (RenderTexturePainter painter in _painterCanvas) {
            if (painter.IsInited)
            {
                Transform center = (null != _drag._triggerPosition) ? _drag._triggerPosition : _drag._dragTarget;
                // Painters take screen coordinates, so the drag point's world position is
                // converted through the main camera.
                painter.Drawing(Camera.main.WorldToScreenPoint(center.position));
            }
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData) {
        base.OnDragToolEnd(drag, eventData);

        _isCleanDone = false;

        foreach (RenderTexturePainter painter in _painterCanvas)
        {
            if (painter.IsInited)
            {
                painter.EndDraw();
                // Eraser mode is set again at the next drag begin or by ResetPainter.
                painter.IsEraser = false;
            }
        }

        _onToolEnd.Invoke();
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);

        if (_cleanParticle)
        {
            _cleanParticle.Stop();
        }
    }

    public void ResetPainter() {
        foreach (RenderTexturePainter painter in _painterCanvas)
        {
            painter.IsEraser = true;
            painter.ResetCanvas();
        }
    }

    public override void ResetStatus()
    {
    }

    public override void InitStatus()
    {
    }
}
