using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Base of the draggable, clickable tools. It listens to its UGUIDrag (_drag, or the one on this
/// object) and hands clicks and drag steps to the virtual hooks below; _currentTool is the tool
/// selected in the whole game.
/// </summary>
public class BaseTool : MonoBehaviour {
  public static BaseTool _currentTool;

  [Header ("Base Tool")]
  public UGUIDrag _drag;
  public Image _imageDefault;
  public Sprite _spriteDefault;
  // Shown on _imageDefault while the tool is picked up.
  public Sprite _spritePickup;
  // Keeps drawn or placed results when the tool is reset.
  public bool _isKeepStatus;

  [Header ("Sound")]
  public AudioClip _soundStartDrag;
  public string _soundPathStartDrag;
  // Looped while dragging; a clip wins over a path.
  public AudioClip _soundDragging;
  public string _soundPathDragging;
  public AudioClip _soundEndDrag;
  public string _soundPathEndDrag;
  public AudioClip _voDone;
  protected string _draggingSoundId;
  protected bool _hasPlayVODone;

  [SerializeField]
  protected UnityEvent _onToolStart = new UnityEvent ();
  [SerializeField]
  protected UnityEvent _onToolEnd = new UnityEvent ();

  public UnityEvent OnToolStart { get { return _onToolStart; } }
  public UnityEvent OnToolEnd { get { return _onToolEnd; } }

  bool _isBound;
  Tweener _rotateTweener;
  Vector3 _cacheEuler;
  bool _hasCacheScale;
  Vector3 _cacheScale;

  // Bound in Awake too, as the popup tools hide Start; Start binds a UGUIDrag added after the tool.
  protected virtual void Awake () {
    BindDrag ();
  }

  protected virtual void Start () {
    BindDrag ();
  }

  void BindDrag () {
    if (null == _drag) {
      _drag = GetComponent<UGUIDrag> ();
    }
    if (_isBound || null == _drag)
      return;
    _isBound = true;
    _drag.DragBegin += OnDragToolBegin;
    _drag.Dragging += OnDragTool;
    _drag.DragEnd += OnDragToolEnd;
    _drag.DragTweenOver += OnDragToolTweenOver;
    _drag.Click += OnClickTool;
  }

  protected virtual void OnClickTool () {
  }

  protected virtual void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData) {
    if (null != _imageDefault && null != _spritePickup) {
      _imageDefault.sprite = _spritePickup;
    }
    PlaySound (_soundStartDrag, _soundPathStartDrag);
    if (string.IsNullOrEmpty (_draggingSoundId)) {
      if (_soundDragging) {
        _draggingSoundId = AudioManager.Instance.PlayMusic (_soundDragging, 1.0f, true, false);
      } else if (!string.IsNullOrEmpty (_soundPathDragging)) {
        _draggingSoundId = AudioManager.Instance.PlayMusic (_soundPathDragging, 1.0f, true, false);
      }
    }
  }

  protected virtual void OnDragTool (UGUIDrag drag, PointerEventData eventData) {
  }

  protected virtual void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData) {
    StopDraggingSound ();
    PlaySound (_soundEndDrag, _soundPathEndDrag);
    if (null != _imageDefault && null != _spritePickup) {
      _imageDefault.sprite = _spriteDefault;
    }
  }

  // The tool is home again after a drag.
  protected virtual void OnDragToolTweenOver (UGUIDrag drag) {
  }

  public virtual void ResetStatus () {
    ResetAnim ();
    StopDraggingSound ();
    if (null != _imageDefault && null != _spriteDefault) {
      _imageDefault.sprite = _spriteDefault;
    }
  }

  public virtual void InitStatus () {
  }

  /// <summary>
  /// Stops the selected wobble of PlayRotateAnim and puts the tool's angle back.
  /// </summary>
  public void ResetAnim () {
    if (null == _rotateTweener)
      return;
    _rotateTweener.Kill ();
    _rotateTweener = null;
    AnimTarget.localEulerAngles = _cacheEuler;
  }

  /// <summary>
  /// Wobbles the tool 10 degrees back and forth until ResetAnim.
  /// </summary>
  public void PlayRotateAnim () {
    ResetAnim ();
    _cacheEuler = AnimTarget.localEulerAngles;
    _rotateTweener = AnimTarget.DOLocalRotate (_cacheEuler + new Vector3 (0f, 0f, 10f), 0.3f).SetLoops (-1, LoopType.Yoyo);
  }

  /// <summary>
  /// A selected bottle grows by a tenth; unselected it goes back to its first scale.
  /// </summary>
  public void SetBottleSelected (bool isSelected) {
    if (!_hasCacheScale) {
      _hasCacheScale = true;
      _cacheScale = AnimTarget.localScale;
    }
    AnimTarget.DOScale (isSelected ? _cacheScale * 1.1f : _cacheScale, 0.2f);
  }

  Transform AnimTarget {
    get { return null != _imageDefault ? _imageDefault.transform : transform; }
  }

  void StopDraggingSound () {
    if (!string.IsNullOrEmpty (_draggingSoundId)) {
      AudioManager.Instance.StopMusicByGUID (_draggingSoundId);
      _draggingSoundId = null;
    }
  }

  void PlaySound (AudioClip clip, string path) {
    if (clip) {
      AudioManager.Instance.PlaySoundEffect (clip);
    } else if (!string.IsNullOrEmpty (path)) {
      AudioManager.Instance.PlaySoundEffect (path);
    }
  }
}
