/*
 * Lets the player lay bubbles on a fixed set of grid points by dragging, and tracks how much of
 * the grid is covered. Only the tool held in BaseTool._currentTool reacts: a click selects it and
 * shows its hand, or deselects it, and a drag begin selects tools that have no hand. Update polls
 * the mouse, and once the pointer has moved more than 10 pixels it passes a world position to
 * AddBubble each frame, which fills nearby unoccupied grid points. RemoveBubble, called by the
 * cleaning tool, pops bubbles within a radius; both methods update _dicBubble and _listCheckPoint
 * together.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class BubbleTool : BaseTool
{
    [System.Serializable]
    public class PainterCheckerCallbackWithFloat : UnityEvent<float> { }

    [Space]
    [Header("Bubble Tool Setting")]
    public ScribbleCheckData _checkData;
    /// <summary>
    /// Number of grid points in the check data, used as the denominator of Progress.
    /// </summary>
    private int _totalCheckPoint;

    public Image _hand;
    public Transform _bubblePrefab;
    public Transform _bubbleContainer;

    [Header("Sound Effect")]
    public AudioClip _soundAddBubble;
    public AudioClip _soundRemoveBubble;

    public string _soundPathAddBubble;
    public string _soundPathRemoveBubble;

    private List<Vector2> _listBubbleAreaPoint;
    /// <summary>
    /// One bubble per occupied grid point, keyed by the point's coordinates as text; for example,
    /// (1.5, -2) gives "1.5--2".
    /// </summary>
    private Dictionary<string, Transform> _dicBubble;

    private Vector3 _cacheHandPos;

    /// <summary>
    /// Set once the held pointer has travelled more than 10 pixels from the press point; until then
    /// no bubbles are added.
    /// </summary>
    private bool _isMouseMoved;
    private Vector3 _mousePressPos;

    [Header("Particle Effect")]
    public ParticleSystem _particleDragging;

    [Header("Painter Checker")]
    [Range(0f, 1f)]
    public float _checkerTargetPercentage;
    /// <summary>
    /// Latch so the checker event fires once; it is rearmed when all bubbles are removed or the
    /// data is cleared.
    /// </summary>
    private bool _hasSendPainterCheckCallback = false;

    private List<Vector2> _listCheckPoint = new List<Vector2>();

    [Header("Random Offset / Scale")]
    public float _randomOffset = 0.25f;
    public float _randomScale = 0.5f;

    [SerializeField]
    protected PainterCheckerCallbackWithFloat _onPainterCheckerCallback = new PainterCheckerCallbackWithFloat();

    public float Progress
    {
        get
        {
            // Share of grid points covered: 30 bubbles over 120 points gives 0.25.
            return (float)_listCheckPoint.Count / _totalCheckPoint;
        }
    }

    public int DicBubbleCount
    {
        get { return _dicBubble.Count; }
    }

    public PainterCheckerCallbackWithFloat OnPainterCheckerCallback
    {
        get { return _onPainterCheckerCallback; }
    }

    protected override void Start()
    {
        base.Start();

        if (null != _hand)
        {
            // Rest position of the hand, restored each time the tool is selected.
            _cacheHandPos = _hand.transform.localPosition;
        }

        RefreshCheckData();
        _dicBubble = new Dictionary<string, Transform>();
    }

    public void RefreshCheckData()
    {
        // Shares the check data's list rather than copying it; call this again if that data's list
        // is replaced.
        _listBubbleAreaPoint = _checkData._listCheckPoint;
        _totalCheckPoint = _listBubbleAreaPoint.Count;
    }

    protected override void OnClickTool()
    {
        base.OnClickTool();
        if (null == _hand)
        {
            return;
        }

        // Clicking the selected tool deselects it. Clicking another tool deselects the previous
        // bubble tool, then fades this tool's hand in from transparent at its rest position and
        // moves it to the top of its siblings, which Update requires before it will move the hand.
        if (BaseTool._currentTool != this)
        {
            BubbleTool.DisableCurrentBubbleTool();
            PlayRotateAnim();
            BaseTool._currentTool = this;

            _hand.gameObject.SetActive(true);
            _hand.transform.SetAsLastSibling();
            _hand.DOKill();
            _hand.transform.localPosition = _cacheHandPos;

            _hand.color = new Color(1f, 1f, 1f, 0f);
            _hand.DOFade(1f, 0.5f);

            if (null != _spritePickup)
            {
                _imageDefault.sprite = _spritePickup;
            }
        }
        else
        {
            BubbleTool.DisableCurrentBubbleTool();
        }
    }

    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);

        if (_particleDragging)
        {
            _particleDragging.Play();
        }
        // Tools that have a hand become current only through a click.
        if (null != _hand)
        {
            return;
        }
        
        BaseTool._currentTool = this;
    }

    protected override void OnDragTool(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
    }

    protected override void OnDragToolEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);

        if (_particleDragging)
        {
            _particleDragging.Stop();
        }
    }

    /// <summary>
    /// Does nothing unless the current tool is a bubble tool. Its hand fades out over 0.5 s and is
    /// deactivated when the fade ends, while the current-tool slot clears at once.
    /// </summary>
    public static void DisableCurrentBubbleTool()
    {
        if (null != BaseTool._currentTool && (BaseTool._currentTool is BubbleTool))
        {
            BaseTool._currentTool.ResetAnim();

            BubbleTool tool = (BaseTool._currentTool as BubbleTool);
            if (null != tool._hand)
            {
                tool._hand.DOKill();
                tool._hand.DOFade(0f, 0.5f).OnComplete(() =>
                {
                    tool._hand.gameObject.SetActive(false);
                });
            }

            BaseTool._currentTool = null;
            if (null != tool._spritePickup)
            {
                tool._imageDefault.sprite = tool._spriteDefault;
            }
        }
    }

    public override void ResetStatus()
    {
        ResetAnim();

        if (!string.IsNullOrEmpty(_soundPathDragging))
        {
            AudioManager.Instance.StopMusicByPath(_soundPathDragging);
        }

        if (_soundDragging)
        {
            if (!string.IsNullOrEmpty(_draggingSoundId))
            {
                AudioManager.Instance.StopMusicByGUID(_draggingSoundId);
            }
        }

        _imageDefault.sprite = _spriteDefault;

        // Bubble objects are destroyed only after their 0.25 s shrink, so walking the container by
        // index is not shifted by removals.
        if (!_isKeepStatus)
        {
            for (int i = 0; i < _bubbleContainer.childCount; i++)
            {
                RemoveBubbleAnim(_bubbleContainer.GetChild(i));
            }

            if (null != _hand)
            {
                _hand.DOKill();
                _hand.DOFade(0f, 0.5f).OnComplete(() =>
                {
                    _hand.gameObject.SetActive(false);
                });
            }

            if (null != BaseTool._currentTool && (BaseTool._currentTool is BubbleTool))
            {
                BaseTool._currentTool = null;
            }

            ClearBubbleData();
        }
    }

    public override void InitStatus()
    {
    }

    public void AddBubble(Vector3 worldPos)
    {
        Vector2 localPos = _bubbleContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < _listBubbleAreaPoint.Count; i++)
        {
            Vector2 pos = _listBubbleAreaPoint[i];
            string key = pos.x + "-" + pos.y;
            // A point qualifies if it has no bubble and lies, in container-local units, within a
            // hundredth of the check data's grid width from the pointer; a grid width of 50 gives
            // a reach of 0.5.
            if (!_dicBubble.ContainsKey(key) && Vector2.Distance(localPos, pos) < _checkData._gridSize.x * 0.01f)
            {
                Transform bubble = MonoBehaviour.Instantiate<Transform>(_bubblePrefab);
                bubble.parent = _bubbleContainer;
                bubble.localScale = Vector3.zero;
                // Jitters the position by up to _randomOffset on each axis; z grows with the
                // container's child count, so later bubbles get a larger z.
                bubble.localPosition = new Vector3(pos.x + Random.Range(-_randomOffset, _randomOffset), pos.y + Random.Range(-_randomOffset, _randomOffset), _bubbleContainer.childCount * 0.01f);
                // Grows uniformly from zero to the prefab's x scale, plus or minus up to
                // _randomScale.
                bubble.DOScale(_bubblePrefab.localScale.x + Random.Range(-_randomScale, _randomScale), 0.3f);
                _dicBubble[key] = bubble;
                _listCheckPoint.Add(pos);

                if (_soundAddBubble)
                {
                    AudioManager.Instance.PlaySoundEffect(_soundAddBubble, 1f);
                }
                else if (!string.IsNullOrEmpty(_soundPathAddBubble))
                {
                    AudioManager.Instance.PlaySoundEffect(_soundPathAddBubble, 1f);
                }
            }
        }
    }

    public void RemoveBubble(Vector3 worldPos, float radius)
    {
        Vector2 localPos = _bubbleContainer.InverseTransformPoint(worldPos);
        for (int i = 0; i < _listBubbleAreaPoint.Count; i++)
        {
            Vector2 pos = _listBubbleAreaPoint[i];
            string key = pos.x + "-" + pos.y;
            if (_dicBubble.ContainsKey(key) && Vector2.Distance(localPos, pos) < radius)
            {
                RemoveBubbleAnim(_dicBubble[key]);
                _dicBubble.Remove(key);
                // Removes the first matching point from the coverage list, keeping Progress in
                // step with the dictionary.
                _listCheckPoint.Remove(pos);

                if (_listCheckPoint.Count == 0)
                {
                    _hasSendPainterCheckCallback = false;
                }
            }
        }
    }

    public bool HasBubble()
    {
        return _dicBubble.Count > 0;
    }

    private void RemoveBubbleAnim(Transform bubble)
    {
        if (_soundRemoveBubble)
        {
            AudioManager.Instance.PlaySoundEffect(_soundRemoveBubble, 1f);
        }
        else if (!string.IsNullOrEmpty(_soundPathRemoveBubble))
        {
            AudioManager.Instance.PlaySoundEffect(_soundPathRemoveBubble, 1f);
        }

        bubble.DOScale(0, 0.25f).OnComplete(() =>
        {
            Destroy(bubble.gameObject);
        });
    }

    public void ClearBubbleData()
    {
        _dicBubble.Clear();
        _listCheckPoint.Clear();
        _hasSendPainterCheckCallback = false;
    }

    private void Update()
    {
        if (BaseTool._currentTool != this)
        {
            return;
        }

        // The press position is recorded only while no drag is under way, so movement is measured
        // from the press that started it.
        if (Input.GetMouseButtonDown(0))
        {
            if (null == _hand)
            {
                BaseTool._currentTool = this;
            }
            if (!_isMouseMoved)
            {
                _mousePressPos = Input.mousePosition;
            }
            _onToolStart.Invoke();

            if (_soundStartDrag)
            {
                AudioManager.Instance.PlaySoundEffect(_soundStartDrag, 1f);
            }
            else if (!string.IsNullOrEmpty(_soundPathStartDrag))
            {
                AudioManager.Instance.PlaySoundEffect(_soundPathStartDrag, 1f);
            }
        }

        if (Input.GetMouseButton(0))
        {
            if (!_isMouseMoved && Vector3.Distance(Input.mousePosition, _mousePressPos) > 10f)
            {
                _isMouseMoved = true;
            }

            if (_isMouseMoved)
            {
                Vector2 pos;
                // Hand mode: the pointer is mapped into the hand's parent rectangle, and the hand
                // follows it and lays bubbles only while it is the last sibling.
                if (_hand && RectTransformUtility.ScreenPointToLocalPointInRectangle(_hand.transform.parent as RectTransform, Input.mousePosition, Camera.main, out pos))
                {
                    if (_hand.transform.GetSiblingIndex() == _hand.transform.parent.childCount - 1)
                    {
                        _hand.rectTransform.anchoredPosition = pos;
                        AddBubble(_hand.transform.position);
                    }
                }
                else
                {
                    // Without a hand, bubbles follow the drag object's trigger point, or the drag
                    // target; otherwise the mouse position is converted through the main camera,
                    // which also happens when the hand's rectangle mapping fails.
                    Vector3 worldPos;

                    if(null == _hand && _drag)
                    {
                        Transform center = (null != _drag._triggerPosition) ? _drag._triggerPosition : _drag._dragTarget;
                        worldPos = center.position;
                    }
                    else
                    {
                        worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    }

                    AddBubble(worldPos);

                    // The coverage threshold is tested only on this path; a target of 0 turns it
                    // off, and it fires once when Progress passes the target.
                    if (_checkerTargetPercentage > 0f)
                    {
                        if(!_hasSendPainterCheckCallback && Progress > _checkerTargetPercentage)
                        {
                            _hasSendPainterCheckCallback = true;
                            OnPainterCheckerCallback.Invoke(Progress);
                        }
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A press released without movement keeps the tool selected and fires no end event.
            if (_isMouseMoved)
            {
                _isMouseMoved = false;
                _onToolEnd.Invoke();
                BaseTool._currentTool = null;
            }
        }
    }
}
