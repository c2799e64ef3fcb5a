/*
 * Plays the level's story scenes on a UI canvas: a timed street intro, an in-house opening and an
 * ending, each driven by a Spine SkeletonGraphic and DOTween sequences. A full-screen block image
 * fades in and out to hide view swaps. The in-house and ending scenes only start the character
 * animation; the event-named methods then show their speech bubbles, add a blinking tap hint and
 * hide them. NextStep resumes a paused animation. The callbacks passed to PlayInHouse and
 * PlayEnding are stored in fields and run only when the lv2_2 or lv2_10 bubble is hidden.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Level2StoryController : MonoBehaviour
{
    /// <summary>
    /// Full-screen image used as a fade cover; each scene enables it and sets it to fully
    /// transparent white at the start.
    /// </summary>
    public Image _block;

    [Header("OnStreet")]
    public GameObject _viewOnStreet;
    public SkeletonGraphic _streetModel;
    public AudioClip _bird;
    public AudioClip _doorBell;

    [Header("InHouse")]
    public GameObject _viewInHouse;

    public SkeletonGraphic _houseModel;
    public GameObject _inHouseTalkStart;
    public GameObject _inHouseTalkEnd;
    public RectTransform _inHouseStartTalk1;
    public RectTransform _inHouseStartTalk2;
    public RectTransform _endingTalk1;
    public RectTransform _endingTalk2;
    public AudioClip _characterInEffect;
    public AudioClip _characterOutEffect;

    /// <summary>
    /// Set by PlayInHouse and PlayEnding, and invoked from OnHideDialogue after the lv2_2 and
    /// lv2_10 bubbles close.
    /// </summary>
    private CallbackType.CallbackV _playStartCallback;
    private CallbackType.CallbackV _playEndCallback;

    /// <summary>
    /// In-house view position from before PlayInHouse moves it; restored when lv2_2 is hidden.
    /// </summary>
    private Vector2 _viewInHouseBackupPos = Vector2.zero;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PlayOnStreet(CallbackType.CallbackV callback = null)
    {
        // The model's scale is saved and zeroed so it stays hidden until the first animation has
        // started, then restored 0.2s later.
        Vector3 modelScale = _streetModel.GetComponent<RectTransform>().localScale;
        _streetModel.GetComponent<RectTransform>().localScale = Vector3.zero;
        _streetModel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-254f, -515f);
        _viewOnStreet.GetComponent<RectTransform>().anchoredPosition = new Vector2(297f, 0f);

        var fadeDuration = 0.8f;

        _block.enabled = true;
        _block.color = new Color(1f, 1f, 1f, 0.0f);

        // Timeline: animation and bird sound at 0s, model shown at 0.2s, pan starts at 4.2s, door
        // bell at 5.7s. The block fades to opaque from 7.7s to 8.5s, the street view is destroyed,
        // the block fades back by 9.3s, then the callback runs.
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(delegate ()
            {
                _streetModel.AnimationState.SetAnimation(0, "1", false);
                AudioManager.Instance.PlaySoundEffect(_bird);
            }
        );
        mySequence.AppendInterval(0.2f);
        mySequence.AppendCallback(delegate ()
            {
                _streetModel.GetComponent<RectTransform>().localScale = modelScale;
            }
        );
        mySequence.AppendInterval(4f);
        mySequence.AppendCallback(delegate ()
            {
                // This pan runs as its own 3s tween that the sequence does not wait for, so the
                // door bell sounds halfway through the pan.
                _viewOnStreet.GetComponent<RectTransform>().DOAnchorPosX(-300, 3f);
            }
        );

        mySequence.AppendInterval(1.5f);
        mySequence.AppendCallback(delegate ()
            {
                AudioManager.Instance.PlaySoundEffect(_doorBell);
            }
        );
        mySequence.AppendInterval(2f);
        mySequence.Append(_block.DOFade(1.0f, fadeDuration));
        mySequence.AppendCallback(delegate ()
            {
                // Destroyed while the block is fully opaque so the removal is not seen.
                DestroyImmediate(_viewOnStreet, true);
            }
        );
        mySequence.Append(_block.DOFade(0.0f, fadeDuration));
        mySequence.AppendCallback(delegate ()
            {
                if (null != callback)
                {
                    callback();
                }
            }
        );
    }

    public void PlayInHouse(CallbackType.CallbackV callback = null)
    {
        if (transform.Find("OnStreet"))
        {
            transform.Find("OnStreet").gameObject.SetActive(false);
        }
        // Not invoked here; OnHideDialogue calls it once the second opening bubble closes.
        _playStartCallback = callback;

        _viewInHouseBackupPos = _viewInHouse.GetComponent<RectTransform>().anchoredPosition;
        _viewInHouse.GetComponent<RectTransform>().anchoredPosition = new Vector2(-378f, -617f);
        _inHouseTalkStart.SetActive(true);
        // Both bubbles start at zero scale and grow only when OnShowDialogue receives lv2_1 or
        // lv2_2.
        _inHouseStartTalk1.localScale = Vector3.zero;
        _inHouseStartTalk2.localScale = Vector3.zero;

        _block.enabled = true;
        _block.color = new Color(1f, 1f, 1f, 0.0f);

        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(delegate ()
            {
                AudioManager.Instance.PlaySoundEffect(_characterInEffect);
                _houseModel.AnimationState.SetAnimation(0, "lv2_jinchang", false);
            }
        );
        // After one second the dialogue animation replaces the entry animation on track 0, and the
        // scene then waits for dialogue events.
        mySequence.AppendInterval(1f);
        mySequence.AppendCallback(delegate ()
            {
                _houseModel.AnimationState.SetAnimation(0, "level2_1~2", false);
            }
        );
    }

    public void PlayEnding(CallbackType.CallbackV callback = null)
    {
        if (transform.Find("OnStreet"))
        {
            transform.Find("OnStreet").gameObject.SetActive(false);
        }
        // Invoked later by OnHideDialogue for lv2_10.
        _playEndCallback = callback;

        _inHouseTalkEnd.SetActive(true);
        _endingTalk1.localScale = Vector3.zero;
        _endingTalk2.localScale = Vector3.zero;

        _block.enabled = true;
        _block.color = new Color(1f, 1f, 1f, 0.0f);

        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(delegate ()
            {
                AudioManager.Instance.PlaySoundEffect(_characterInEffect);
                _houseModel.AnimationState.SetAnimation(0, "lv2_jinchang", false);
            }
        );
        mySequence.AppendInterval(0.2f);
        mySequence.AppendCallback(delegate ()
            {
                // Unlike PlayInHouse, no backup of the current position is taken, and the view is
                // destroyed at the end of this scene.
                _viewInHouse.GetComponent<RectTransform>().anchoredPosition = new Vector2(-378f, -617f);
            }
        );
        mySequence.AppendInterval(1f);
        mySequence.AppendCallback(delegate ()
            {
                _houseModel.AnimationState.SetAnimation(0, "level2_9~10", false);
            }
        );
    }

    public void OnShowDialogue(string eventName)
    {
        // Unknown event names are ignored. Each bubble pops in over 0.5s with an overshooting
        // OutBack ease.
        if (eventName == "lv2_1")
        {
            _inHouseStartTalk1.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        }
        else if (eventName == "lv2_2")
        {
            _inHouseStartTalk2.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        }
        else if (eventName == "lv2_9")
        {
            _endingTalk1.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        }
        else if (eventName == "lv2_10")
        {
            _endingTalk2.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        }
    }

    public void OnHideDialogue(string eventName)
    {
        if (eventName == "lv2_1")
        {
            ShowTapTip(_inHouseStartTalk1, false);
            _inHouseStartTalk1.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
        }
        else if (eventName == "lv2_2")
        {
            ShowTapTip(_inHouseStartTalk2, false);
            // The bubble shrinks and the exit animation and sound play. One second later the view
            // position is restored, this object is deactivated and the start callback runs.
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(_inHouseStartTalk2.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
            mySequence.AppendCallback(delegate ()
                {
                    AudioManager.Instance.PlaySoundEffect(_characterOutEffect);
                    _houseModel.AnimationState.SetAnimation(0, "lv2_gundan", false);
                }
            );
            mySequence.AppendInterval(1f);
            mySequence.AppendCallback(delegate ()
                {
                    _viewInHouse.GetComponent<RectTransform>().anchoredPosition = _viewInHouseBackupPos;
                }
            );
            mySequence.AppendCallback(delegate ()
                {
                    gameObject.SetActive(false);
                    if (null != _playStartCallback)
                    {
                        _playStartCallback();
                    }
                }
            );
        }
        else if (eventName == "lv2_9")
        {
            ShowTapTip(_endingTalk1, false);
            _endingTalk1.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
        }
        else if (eventName == "lv2_10")
        {
            ShowTapTip(_endingTalk2, false);
            Sequence mySequence = DOTween.Sequence();
            // After the exit animation, the block covers the screen while the in-house view is
            // destroyed, so PlayInHouse and PlayEnding have no view left to move afterwards.
            mySequence.Append(_endingTalk2.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
            mySequence.AppendCallback(delegate ()
                {
                    AudioManager.Instance.PlaySoundEffect(_characterOutEffect);
                    _houseModel.AnimationState.SetAnimation(0, "lv2_gundan", false);
                }
            );
            mySequence.AppendInterval(1f);
            mySequence.Append(_block.DOFade(1.0f, 0.8f));
            mySequence.AppendCallback(delegate ()
                {
                    DestroyImmediate(_viewInHouse, true);
                }
            );
            mySequence.Append(_block.DOFade(0.0f, 0.8f));
            mySequence.AppendCallback(delegate ()
                {
                    gameObject.SetActive(false);
                    if (null != _playEndCallback)
                    {
                        _playEndCallback();
                    }
                }
            );
        }
    }

    private void ShowTapTip(RectTransform talk, bool isShow)
    {
        // Expects the hint at Bg/Tap under the bubble and returns quietly if either child is
        // missing.
        Transform bgTF = talk.Find("Bg");
        if (null == bgTF)
        {
            return;
        }
        Transform tapTF = bgTF.Find("Tap");
        if (null == tapTF)
        {
            return;
        }
        Image img = tapTF.GetComponent<Image>();
        // Stops any running blink and resets alpha to 1, so hiding and re-showing always start
        // from a fully visible hint.
        img.DOKill(false);
        Color color = img.color;
        img.color = new Color(color.r, color.g, color.b, 1f);
        img.enabled = isShow;
        if (!isShow)
        {
            return;
        }
        // Loops without end (-1 loops), fading to transparent over 3s and back.
        img.DOFade(0.0f, 3f).SetLoops(-1, LoopType.Yoyo);
    }

    public void OnTriggerPause(string eventName)
    {
        // Uses the same four event names as the show and hide handlers; each turns on the blinking
        // hint for its own bubble.
        if (eventName == "lv2_1")
        {
            ShowTapTip(_inHouseStartTalk1, true);
        }
        else if (eventName == "lv2_2")
        {
            ShowTapTip(_inHouseStartTalk2, true);
        }
        else if (eventName == "lv2_9")
        {
            ShowTapTip(_endingTalk1, true);
        }
        else if (eventName == "lv2_10")
        {
            ShowTapTip(_endingTalk2, true);
        }
    }

    public void NextStep()
    {
        var eventHandler = _houseModel.GetComponent<SkeletonGraphicEventHandler>();
        // Taps while the animation is running do nothing; only a paused animation is resumed. The
        // house model must carry a SkeletonGraphicEventHandler.
        if (!eventHandler.IsAnimPaused)
        {
            return;
        }
        eventHandler.ResumeAnim();
    }
}
