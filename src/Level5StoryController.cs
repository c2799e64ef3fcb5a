/*
 * Runs the three scripted story scenes of level 5 (calendar, intro and ending), each as a DOTween
 * sequence that moves UI pieces and plays a Spine animation, and tells the caller through a
 * callback when a scene is over. Each Play method first calls Init to turn on the _block image,
 * and each scene turns it off again before it hands control back. A finished scene destroys its
 * own view object, so each scene can play only once. The calendar and the ending keep their
 * callbacks in fields because they finish from UI events, SkipCalendar and OnClickPhone, rather
 * than from inside the sequence.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;
using UnityEngine.UI;

public class Level5StoryController : MonoBehaviour
{
    public Image _block;

    [Header("Calendar")]
    public RectTransform _viewCalendar;
    public SkeletonGraphic _calendarAnim;
	public Image _bgCalendar;
    public Image _btnSkipCalendar;
    /// <summary>
    /// Set by PlayCalendar and fired by SkipCalendar, whether SkipCalendar is reached from the skip
    /// button or from the end of the calendar animation.
    /// </summary>
    private CallbackType.CallbackV _calendarCallback;

    [Header("Intro")]
    public RectTransform _viewIntro;
    public RectTransform _introTalk;
    public SkeletonGraphic _introModel;
	public AudioClip _introVO;

    [Header("Ending")]
    public RectTransform _viewEnding;
    public RectTransform _endingTalk;
    public RectTransform _phone;
	public AudioClip _phoneVibrate;
    public SkeletonGraphic _endingModel;
	public AudioClip _endingVO;
	public Image _phoneTip;
    private CallbackType.CallbackV _endingCallback;
	/// <summary>
	/// Handle returned by AudioManager for the looping vibration. OnClickPhone uses it to stop that
	/// sound and then clears it, so a second stop is skipped.
	/// </summary>
	private string _phoneVibrateEffectID;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Turns the _block image on but fully transparent, so it is active without showing anything.
    /// </summary>
    private void Init()
    {
        _block.enabled = true;
        _block.color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// Timeline: at 0s the Spine clip starts, at 0.5s the calendar snaps to (-366, -280), and at 4s
    /// the block is lifted and the skip button appears. When the clip ends, the calendar waits 1s,
    /// slides to X -1127 in 0.3s and then calls SkipCalendar itself.
    /// </summary>
    public void PlayCalendar(CallbackType.CallbackV callback)
    {
        Init();
        _calendarCallback = callback;

		_bgCalendar.enabled = true;
        Sequence mySequence = DOTween.Sequence();

        // model
        mySequence.AppendCallback(()=> 
        {
            _calendarAnim.AnimationState.SetAnimation(0, "lv5_rili", false).Complete += (trackEntry)=>
            {
                _calendarAnim.GetComponent<RectTransform>().DOAnchorPosX(-1127, 0.3f).SetDelay(1f).OnComplete(() =>
                {
					SkipCalendar();
                });
            };
        });

        mySequence.AppendInterval(0.5f);
        mySequence.AppendCallback(()=>
        {
            _calendarAnim.GetComponent<RectTransform>().anchoredPosition = new Vector2(-366, -280f);
        });
        mySequence.AppendInterval(3.5f);
        mySequence.AppendCallback(() =>
        {
            _block.enabled = false;
            _btnSkipCalendar.enabled = true;
        });
    }

    /// <summary>
    /// DOKill stops the pending slide-out tween, so its OnComplete cannot call SkipCalendar a
    /// second time after the view has been destroyed.
    /// </summary>
    public void SkipCalendar()
    {
        _calendarAnim.GetComponent<RectTransform>().DOKill();
        DestroyImmediate(_viewCalendar.gameObject, true);
        _block.enabled = false;
        if(_calendarCallback != null)
        {
            _calendarCallback();
        }
    }

    public void PlayIntro(CallbackType.CallbackV callback)
    {
        Init();
        // Puts the intro view in place before the model slides in.
        _viewIntro.anchoredPosition = new Vector2(7.2f, 19.5f);

        Sequence mySequence = DOTween.Sequence();

        // model
        mySequence.Append(_introModel.GetComponent<RectTransform>().DOAnchorPosX(-1127, 0.5f).From());
        mySequence.AppendCallback(()=>
        {
            ShowText(_introTalk);
			AudioManager.Instance.PlaySoundEffect(_introVO);
            // The talk bubble and voice stay up until the non-looping "lv5_1" clip completes. Then
            // the model slides back out to X -1127 before the view is destroyed and the callback
            // runs.
            _introModel.AnimationState.SetAnimation(0, "lv5_1", false).Complete += (trackEntry)=>
            {
                HideText(_introTalk);
                _introModel.GetComponent<RectTransform>().DOAnchorPosX(-1127, 0.5f).OnComplete(() =>
                {
                    DestroyImmediate(_viewIntro.gameObject, true);
                    _block.enabled = false;
                    if(callback != null)
                    {
                        callback();
                    }
                });
            };
        });
    }

    /// <summary>
    /// Leaves the scene waiting: the phone shakes and vibrates with no end until OnClickPhone is
    /// called.
    /// </summary>
    public void PlayEnding(CallbackType.CallbackV callback)
    {
        Init();
        _endingCallback = callback;
        _viewEnding.anchoredPosition = new Vector2(0f, 0f);

        Sequence mySequence = DOTween.Sequence();

        // model
        mySequence.Append(_phone.DOAnchorPos(new Vector2(150, 41), 0.7f).SetEase(Ease.OutBack));
        mySequence.AppendCallback(() =>
        {
			// Passing true presumably loops the vibration sound. Its handle is kept so
			// OnClickPhone can stop that exact sound.
			_phoneVibrateEffectID = AudioManager.Instance.PlayMusic(_phoneVibrate, 1f, true, false);
            // Loops until the phone is tapped.
            _phone.DOShakePosition(3, 2, 10, 90).SetLoops(-1);
        });
        // Runs right after the previous callback, at 0.7s. The phone becomes clickable only now,
        // and the tip bobs by (10, 10) back and forth without end.
        mySequence.AppendCallback(()=>
        {
            _block.enabled = false;
            _phone.GetComponent<Image>().raycastTarget = true;
            _phoneTip.enabled = true;
            _phoneTip.GetComponent<RectTransform>().DOAnchorPos(new Vector2(10, 10), 1f).SetRelative().SetLoops(-1, LoopType.Yoyo);
        });
    }

    /// <summary>
    /// Continues the ending. Turning off raycastTarget stops a second tap, and DOKill ends the
    /// phone's endless shake before the phone slides away.
    /// </summary>
    public void OnClickPhone()
    {
		if(!string.IsNullOrEmpty(_phoneVibrateEffectID))
		{
			AudioManager.Instance.StopMusicByGUID(_phoneVibrateEffectID);
			_phoneVibrateEffectID = null;
		}
        _phone.GetComponent<Image>().raycastTarget = false;
        _phone.DOKill();
        Sequence mySequence = DOTween.Sequence();
        // The tip is destroyed at the start of the sequence. The phone then slides to X 610 in
        // 0.7s, and after that the model slides in to X -400 in 0.7s.
        mySequence.AppendCallback(()=>
        {
            DestroyImmediate(_phoneTip.gameObject, true);
        });
        // phone
        mySequence.Append(_phone.DOAnchorPosX(610, 0.7f).SetEase(Ease.InBack));
        // model
        mySequence.Append(_endingModel.GetComponent<RectTransform>().DOAnchorPosX(-400, 0.7f));
        mySequence.AppendCallback(() =>
        {
            ShowText(_endingTalk);
			AudioManager.Instance.PlaySoundEffect(_endingVO);

            // When "lv5_14" completes, a 0.6s pause follows. Then the bubble is hidden, the model
            // slides out, the view is destroyed and the stored ending callback runs.
            _endingModel.AnimationState.SetAnimation(0, "lv5_14", false).Complete += (trackEntry)=>
            {
                Sequence hideSequence = DOTween.Sequence();
                hideSequence.AppendInterval(0.6f);
                hideSequence.AppendCallback(()=>
                {
                    HideText(_endingTalk);
                    _endingModel.GetComponent<RectTransform>().DOAnchorPosX(-1127, 0.5f).OnComplete(() =>
                    {
                        DestroyImmediate(_viewEnding.gameObject, true);
                        _block.enabled = false;
                        if(_endingCallback != null)
                        {
                            _endingCallback();
                        }
                    });
                });
            };
        });
    }

    /// <summary>
    /// DOKill stops an unfinished ShowText scale-up first, so the two scale tweens on the bubble do
    /// not run against each other. The bubble stays active with a scale of zero.
    /// </summary>
    private void HideText(RectTransform bg)
    {
        bg.DOKill();
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(bg.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
    }

    /// <summary>
    /// Activates the bubble and restarts its scale from zero every time, so it always pops from
    /// nothing to full size in 0.5s with an overshoot.
    /// </summary>
    private void ShowText(RectTransform bg)
    {
        bg.gameObject.SetActive(true);
        bg.DOKill();
        bg.localScale = Vector3.zero;
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(bg.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
    }
}
