/*
 * Turns ScribbleTool's finger-mode selection into a bottle squeeze animation that must finish
 * before drawing can start. The animation blocks input through _isStopFingerTouch and a block
 * layer, and _isCanClick stops repeated clicks until the animation or the finger fade is done.
 * Releasing the pointer after a stroke deselects the tool.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TanTool : ScribbleTool {
  [Space]
  [Header ("Bottle Anim Tool")]
  public Image _bottle;

  public GameObject _bottleSqueeze;

  public GameObject _liquid;
  
  public GameObject _blockLayer;

  Sequence _squeezeAnimSequence;

  bool _isCanClick = true;

  /// <summary>
  /// Shifts the finger down by 1136 minus the screen height before base.Start caches its position;
  /// with a screen height of 960, y drops by 176.
  /// </summary>
  protected override void Start () {
    Vector3 fingerPos = _finger.transform.localPosition;
    fingerPos.y -= 1136 - Screen.height;
    _finger.transform.localPosition = fingerPos; 

    base.Start();
  }

  /// <summary>
  /// Unlike the base class, clicking the current tool again deselects it and hides the finger, and
  /// clicks are only accepted again after that fade ends.
  /// </summary>
  protected override void ClickAction () {
    if (_scribbleMode == ScribbleMode.DragTool)
      return;
    if (!_isCanClick)
      return;
    _isCanClick = false;
    if (null != _currentTool && _currentTool is TanTool) {
      _currentTool.ResetAnim ();
    }
    if (this != _currentTool) {
      _currentTool = this;
      ShowSqueezeAnim ();
    } else {
      _currentTool = null;
      HideFinger (() => {
        _isCanClick = true;
      });
    }
  }

  /// <summary>
  /// Painters are cleared first and inited in the sequence's first callback. The bottle moves to
  /// (460,560) and tilts to -20° over 1 s, switches to the squeeze image, shows the liquid after
  /// 0.5 s, switches back after another 0.5 s, returns over 0.6 s, and after a final 0.5 s the
  /// finger appears and input is released. That is about 3.1 s in total.
  /// </summary>
  void ShowSqueezeAnim () {
    _isStopFingerTouch = true;
    _blockLayer.SetActive (true);

    ResetPainter ();

    var cachePos = _bottle.transform.localPosition;
    var cacheRotation = _bottle.transform.localEulerAngles;
    _squeezeAnimSequence = DOTween.Sequence ();
    _squeezeAnimSequence.AppendCallback (() => {
      foreach (var item in _arrayPainter) {
        InitPainter (item);
      }
    });
    _squeezeAnimSequence.Append (_bottle.rectTransform.DOLocalMove (new Vector3 (460.0f, 560.0f, 0.0f), 1.0f).SetEase (Ease.OutSine));
    _squeezeAnimSequence.Join (_bottle.rectTransform.DOLocalRotate (new Vector3 (0.0f, 0.0f, -20.0f), 1.0f, RotateMode.Fast));
    _squeezeAnimSequence.AppendCallback (() => {
      _bottle.enabled = false;
      _bottleSqueeze.SetActive (true);
    });
    _squeezeAnimSequence.AppendInterval (0.5f);
    _squeezeAnimSequence.AppendCallback (() => {
      _liquid.SetActive (true);
    });
    _squeezeAnimSequence.AppendInterval (0.5f);
    _squeezeAnimSequence.AppendCallback (() => {
      _bottleSqueeze.SetActive (false);
      _bottle.enabled = true;
    });
    _squeezeAnimSequence.Append (_bottle.rectTransform.DOLocalMove (new Vector3 (cachePos.x, cachePos.y, cachePos.z), 0.6f).SetEase (Ease.InSine));
    _squeezeAnimSequence.Join (_bottle.rectTransform.DOLocalRotate (new Vector3 (cacheRotation.x, cacheRotation.y, cacheRotation.z), 0.6f, RotateMode.Fast));
    _squeezeAnimSequence.AppendInterval (0.5f);
    _squeezeAnimSequence.AppendCallback (() => {
      ShowFinger ();
      _isCanClick = true;
      _blockLayer.SetActive (false);
      _isStopFingerTouch = false;
    });
  }

  protected override void MouseButtonDownAction () {
  }

  /// <summary>
  /// This can only run after the sequence's last callback has cleared _isStopFingerTouch, so its
  /// main effect is to hide the liquid on the first move.
  /// </summary>
  protected override void MouseButtonMovingAction () {
    if (_squeezeAnimSequence != null) {
      _squeezeAnimSequence.Kill ();
      _liquid.SetActive (false);
    }
  }

  /// <summary>
  /// The done voice-over plays only once. Clearing the current tool means the next click plays the
  /// squeeze again.
  /// </summary>
  protected override void MouseButtonUpAction () {
    if (_voDone && !_hasPlayVODone) {
      AudioManager.Instance.PlaySoundEffect (_voDone);
      _hasPlayVODone = true;
    }

    _currentTool = null;
    _isCanClick = true;
    HideFinger (() => {
      _isCanClick = true;
    });
  }
}
