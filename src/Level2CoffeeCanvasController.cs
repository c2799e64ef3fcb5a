/*
 * Runs the coffee-making popup as a fixed chain of steps, each unlocking the next: drag the bean
 * bag onto the bottle, then the water glass, then switch the machine on and, once brewing ends,
 * off. Each trigger handler ignores replays through a one-shot flag and plays a DOTween sequence.
 * At the end of that sequence it enables the next draggable or the switch and moves the hint
 * finger to it. Switching on starts shaking, a looping machine sound and a coroutine that brings
 * in the cup and re-enables the switch. Switching off fills the coffee image, marks the mission
 * done and closes the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class Level2CoffeeCanvasController : BaseDesignPanel
{
    public SpriteRenderer _target;
    public Transform _bottle;
    public Transform _bottleCap;
    public SpriteRenderer _bottleBean;
    public Transform _bottleWater;
    public RectTransform _cup;
    public RectTransform _beanBag;
    /// <summary>
    /// Set on the first valid bean trigger, so later triggers from the same bag are ignored.
    /// </summary>
    private bool _hasAddBean;
    public RectTransform _waterGlass;
    private bool _hasAddWater;
    public Toggle _switch;
    public Image _flush;
    public Image _coffee;
    public Image _tipFinger;

    public RectTransform _posBeanBag;
    public RectTransform _posBottle;
    public RectTransform _posWaterGlass;
    public RectTransform _posSwitch;
    public RectTransform _triggerPosBox;
    public RectTransform _triggerPosGlass;
    public AudioClip _effectPutBean;
    public AudioClip _effectPutWater;
    public AudioClip _effectPutCap;
    public AudioClip _effectSwitch;
    /// <summary>
    /// Handle returned by PlayMusic for the looping machine sound; it is nulled after stopping so
    /// the sound is stopped only once.
    /// </summary>
    string _machineWorkingSoundId;
    public AudioClip _effectMachineWorking;
    public AudioClip _effectCoffeeDone;

    public override void Start()
    {
        _waterGlass.gameObject.SetActive(false);
        _cup.gameObject.SetActive(false);
        base.Start();
        // The glass stays hidden and undraggable, and the switch stays off, until the earlier
        // steps enable them.
        _waterGlass.GetComponent<UGUIDrag>().IsCanDrag = false;
        _switch.enabled = false;
    }

    public override void Init()
    {
        SetTipFingerVisible(true);
        TipAction(_posBeanBag, _posBottle);
        _target.enabled = false;
    }


    public void SetTipFingerVisible(bool isVisible)
    {
        _tipFinger.enabled = isVisible;
        // Kills both the fade and the position tween on the finger, so any looping hint stops.
        _tipFinger.DOKill();
        _tipFinger.GetComponent<RectTransform>().DOKill();
    }

    /// <summary>
    /// From position to the to position. if from position equal to the to position, this will fade in and fade out.
    /// </summary>
    /// <param name="fromRectTransform"></param>
    /// <param name="toRectTransform"></param>
    private void TipAction(RectTransform fromRectTransform, RectTransform toRectTransform)
    {
        _tipFinger.enabled = true;
        // Existing hint loops are killed first; without this, the loop from the previous step
        // would keep running alongside the new one.
        _tipFinger.DOKill();
        _tipFinger.GetComponent<RectTransform>().DOKill();
        _tipFinger.GetComponent<RectTransform>().anchoredPosition = fromRectTransform.anchoredPosition;
        // Full alpha is restored because a killed fade loop can leave the finger partly
        // transparent.
        Color c = _tipFinger.color;
        _tipFinger.color = new Color(c.r, c.g, c.b, 1);
        if (fromRectTransform != toRectTransform)
        {
            // Loops forever, snapping back to the start each second, to trace a drag path from one
            // control to another.
            _tipFinger.GetComponent<RectTransform>().DOAnchorPos(toRectTransform.anchoredPosition, 1.0f).SetLoops(-1, LoopType.Restart);
        }
        else
        {
            // Yoyo fade 1 → 0 → 1 every 2 s, used to point at a single control such as the switch.
            _tipFinger.DOFade(0, 1.0f).SetLoops(-1, LoopType.Yoyo);
        }

    }

    #region Bean Action Coroutine
    public void OnTriggerBeanBag(CollisionTriggerTool tool)
    {
        if (tool.CurrentCollider == null)
        {
            return;
        }
        if (_hasAddBean)
        {
            return;
        }

        _waterGlass.gameObject.SetActive(true);
        _hasAddBean = true;

        // The bag no longer returns on release and can't be dragged while the scripted pour runs;
        // BackPosition at the end puts it back.
        UGUIDrag drag = _beanBag.GetComponent<UGUIDrag>();
        drag._isReleaseAutoBack = false;
        drag.IsCanDrag = false;

        RectTransform rt = drag._dragTarget;
        // Start positions are saved so the sequence can return the bag and cap exactly to them.
        Vector3 oriBagPos = rt.anchoredPosition;
        Vector3 oriCapLocalPos = _bottleCap.localPosition;
        Image bean = rt.Find("Bean").GetComponent<Image>();
        Sequence beanSeq = DOTween.Sequence();
        // The bag moves to the pour point tilted 80 degrees while the cap swings open; Join makes
        // these four tweens run together.
        beanSeq.Append(rt.DOAnchorPos(_triggerPosBox.anchoredPosition, 0.6f));
        beanSeq.Join(rt.DOLocalRotate(new Vector3(0, 0, 80), 0.6f));
        beanSeq.Join(_bottleCap.DOLocalMove(new Vector3(-0.6f, 0.86f), 0.5f));
        beanSeq.Join(_bottleCap.DOLocalRotate(new Vector3(0, 0, 30), 0.5f));
        beanSeq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_effectPutBean, 1);
            bean.enabled = true;
            _bottleBean.enabled = true;
            // From() fades the bottle beans in from transparent to their current alpha over 0.6 s.
            _bottleBean.DOFade(0f, 0.6f).From();
        });
        // Two 0.5 s blinks of the falling beans, each 0.4 s in and 0.1 s out, ending transparent.
        beanSeq.Append(bean.DOFade(1, 0.4f));
        beanSeq.Append(bean.DOFade(0, 0.1f));
        beanSeq.Append(bean.DOFade(1, 0.4f));
        beanSeq.Append(bean.DOFade(0, 0.1f));

        beanSeq.Append(rt.DOAnchorPos(oriBagPos, 0.3f));
        beanSeq.Join(rt.DOLocalRotate(new Vector3(0, 0, 0), 0.3f));
        beanSeq.Join(_bottleCap.DOLocalMove(oriCapLocalPos, 0.2f));
        beanSeq.Join(_bottleCap.DOLocalRotate(new Vector3(0, 0, 0), 0.2f));
        beanSeq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_effectPutCap, 1);
            drag.BackPosition();
        });
        beanSeq.AppendInterval(1);
        beanSeq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_OUT, 1);
        });
        // After a 1 s pause the bag slides out to x 545 and the glass slides in to x 193. Only
        // then is the bag hidden, the hint moved to the glass and glass dragging enabled.
        beanSeq.Append(_beanBag.DOAnchorPosX(545f, 0.6f));
        beanSeq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER, 1);
        });
        beanSeq.Append(_waterGlass.DOAnchorPosX(193, 0.6f));
        beanSeq.AppendCallback(() => { _beanBag.gameObject.SetActive(false); TipAction(_posWaterGlass, _posBottle); _waterGlass.GetComponent<UGUIDrag>().IsCanDrag = true; });




    }
    #endregion

    #region Water Action Coroutine
    public void OnTriggerWaterGlass(CollisionTriggerTool tool)
    {
        if (tool.CurrentCollider == null)
        {
            return;
        }
        if (_hasAddWater)
        {
            return;
        }

        _hasAddWater = true;

        // Same locking as for the bean bag, so dragging can't interrupt the pour.
        UGUIDrag drag = _waterGlass.GetComponent<UGUIDrag>();
        drag._isReleaseAutoBack = false;
        drag.IsCanDrag = false;



        RectTransform rt = drag._dragTarget;
        Vector3 oriGlassPos = rt.anchoredPosition;
        Vector3 oriCapLocalPos = _bottleCap.localPosition;

        // The glass has four child images for its fill levels; while the glass is tilted 25
        // degrees, the sequence swaps State1 through State4 in 0.5 s steps.
        Image state1 = rt.Find("State1").GetComponent<Image>();
        Image state2 = rt.Find("State2").GetComponent<Image>();
        Image state3 = rt.Find("State3").GetComponent<Image>();
        Image state4 = rt.Find("State4").GetComponent<Image>();

        Sequence waterSeq = DOTween.Sequence();
        waterSeq.Append(rt.DOAnchorPos(_triggerPosGlass.anchoredPosition, 0.6f));
        waterSeq.Join(rt.DOLocalRotate(new Vector3(0, 0, 25), 0.6f));
        waterSeq.Join(_bottleCap.DOLocalMove(new Vector3(-0.6f, 0.86f), 0.5f));
        waterSeq.Join(_bottleCap.DOLocalRotate(new Vector3(0, 0, 30), 0.5f));
        waterSeq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_effectPutWater, 1);
            state1.enabled = false;
            state2.enabled = true;
            // The bottle's Before water sprite fades in over 1 s; DelayTipSwitchOff later swaps it
            // for After.
            SpriteRenderer before = _bottleWater.Find("Before").GetComponent<SpriteRenderer>();
            before.enabled = true;
            before.DOFade(0, 1).From();
        });
        waterSeq.AppendInterval(0.5f);
        waterSeq.AppendCallback(() =>
        {
            state2.enabled = false;
            state3.enabled = true;
        });
        waterSeq.AppendInterval(0.5f);
        waterSeq.AppendCallback(() =>
        {
            state3.enabled = false;
            state4.enabled = true;
        });
        waterSeq.Append(rt.DOAnchorPos(oriGlassPos, 0.3f));
        waterSeq.Join(rt.DOLocalRotate(new Vector3(0, 0, 0), 0.3f));
        waterSeq.Join(_bottleCap.DOLocalMove(oriCapLocalPos, 0.2f));
        waterSeq.Join(_bottleCap.DOLocalRotate(new Vector3(0, 0, 0), 0.2f));
        waterSeq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_effectPutCap, 1);
            drag.BackPosition();
            // Passing the same RectTransform twice makes the hint pulse on the switch instead of
            // moving.
            TipAction(_posSwitch, _posSwitch);
            _switch.enabled = true;
        });


    }
    #endregion

    public void OnSwitch(bool isOn)
    {
        // Shakes are killed first, so switching off stops the looping shakes started by the on
        // branch, and switching on never stacks two shakes.
        Transform beanAfterMachine = _bottleBean.GetComponent<Transform>();
        beanAfterMachine.DOKill();
        _bottle.DOKill();
        AudioManager.Instance.PlaySoundEffect(_effectSwitch, 1);
        SetTipFingerVisible(false);
        if (isOn)
        {
            // The switch is disabled while brewing so it can't be turned off until
            // DelayTipSwitchOff enables it again.
            _switch.enabled = false;
            // Played as looping music, so it keeps going until it is stopped by the returned id.
            _machineWorkingSoundId = AudioManager.Instance.PlayMusic(_effectMachineWorking, 1, true);

            beanAfterMachine.DOShakePosition(2f, new Vector3(0.1f, 0.2f, 0), 10, 90, false).SetLoops(-1, LoopType.Restart);
            _bottle.DOShakePosition(3, 1, 10).SetLoops(-1, LoopType.Restart);
            _cup.gameObject.SetActive(true);
            StartCoroutine(DelayTipSwitchOff());

        }
        else
        {
            OnCoffeeDone();
        }
    }

    /// <summary>
    /// Brewing timeline from the switch-on: at 1.5 s the bottle water changes to its After sprite,
    /// at 2.4 s the cup slides in to x -118, and at 3.0 s the machine sound stops and the switch
    /// works again with a pulsing hint.
    /// </summary>
    IEnumerator DelayTipSwitchOff()
    {
        yield return new WaitForSeconds(1.5f);

        SpriteRenderer before = _bottleWater.Find("Before").GetComponent<SpriteRenderer>();
        SpriteRenderer after = _bottleWater.Find("After").GetComponent<SpriteRenderer>();
        before.enabled = false;
        after.enabled = true;
        yield return new WaitForSeconds(0.9f);

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        _cup.DOAnchorPosX(-118f, 0.6f);

        yield return new WaitForSeconds(0.6f);
        if (!string.IsNullOrEmpty(_machineWorkingSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(_machineWorkingSoundId);
            _machineWorkingSoundId = null;
        }
        _switch.enabled = true;
        TipAction(_posSwitch, _posSwitch);

    }

    void OnCoffeeDone()
    {
        _switch.enabled = false;

        // The flush image fills over 1 s, then its fill origin is set to 0, its fill is reset to
        // full and it empties over 1 s.
        _flush.DOFillAmount(1f, 1f).OnComplete(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_effectCoffeeDone, 1);
            _flush.fillOrigin = 0;
            _flush.fillAmount = 1;
            _flush.DOFillAmount(0, 1);
        });
        // Completion follows the 2.5 s coffee fill, not the flush: only then is the target shown,
        // the mission flagged done and the panel closed.
        _coffee.DOFillAmount(1f, 2.5f).OnComplete(() =>
        {
            _target.enabled = true;
            _isMissionDone = true;
            Close();
        });
    }

    protected override void ActionInClose()
    {
    }
}
