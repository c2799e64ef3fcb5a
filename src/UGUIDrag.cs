using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Drags a UI tool with the pointer: _dragTarget follows the pointer (a screen offset moves it by
/// the same local offset) and goes home on release unless _isReleaseAutoBack is off. The tool
/// hears of every step through the events below; the end event comes before the return, so a
/// drop handler can still turn the return off.
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler {
  public enum DragBackEffect {
    Tween,
    Immediately
  }

  public delegate void DragCallback (UGUIDrag drag, PointerEventData eventData);
  public delegate void DragTweenCallback (UGUIDrag drag);

  public event DragCallback DragBegin;
  public event DragCallback Dragging;
  public event DragCallback DragEnd;
  // The target is home again (end of the return tween, or at once with Immediately).
  public event DragTweenCallback DragTweenOver;
  public event System.Action Click;

  public RectTransform _dragTarget;
  // The point used for hit tests and painting; callers fall back to _dragTarget when unset.
  public Transform _triggerPosition;
  public bool _isReleaseAutoBack = true;
  public DragBackEffect _backEffect = DragBackEffect.Tween;

  // A locked item shows its lock and can be neither dragged nor clicked.
  [SerializeField]
  private GameObject _itemLock;
  [SerializeField]
  private bool _isCanDrag = true;

  const float BACK_TIME = 0.3f;
  bool _isDragging;
  Vector2 _pointerOffset;
  // Home of _homeTarget, taken the first time that target is dragged.
  RectTransform _homeTarget;
  Vector3 _backPosition;
  Vector3 _backScale;
  Vector3 _backRotation;
  // Running returns: position, scale, rotation.
  Tween[] _backTweens = new Tween[3];

  public bool IsCanDrag {
    get { return _isCanDrag; }
    set { _isCanDrag = value; }
  }

  void Awake () {
    if (null == _dragTarget) {
      _dragTarget = transform as RectTransform;
    }
  }

  /// <summary>
  /// Sets the item's lock sign; null hides the old one and unlocks the item.
  /// </summary>
  public void SetItemLock (GameObject itemLock) {
    if (null != _itemLock && _itemLock != itemLock) {
      _itemLock.SetActive (false);
    }
    _itemLock = itemLock;
    if (null != _itemLock) {
      _itemLock.SetActive (true);
    }
  }

  public void OnBeginDrag (PointerEventData eventData) {
    if (!_isCanDrag || null != _itemLock || null == _dragTarget)
      return;
    _isDragging = true;
    if (_homeTarget != _dragTarget) {
      _homeTarget = _dragTarget;
      _backPosition = _dragTarget.localPosition;
      _backScale = _dragTarget.localScale;
      _backRotation = _dragTarget.localEulerAngles;
    }
    // A return still running stops where it is, and the drag goes on from there.
    for (int i = 0; i < _backTweens.Length; i++) {
      StopBack (i);
    }
    _pointerOffset = (Vector2)_dragTarget.localPosition - eventData.position;
    if (null != DragBegin) {
      DragBegin (this, eventData);
    }
  }

  public void OnDrag (PointerEventData eventData) {
    if (!_isDragging || !_isCanDrag || null == _dragTarget)
      return;
    Vector3 pos = _dragTarget.localPosition;
    _dragTarget.localPosition = new Vector3 (eventData.position.x + _pointerOffset.x, eventData.position.y + _pointerOffset.y, pos.z);
    if (null != Dragging) {
      Dragging (this, eventData);
    }
  }

  public void OnEndDrag (PointerEventData eventData) {
    if (!_isDragging)
      return;
    _isDragging = false;
    if (null != DragEnd) {
      DragEnd (this, eventData);
    }
    if (_isReleaseAutoBack) {
      BackScale ();
      BackRotation ();
      BackPosition ();
    }
  }

  public void OnPointerClick (PointerEventData eventData) {
    if (null != _itemLock)
      return;
    if (null != Click) {
      Click ();
    }
  }

  public void BackPosition () {
    if (!StopBack (0))
      return;
    if (_backEffect == DragBackEffect.Immediately) {
      _dragTarget.localPosition = _backPosition;
      BackOver ();
    } else {
      _backTweens[0] = _dragTarget.DOLocalMove (_backPosition, BACK_TIME).OnComplete (BackOver);
    }
  }

  public void BackScale () {
    if (!StopBack (1))
      return;
    if (_backEffect == DragBackEffect.Immediately) {
      _dragTarget.localScale = _backScale;
    } else {
      _backTweens[1] = _dragTarget.DOScale (_backScale, BACK_TIME);
    }
  }

  public void BackRotation () {
    if (!StopBack (2))
      return;
    if (_backEffect == DragBackEffect.Immediately) {
      _dragTarget.localEulerAngles = _backRotation;
    } else {
      _backTweens[2] = _dragTarget.DOLocalRotate (_backRotation, BACK_TIME);
    }
  }

  /// <summary>
  /// Stops one running return; false when the current target has no home yet (never dragged).
  /// </summary>
  bool StopBack (int index) {
    if (null != _backTweens[index]) {
      _backTweens[index].Kill ();
      _backTweens[index] = null;
    }
    return null != _dragTarget && _dragTarget == _homeTarget;
  }

  void BackOver () {
    _backTweens[0] = null;
    if (null != DragTweenOver) {
      DragTweenOver (this);
    }
  }
}
