/*
 * Paints onto a set of RenderTexturePainter objects in one of two ways: by dragging the tool
 * itself (DragTool) or by selecting it with a click and then moving a finger cursor (MoveFinger).
 * In drag mode, OnDragToolBegin sets each painter's role for the chosen ScribbleType, OnDragTool
 * sends every painter the screen position of the drag trigger, and OnDragToolEnd commits the
 * stroke through DoEndDrawActions. In finger mode, ClickAction makes this tool the shared static
 * _currentTool and Update polls mouse button 0 to draw. The Replace types treat painter 0 as the
 * main canvas and painter 1 as a temp canvas that is merged into the main one when a stroke ends.
 * An optional PaintCompleteChecker measures progress and fires a callback once it passes a
 * threshold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class ScribbleTool : BaseTool {
  /// <summary>
  /// MoveFinger means the tool is chosen by a click and Update draws under the pointer; DragTool
  /// means drawing follows the drag callbacks, and Update returns at once.
  /// </summary>
  public enum ScribbleMode {
    MoveFinger,
    DragTool
  }
  /// <summary>
  /// Decides how IsEraser and the blend mode are set on each painter at drag start, and how the
  /// stroke is committed at drag end.
  /// </summary>
  public enum ScribbleType {
    Scribble,
    Erase,
    Replace,
    ReplaceErase,
    DrawLine,
    CutShape
  }
  [Space]
  [Header ("Tool Type")]
  public ScribbleMode _scribbleMode;
  public ScribbleType _scribbleType;

  //游戏中，最常用的方法，画的主要方法；
  public RenderTexturePainter[] _arrayPainter;

  [SerializeField]
  private RenderTexturePainter _mainPainter;

  [SerializeField]
  private RenderTexturePainter _tempPainter;

  /// <summary>
  /// The setter writes both the field and slot 0, so code that indexes the array sees the new
  /// painter; the array must already hold that slot.
  /// </summary>
  public RenderTexturePainter MainPainter {
    get {
      return _mainPainter;
    }
    set {
      _mainPainter = value;
      _arrayPainter[0] = value;
    }
  }
  public RenderTexturePainter TempPainter {
    get {
      return _tempPainter;
    }
    set {
      _tempPainter = value;
      _arrayPainter[1] = value;
    }
  }

  [Header ("Use Pen Texture")]
  public bool _usePenTexture;

  public Texture _penTexture;

  [Header ("Replace Erase Texture")]
  public Texture2D _replaceEraseTexture;

  [Header ("Replace Texture")]
  public bool _useLastTexture;

  public Texture2D _lastTexture;

  [Header ("Use Finger Move")]
  bool _isFingerMoved;

  public Image _finger;

  public bool _isHideFingerInMove;

  Vector3 _cacheFingerPos;

  Vector3 _mousePressPos;

  // The running canvas fade, so a new reset stops it before starting another.
  Coroutine _fadeOutCoroutine;

  /// <summary>
  /// While true, Update ignores all input; TanTool sets it for the length of its squeeze animation.
  /// </summary>
  protected bool _isStopFingerTouch;

  [Header ("Particle Effect")]
  public ParticleSystem _particleDragging;

  protected delegate void HideFingerCallback ();

  [Header ("Painter Checker")]
  public bool _usePainterChecker;
  public PaintCompleteChecker _painterChecker;
  [Range (0.0f, 1.0f)]
  public float _checkerTargetPercentage;
  /// <summary>
  /// Lets the checker callback fire at most once per drag. It is cleared in OnDragToolBegin, and
  /// once it is set OnDragTool stops drawing.
  /// </summary>
  bool _hasSendPainterCheckCallback;

  [System.Serializable]
  public class PainterCheckerCallbackWithFloat : UnityEvent<float> { }

  [SerializeField]
  protected PainterCheckerCallbackWithFloat _onPainterCheckerCallback = new PainterCheckerCallbackWithFloat ();

  [Header ("Click Item Callback")]
  [SerializeField]
  private UnityEvent _onCutShapeCallback = new UnityEvent ();

  /// <summary>
  /// Copied into the painter's brush scale by InitPainter only when above zero; at zero or below,
  /// the painter keeps its own scale.
  /// </summary>
  public float _penScale = 1.0f;

  public UnityEvent OnCutShapeCallback {
    get { return _onCutShapeCallback; }
  }

  public PainterCheckerCallbackWithFloat OnPainterCheckerCallback {
    get {
      return _onPainterCheckerCallback;
    }
  }

  protected override void Start () {
    base.Start ();
    StartCoroutine (InitTool ());
  }

  /// <summary>
  /// Caches the finger's resting position so ShowFinger can put it back. Start calls this after
  /// base.Start, so any offset a subclass applies before that is included in the cached value.
  /// </summary>
  public IEnumerator InitTool () {
    if (_scribbleMode == ScribbleMode.MoveFinger && null != _finger) {
      _cacheFingerPos = _finger.transform.localPosition;
    }
    yield return new WaitForEndOfFrame ();
  }

  protected override void OnClickTool () {
    base.OnClickTool ();

    ClickAction ();
  }

  public void TriggerClickTool () {
    OnClickTool ();
  }

  /// <summary>
  /// A click in finger mode selects this tool: the previous ScribbleTool has its animation reset
  /// and is deselected, every painter is inited, and the finger fades in. Clicking the tool that is
  /// already current does nothing.
  /// </summary>
  protected virtual void ClickAction () {
    if (_scribbleMode == ScribbleMode.DragTool)
      return;
    if (_currentTool == this)
      return;
    if (null != _currentTool && _currentTool is ScribbleTool) {
      _currentTool.ResetAnim ();
      _currentTool.SetBottleSelected (false);
    }
    if (this != _currentTool) {
      SetBottleSelected (true);
      PlayRotateAnim ();
      _currentTool = this;

      foreach (var item in _arrayPainter) {
        InitPainter (item);
      }

      ShowFinger (true);
    } else {
      _currentTool.SetBottleSelected (false);
      _currentTool = null;
      HideFinger (null, true);
    }
  }

  /// <summary>
  /// The finger is made the last sibling because Update only moves it and draws while it is the
  /// last child of its parent. With doAnim, the finger returns to its cached spot and fades from
  /// alpha 0 to 1 over 0.5 s; DOKill first stops any fade still running.
  /// </summary>
  protected void ShowFinger (bool doAnim = true) {
    if (null == _finger)
      return;
    _finger.gameObject.SetActive (true);
    if (_isHideFingerInMove) {
      _finger.enabled = true;
    }
    _finger.transform.SetAsLastSibling ();
    if (doAnim) {
      _finger.transform.localPosition = _cacheFingerPos;
      _finger.DOKill ();
      _finger.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
      _finger.DOFade (1.0f, 0.5f);
    }
  }

  /// <summary>
  /// The callback runs only after the finger is deactivated: at the end of the 0.5 s fade when
  /// animated, otherwise at once.
  /// </summary>
  protected void HideFinger (HideFingerCallback callback = null, bool doAnim = true) {
    if (null == _finger)
      return;

    if (doAnim) {
      _finger.DOKill ();
      _finger.DOFade (0.0f, 0.5f).OnComplete (() => {
        _finger.gameObject.SetActive (false);
        if (callback != null) {
          callback ();
        }
      });
    } else {
      _finger.gameObject.SetActive (false);
      if (callback != null) {
        callback ();
      }
    }
  }

  /// <summary>
  /// Clears _currentTool even when it is not a ScribbleTool; ResetAnim runs only for a tool in
  /// MoveFinger mode.
  /// </summary>
  public static void DisableCurrentScribbleTool () {
    if (null != _currentTool && _currentTool is ScribbleTool) {
      var scribbleTool = _currentTool as ScribbleTool;
      if (scribbleTool._scribbleMode == ScribbleMode.MoveFinger) {
        scribbleTool.ResetAnim ();
      }
      var finger = scribbleTool._finger;
      if (null != finger) {
        finger.DOKill ();
        finger.DOFade (0.0f, 0.5f).OnComplete (() => {
          finger.gameObject.SetActive (false);
        });
      }
    }
    _currentTool = null;
  }

  /// <summary>
  /// Replace resets only the main painter; every other type clears the canvas of every painter.
  /// </summary>
  public void ResetPainter () {

    //scribble 的时候，都会调用这个方法；

    if (_scribbleType == ScribbleType.Replace) {
      var mainPainter = _arrayPainter[0];
      mainPainter.ResetPainter ();
    } else {
      foreach (var item in _arrayPainter) {

        //这里把RT,mainTexture和maskTexture都给清了一下；
        item.ResetCanvas ();
      }
    }
  }

  public void ResetPainterStatus (bool isEraser) {
    foreach (var item in _arrayPainter) {
      item.IsEraser = isEraser;
    }
  }

  /// <summary>
  /// Painters fade one after another: alpha goes 1.0, 0.98, … 0.02 over 50 frames, and then the
  /// painter is disposed. Painters that were never inited are skipped, so two inited painters take
  /// 100 frames in total.
  /// </summary>
  protected IEnumerator FadeOutPaintCanvas () {
    foreach (var painter in _arrayPainter) {
      if (painter.IsInited) {
        for (int i = 0; i < 100; i += 2) {
          painter.CanvasAlpha = 1.0f - i * 0.01f;
          yield return new WaitForEndOfFrame ();
        }
        painter.Dispose ();
      }
    }

  }

  /// <summary>
  /// Erase tools leave their painters as they are. Stopping the earlier coroutine first keeps two
  /// fades from running on the same painters.
  /// </summary>
  public override void ResetStatus () {
    base.ResetStatus ();

    if (!_isKeepStatus && _scribbleType != ScribbleType.Erase) {
      if (null != _fadeOutCoroutine) {
        StopCoroutine (_fadeOutCoroutine);
      }

      //因为这些painter是共享的，又创建新的task，所以如果还没结束上一个FadeOut时，会读取到新的painter，扔掉的效果是一样的；

      _fadeOutCoroutine = StartCoroutine (FadeOutPaintCanvas ());
    }

    //这里安全措施一下，关掉currentTool;
    DisableCurrentScribbleTool ();
  }

  public override void InitStatus () {
  }

  /// <summary>
  /// Init runs only once per painter. The pen texture is overridden only when the tool has one set.
  /// </summary>
  protected void InitPainter (RenderTexturePainter painter, string texturePath = null) {
    if (!painter.IsInited) {
      painter.Init ();
    }
    painter._penTexture = null != _penTexture ? _penTexture : painter._penTexture;
    painter._brushScale = _penScale > 0.0f ? _penScale : painter._brushScale;
  }

  /// <summary>
  /// Loads the sprite asynchronously from StreamingAssets and assigns it to the main painter's
  /// SpriteRenderer once it arrives; the painter must have that component.
  /// </summary>
  public void SetInitPainterSpriteRenderer (string path) {//replace
    var mainPainter = _arrayPainter[0];
    ResManager.Instance.LoadAsset (new ResManager.Asset (path, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets), (obj) => {
      mainPainter.GetComponent<SpriteRenderer> ().sprite = obj.sprite;
    });
  }

  public RenderTexturePainter getRenderTexturePainterByIndex (int index) {
    return _arrayPainter[index];
  }

  /// <summary>
  /// Ignored unless the type is Replace or ReplaceErase. Both painters are inited before they get the
  /// same source texture.
  /// </summary>
  public void SetReplaceTexture (Texture2D texture) {
    if (_scribbleType != ScribbleType.Replace && _scribbleType != ScribbleType.ReplaceErase)
      return;
    var mainPainter = _arrayPainter[0];
    var subPainter = _arrayPainter[1];

    InitPainter (mainPainter);
    InitPainter (subPainter);

    mainPainter.SourceTexture = texture;
    subPainter.SourceTexture = texture;
  }

  /// <summary>
  /// The texture is stored only when _useLastTexture is on; the next Replace or ReplaceErase drag
  /// start hands it to the painters.
  /// </summary>
  public void SetBackupTexture (Texture2D texture) {
    if (!_useLastTexture)
      return;

    _lastTexture = texture;
  }

  //apply当拖动时，执行的代码；
  protected override void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData) {

    base.OnDragToolBegin (drag, eventData);

    //执行特效；

    if (_particleDragging) {
      _particleDragging.Play ();
    }

    // In drag mode, starting a drag makes this the current tool and sets each painter's role for
    // the stroke.
    if (_scribbleMode == ScribbleMode.DragTool) {

      //游戏中非常重要的方法啊；

      _currentTool = this;

      // For Replace, the main painter erases while the temp painter draws its source with alpha
      // blending (SrcAlpha, OneMinusSrcAlpha), so the stroke shows during the drag. ReplaceErase
      // gives the temp painter _replaceEraseTexture instead and also makes the painters from index
      // 2 onward erase.
      if (_scribbleType == ScribbleType.Replace || _scribbleType == ScribbleType.ReplaceErase) {

        //这里，如果效果为replace或replace erase的时候；
        //会使用_lastTexture来把painter上污渍的区域，暴露出来一部分；

        if (_useLastTexture && null != _lastTexture) {
          // Gives both painters _lastTexture; the temp painter's source is then overwritten just
          // below.
          SetReplaceTexture (_lastTexture);
        }

        var mainPainter = _arrayPainter[0];
        var subPainter = _arrayPainter[1];

        InitPainter (mainPainter);
        InitPainter (subPainter);

        //注意这里的tempPainter不要被Dispose;

        if (_scribbleType == ScribbleType.ReplaceErase) {
          subPainter.SourceTexture = _replaceEraseTexture;
        } else {
          subPainter.SourceTexture = mainPainter.SourceTexture;
        }

        mainPainter.IsEraser = true;

        //这里的tempPainter，draw得都是vector，不是mask；
        subPainter.CanvasMat.SetFloat ("_BlendSrc", (float)BlendMode.SrcAlpha);
        subPainter.CanvasMat.SetFloat ("_BlendDst", (float)BlendMode.OneMinusSrcAlpha);

        if (_scribbleType == ScribbleType.ReplaceErase) {
          for (int i = 2; i < _arrayPainter.Length; i++) {
            var item = _arrayPainter[i];
            InitPainter (item);
            item.IsEraser = true;
          }
        }

      } else {

        //scribble的情况；

        foreach (var item in _arrayPainter) {
          InitPainter (item);

          //指代的是allowDraw;

          var isEraser = item.IsEraser;
          // Scribble draws, while Erase and CutShape erase; DrawLine and the other types keep the
          // painter's current IsEraser.
          if (_scribbleType == ScribbleType.Scribble) {
            isEraser = false;
          } else if (_scribbleType == ScribbleType.Erase || _scribbleType == ScribbleType.CutShape) {
            isEraser = true;
          }
          item.IsEraser = isEraser;
        }
      }

      // The checker is reset at every drag start, so its progress begins again with each drag.
      if (_painterChecker) {
        _painterChecker.Reset ();
        _hasSendPainterCheckCallback = false;
      }

    }
  }

  protected override void OnDragTool (UGUIDrag drag, PointerEventData eventData) {

    base.OnDragTool (drag, eventData);

    // Returns when there is no drag. CutShape draws nothing during the drag and stamps only once,
    // at the end.
    if (_scribbleMode != ScribbleMode.DragTool || null == _drag)
      return;

    if (_scribbleType == ScribbleType.CutShape)
      return;

    if (_painterChecker && _hasSendPainterCheckCallback)
      return;

    //根据_triggerPosition把屏幕坐标换算成世界坐标；
    var triggerTransform = _drag._triggerPosition != null ? _drag._triggerPosition : _drag._dragTarget;
    // The trigger point is used when set, otherwise the drag target; Camera.main turns it into the
    // screen position that the painters expect.
    var screenPos = Camera.main.WorldToScreenPoint (triggerTransform.position);

    //数组中上的所有painter，都跟着使用相同的screenPos进行填写；

    foreach (var item in _arrayPainter) {

      //shape的draw和texture的draw，会有些不一样；
      //如果_usePenTexture的时候，就重新设置一下_isUseVectorGraphic;

      var cacheIsUseVectorGraphic = item._isUseVectorGraphic;
      // With a pen texture, vector drawing is switched off for this single Drawing call and then
      // restored, so the painter keeps its own setting.
      if (_usePenTexture) {
        item._isUseVectorGraphic = false;
      }

      item.Drawing (screenPos);
      if (_usePenTexture) {
        item._isUseVectorGraphic = cacheIsUseVectorGraphic;
      }
    }

    if (_painterChecker) {
      _painterChecker.Drawing (screenPos);
      // The comparison is strict, so with a target of 0.8 the progress must rise above 0.8. Once
      // it does, Replace shows its source, the stroke is committed early through DoEndDrawActions,
      // and listeners receive the progress value.
      if (!_hasSendPainterCheckCallback && _painterChecker.Progress > _checkerTargetPercentage) {
        _hasSendPainterCheckCallback = true;
        if (_scribbleType == ScribbleType.Replace) {
          var mainPainter = _arrayPainter[0];
          mainPainter._isShowSource = true;
        }
        DoEndDrawActions ();
        OnPainterCheckerCallback.Invoke (_painterChecker.Progress);
      }
    }
  }

  //事件的总结，光执行完事件也不行啊，还必须执行完tween case;
  protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData) {

    //这一段代码，做的主要部分是就是，等着拖动的动画终结时，做最后的贴图处理，
    //也不能在动画结束时的OnComplete时，做这种收尾处理，因为和下一次的painting处理会混在一起，不流畅；
    //正确的做法是，直接继承方法，等着回调就好了；

    if (_scribbleType == ScribbleType.CutShape) {
      // Runs before the base end handling and regardless of mode.
      OnCutShapeCallback.Invoke ();
    }

    //执行基类的拖动收尾动画；

    base.OnDragToolEnd (drag, eventData);

    //只针对DragTool方法，去处理；

    if (_scribbleMode != ScribbleMode.DragTool)
      return;

    // Closes the checker's stroke before the painters commit theirs.
    if (_painterChecker) {
      _painterChecker.EndDraw ();
    }

    //直接执行了EndDraw的方法；

    DoEndDrawActions ();

    //这个比较关键，regist的invoke不能放到DoEndDrawActions里，running coroutine！= 1;

    _onToolEnd.Invoke ();
  }

  /// <summary>
  /// For CutShape, each painter stamps a single texture draw at the trigger point with vector
  /// drawing off, and vector drawing is then set to true. Next, EndDraw is called on every painter.
  /// For the Replace types, the temp blend becomes One/Zero so its canvas copies across unblended,
  /// the main painter stops erasing, the temp canvas is drawn into the main RenderTexture at the
  /// temp painter's screen position, and the temp canvas is cleared. Erase leaves painters with
  /// IsEraser false, while CutShape flips each painter's flag.
  /// </summary>
  private void DoEndDrawActions () {
    if (_scribbleMode != ScribbleMode.DragTool)
      return;

    if (_scribbleType == ScribbleType.CutShape) {
      var triggerTransform = _drag._triggerPosition != null ? _drag._triggerPosition : _drag._dragTarget;
      var screenPos = Camera.main.WorldToScreenPoint (triggerTransform.position);

      foreach (var item in _arrayPainter) {
        item._isUseVectorGraphic = false;

        item.Drawing (screenPos, null, true);

        item._isUseVectorGraphic = true;

      }
    }

    //是要把color填充到mainTexture中去；
    foreach (var item in _arrayPainter) {
      item.EndDraw ();
    }

    if (_scribbleType == ScribbleType.Replace || _scribbleType == ScribbleType.ReplaceErase) {

      //这种replace的情况是，两个painter共同作画的；
      //把tempRT上的内容，填写到mainRT中去，把tempRT清空；

      var mainPainter = _arrayPainter[0];
      var tempPainter = _arrayPainter[1];

      //修改bdlendMode的的时机要注意，在DragToolBegin中修改的话，会不见；
      //如果要看之类的painter的话，这个必须放在EndDrag里修改；

      tempPainter.CanvasMat.SetFloat ("_BlendSrc", (float)BlendMode.One);
      tempPainter.CanvasMat.SetFloat ("_BlendDst", (float)BlendMode.Zero);
      mainPainter.IsEraser = false;

      mainPainter.ClickDraw (Camera.main.WorldToScreenPoint (tempPainter.transform.position), Camera.main, mainPainter.RenderTexture, 1.0f, tempPainter.CanvasMat);

      tempPainter.ClearCanvas ();

      if (_scribbleType == ScribbleType.ReplaceErase) {
        for (int i = 2; i < _arrayPainter.Length; i++) {
          var item = _arrayPainter[i];
          item.IsEraser = false;
        }
      }

    } else if (_scribbleType == ScribbleType.Erase || _scribbleType == ScribbleType.CutShape) {

      //需要修改颜色值的，来改变isEraser的_allowDraw值；
      //不需要修改颜色值的内容，在双击的时候，就该设置为true了，这个地方的代码多余了；

      //修改的maskTex的颜色值，渲染器颜色也有修改；
      //修改完maskTex的颜色值，要修改回去；

      foreach (var item in _arrayPainter) {
        var isEraser = !item.IsEraser;
        if (_scribbleType == ScribbleType.Scribble) {
          isEraser = true;
        } else if (_scribbleType == ScribbleType.Erase) {
          isEraser = false;
        }
        item.IsEraser = isEraser;
      }
    }
  }

  //dotween动画执行完之后的代码；
  protected override void OnDragToolTweenOver (UGUIDrag drag) {
    base.OnDragToolTweenOver (drag);

    if (_particleDragging) {
      _particleDragging.Stop ();
    }
  }

  protected virtual void MouseButtonDownAction () {
  }

  protected virtual void MouseButtonMovingAction () {
  }

  protected virtual void MouseButtonUpAction () {
  }

  /// <summary>
  /// Runs only in finger mode, only while this is the current tool, and only while touch is not
  /// blocked.
  /// </summary>
  void Update () {
    if (_scribbleMode == ScribbleMode.DragTool) {
      return;
    }
    if (_currentTool != this) {
      return;
    }
    if (_isStopFingerTouch) {
      return;
    }

    //这里控制了手指的动画的时机，最好防止主要的os,善于执行游戏主方法的时机；
    if (Input.GetMouseButtonDown (0)) {

      // A press records the start position. DrawLine also stamps one click on each painter at that
      // point, but only if the previous stroke ended with movement.
      if (!_isFingerMoved) {
        _mousePressPos = Input.mousePosition;

        if (_scribbleType == ScribbleType.DrawLine) {
          for (int i = 0; i < _arrayPainter.Length; i++) {
            var item = _arrayPainter[i];
            if (item) {

              //这个方法，在mousebegin时，会交换，一个painter和tempPainter的值；
              //但是这里可能是有些不稳定的问题；

              item.ClickDraw (_mousePressPos, null, null, item._brushScale);
            }
          }
        }
      }

      MouseButtonDownAction ();

      // Start events and the start sound fire on every press, including short taps.
      _onToolStart.Invoke ();

      if (_soundStartDrag) {
        AudioManager.Instance.PlaySoundEffect (_soundStartDrag);
      } else if (!string.IsNullOrEmpty (_soundPathStartDrag)) {
        AudioManager.Instance.PlaySoundEffect (_soundPathStartDrag);
      }

    }

    if (Input.GetMouseButton (0)) {

      // The threshold is strict: from a press at (100,100), the point (106,108) is exactly 10 away
      // and does not count, while (107,108), about 10.6 away, does.
      if (!_isFingerMoved && Vector3.Distance (Input.mousePosition, _mousePressPos) > 10.0f) {
        _isFingerMoved = true;
      }

      if (null != _finger && _isHideFingerInMove) {
        _finger.DOKill ();
        _finger.enabled = false;
      }

      if (_isFingerMoved && string.IsNullOrEmpty (_draggingSoundId)) {
        if (_soundDragging) {
          _draggingSoundId = AudioManager.Instance.PlayMusic (_soundDragging, 1.0f, true, false);
        } else if (!string.IsNullOrEmpty (_soundPathDragging)) {
          _draggingSoundId = AudioManager.Instance.PlayMusic (_soundPathDragging, 1.0f, true, false);
        }
      }

      // Once the pointer has moved and a finger exists, the finger follows the pointer in its
      // parent's local space and the painters draw at the finger's screen position, but only while
      // it is the top sibling. Otherwise the painters draw at the raw mouse position.
      if (_isFingerMoved && _finger) {
        Vector2 localPoint = Vector2.zero;

        //如果local中存在这个手指的screenPos的话，拿到这个screenPos;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle (_finger.transform.parent as RectTransform, Input.mousePosition, Camera.main, out localPoint) && _finger.transform.GetSiblingIndex () == _finger.transform.parent.childCount - 1) {

          _finger.rectTransform.anchoredPosition = localPoint;
          var screenPos = Camera.main.WorldToScreenPoint (_finger.transform.position);

          //将screenPos传到渲染图里去，因为有不同的painter，所以有数组；

          foreach (var item in _arrayPainter) {
            item.Drawing (screenPos);
          }
        }
      } else {
        foreach (var item in _arrayPainter) {
          item.Drawing (Input.mousePosition);
        }
      }

      MouseButtonMovingAction ();
    }

    // The finger hidden while pressed shows again on release.
    if (Input.GetMouseButtonUp (0) && null != _finger && _isHideFingerInMove) {
      _finger.enabled = true;
    }

    // Ends a stroke only after movement: a tap within 10 pixels stops no sound, calls no EndDraw
    // and does not invoke _onToolEnd.
    if (Input.GetMouseButtonUp (0) && _isFingerMoved) {
      if (!string.IsNullOrEmpty (_draggingSoundId)) {
        AudioManager.Instance.StopMusicByGUID (_draggingSoundId);
        _draggingSoundId = null;
      }

      if (_isFingerMoved) {
        if (_soundEndDrag) {
          AudioManager.Instance.PlaySoundEffect (_soundEndDrag);
        } else if (!string.IsNullOrEmpty (_soundPathEndDrag)) {
          AudioManager.Instance.PlaySoundEffect (_soundPathEndDrag);
        }

        _isFingerMoved = false;
        foreach (var item in _arrayPainter) {
          item.EndDraw ();
        }
        MouseButtonUpAction ();

        _onToolEnd.Invoke ();
      }
    }
  }
}
