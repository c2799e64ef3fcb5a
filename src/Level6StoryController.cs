/*
 * Runs the level's story: a comic intro with a skip button, then street scenes played as Spine
 * animation stages with speech bubbles, a flower puzzle panel, and a closing mall stage. _block
 * works as a tap blocker while enabled and as a fade overlay; _bgChange is a black overlay for
 * scene swaps. The dialogue methods are keyed by event name strings: a bubble shown for a name
 * gets its tap hint, and is hidden, only when that same name arrives again. Hiding some names
 * moves the story on: "sure" goes to the mall, "you are welcome" opens the puzzle, and "oh thank
 * you" ends the story.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Level6StoryController : MonoBehaviour
{
    private CallbackType.CallbackV _playRoadCallback;

    public Image            _block;

    [Header("Comic")]
    public RectTransform    _viewComic;
    public RectTransform    _comic1;
    public AudioClip        _effectTrafficJam;
    public RectTransform    _comic2;
    public RectTransform    _comic2Talk;
    public AudioClip        _voComic2;
    public RectTransform    _btnSkip;
    public Particle2DUGUI   _particleBtnSkip;

    private Sequence        _comicSeq;
    /// <summary>
    /// GUID returned by PlayMusic for the comic voice, so that SkipComic can stop it; reset to null
    /// once stopped.
    /// </summary>
    private string          _currentVOID;
    private CallbackType.CallbackV _comicCallback;

    [Header("OnStreet")]
    public RectTransform    _viewRoad;
    public SkeletonGraphic  _modelRoad;
    public Image            _bgRunning;
    public Image            _bgSubway;
    public Image            _bgMall;
    public Image            _bgChange;
    public AudioClip        _effectRoad;
    /// <summary>
    /// GUID of the looping road sound; Road_3 stops it when it starts the mall sound.
    /// </summary>
    private string          _effectRoadID;
    public AudioClip        _effectRunning;
    public AudioClip        _effectBell;
    public AudioClip        _effectMall;
    /// <summary>
    /// GUID of the looping mall sound; it is stopped when the "oh thank you" bubble is hidden.
    /// </summary>
    private string          _effectMallID;

    public RectTransform    _talkLeft;
    public RectTransform    _talkRight;

    /// <summary>
    /// Event name that owns each bubble. It is set when the bubble is shown and compared in
    /// OnHideDialogue and OnTriggerPause.
    /// </summary>
    private string          _currentLeftTalkEventName;
    private string          _currentRightTalkEventName;
    [SerializeField]
    protected UnityEvent _onRoseDone = new UnityEvent();
    [SerializeField]
    protected UnityEvent _onStoryDone = new UnityEvent();
    
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public UnityEvent OnRoseDone
    {
        get
        {
            return _onRoseDone;
        }
    }

    public UnityEvent OnStoryDone
    {
        get
        {
            return _onStoryDone;
        }
    }

    private void Init()
    {
        _block.enabled = true;
        // Enabled but fully transparent, so it stays invisible until a DOFade brings it up.
        _block.color = new Color(1, 1, 1, 0);
    }

    private void EnableTap()
    {
        _block.enabled = false;
    }

    #region ======================Comic======================

    public void PlayComic(CallbackType.CallbackV callback)
    {
        Init();

        _comicCallback = callback;

        _viewComic.gameObject.SetActive(true);
        _comic2Talk.gameObject.SetActive(true);
        // The bubble starts at zero scale and pops open once the second panel has landed.
        _comic2Talk.localScale = Vector3.zero;

        // Kept in _comicSeq so that SkipComic can kill it. The timeline runs: traffic sound, panel
        // 1 slides in over 0.5 s, a 1 s pause, panel 2 slides in over 0.5 s. The bubble, voice and
        // skip button therefore appear at about 2 s.
        var seq = DOTween.Sequence();
        _comicSeq = seq;
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_effectTrafficJam, 1F, 0F);
        });
        seq.Append(_comic1.DOAnchorPosX(0F, 0.5F, false).SetEase(Ease.OutBack));
        seq.AppendInterval(1f);
        seq.Append(_comic2.DOAnchorPosX(0F, 0.5F, false).SetEase(Ease.OutBack));
        seq.AppendCallback(() =>
        {
            _comic2Talk.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
            _currentVOID = AudioManager.Instance.PlayMusic(_voComic2, AudioManager.Instance.Volume, false, false);
            _block.enabled = false;
            _btnSkip.gameObject.SetActive(true);
            _btnSkip.localScale = Vector3.one;
            // Pulses the skip button between scale 1 and 1.2 forever (-1 loops, yoyo).
            _btnSkip.DOScale(1.2f, 1f).SetLoops(-1, LoopType.Yoyo);
        });
    }

    public void SkipComic()
    {
        if(!string.IsNullOrEmpty(_currentVOID))
        {
            AudioManager.Instance.StopMusicByGUID(_currentVOID);
            _currentVOID = null;
        }
        if(_comicSeq != null)
        {
            // Kill(false) stops the intro without jumping to its end, so its remaining callbacks
            // never run.
            _comicSeq.Kill(false);
            _comicSeq = null;
        }

        // The block was lifted for the skip button; it comes back to cover the screen for the fade.
        _block.enabled = true;
        var seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            _particleBtnSkip.Play();
        });
        // The comic view is destroyed only at full opacity, after 0.8 s. The cover then fades out
        // over another 0.8 s before the callback runs.
        seq.Append(_block.DOFade(1f, 0.8f));
        seq.AppendCallback(() =>
        {
            DestroyImmediate(_viewComic.gameObject, true);
        });
        seq.Append(_block.DOFade(0f, 0.8f));
        seq.AppendCallback(() =>
        {
            _block.enabled = false;
            if(_comicCallback != null)
            {
                _comicCallback.Invoke();
            }
        });
    }

    #endregion

    #region ======================Road======================

    public void PlayRoad(CallbackType.CallbackV callback)
    {
        Init();
        // Hides a child named ComicView if it still exists; Find returns null once that child has
        // been destroyed.
        if(transform.Find("ComicView"))
        {
            transform.Find("ComicView").gameObject.SetActive(false);
        }
        _viewRoad.anchoredPosition = Vector2.zero;
        EnableTap();
        _playRoadCallback = callback;
        _viewRoad.anchoredPosition = new Vector2(0F, 0F);
        // The black overlay starts at alpha 0 and both bubbles start at zero scale, so that
        // ShowText can pop a bubble in.
        _bgChange.color = new Color(0, 0, 0, 0);
        _talkLeft.gameObject.SetActive(true);
        _talkRight.gameObject.SetActive(true);
        _talkLeft.localScale = Vector3.zero;
        _talkRight.localScale = Vector3.zero;
        Road_1();
    }

    /// <summary>
    /// Does the same reset as PlayRoad but leaves the view position and the comic alone, then goes
    /// straight to the Road_4 animation.
    /// </summary>
    public void PlayMall(CallbackType.CallbackV callback)
    {
        Init();
        EnableTap();
        _bgChange.color = new Color(0, 0, 0, 0);
        _talkLeft.gameObject.SetActive(true);
        _talkRight.gameObject.SetActive(true);
        _talkLeft.localScale = Vector3.zero;
        _talkRight.localScale = Vector3.zero;
        Road_4();
    }

    /// <summary>
    /// 阶段1
    /// </summary>
    private void Road_1()
    {
        // Starts the looping road sound; its GUID is kept so that Road_3 can stop it.
        _effectRoadID = AudioManager.Instance.PlayMusic(_effectRoad, 1f, true, false);

        var modelRect = _modelRoad.GetComponent<RectTransform>();
        modelRect.anchoredPosition = new Vector2(-235F, -241F);
        modelRect.localScale = new Vector3(0.65f, 0.65f, 1f);
        
        _bgRunning.GetComponent<RectTransform>().DOAnchorPosX(-400, 3.5f, false);

        // When the running clip completes, the screen fades to black over 0.5 s. The running
        // background is swapped for the subway and Road_2 starts while the screen is hidden. The
        // black holds for 0.5 s, then fades back over 0.5 s.
        _modelRoad.AnimationState.SetAnimation(0, "lv6_1running", false).Complete += (trackEntry) => 
        {
            var seq = DOTween.Sequence();
            seq.Append(_bgChange.DOFade(1f, 0.5f));
            seq.AppendCallback(() =>
            {
                _bgRunning.enabled = false;
                _bgSubway.enabled = true;
                Road_2();
            });
            seq.AppendInterval(0.5f);
            seq.Append(_bgChange.DOFade(0f, 0.5f));
        };
    }

    /// <summary>
    /// 阶段2
    /// </summary>
    private void Road_2()
    {
        var modelRect = _modelRoad.GetComponent<RectTransform>();
        // Moves and enlarges the model for the subway scene, from scale 0.65 to 1.2.
        modelRect.anchoredPosition = new Vector2(-533F, -784F);
        modelRect.localScale = new Vector3(1.2F, 1.2F, 1F);

        AudioManager.Instance.PlaySoundEffect(_effectBell, 1.0f, 0f);
        
        _modelRoad.AnimationState.SetAnimation(0, "lv6_2", false).Complete += (trackEntry) =>
        {
        };
    }

    /// <summary>
    /// 阶段3
    /// </summary>
    private void Road_3()
    {
        // Swaps the looping road sound for the looping mall sound.
        AudioManager.Instance.StopMusicByGUID(_effectRoadID);
        _effectMallID = AudioManager.Instance.PlayMusic(_effectMall, 1f, true, false);
        _modelRoad.AnimationState.SetAnimation(0, "lv6_3", false).Complete += (trackEntry) =>
        {
        };
    }

    /// <summary>
    /// 阶段4
    /// </summary>
    private void Road_4()
    {
        _modelRoad.AnimationState.SetAnimation(0, "lv6_3song_hua_time", false).Complete += (trackEntry) =>
        {
        };
    }

    /// <summary>
    /// Maps a known event name to a line and a side; any other name changes nothing. Each side
    /// remembers the event name it was shown for, so only the matching hide or pause affects it.
    /// </summary>
    public void OnShowDialogue(string eventName)
    {
        if(eventName == "hei need a ride")
        {
            ShowRight("Hey, need a ride?", eventName);
        }
        else if(eventName == "i think you")
        {
            ShowRight("I think you still have some time.", eventName);
        }
        else if(eventName == "oh thank you")
        {
            ShowLeft("Oh, thank you. It’s beautiful!", eventName);
        }
        else if(eventName == "selena thinks")
        {
            ShowLeft("It’s him! God is sending him to save my day!", eventName);
        }
        else if(eventName == "sure")
        {
            ShowLeft("Sure! I will need to get to the school hall as soon as possible!", eventName);
        }
        else if(eventName == "thank you so so much")
        {
            ShowLeft("Thank you so so much today!", eventName);
        }
        else if(eventName == "this flower")
        {
            ShowRight("This flower will bring you good luck!", eventName);
        }
        else if(eventName == "you are welcome")
        {
            ShowRight("You are welcome! And don’t be nervous. I know you are the best!", eventName);
        }
    }

    public void OnHideDialogue(string eventName)
    {
        // The two checks are separate, so a name stored for both sides hides both bubbles. Running
        // tweens are killed before the 0.2 s shrink.
        if(_currentLeftTalkEventName == eventName)
        {
            ShowTapTip(_talkLeft, false);
            _talkLeft.DOKill(false);
            var seq = DOTween.Sequence();
            seq.Append(_talkLeft.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
        }
        if(_currentRightTalkEventName == eventName)
        {
            ShowTapTip(_talkRight, false);
            _talkRight.DOKill(false);
            var seq = DOTween.Sequence();
            seq.Append(_talkRight.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
        }

        
        // For "sure": a 1.5 s fade to black, then the subway is swapped for the mall and the model
        // is reset, then a 1.5 s fade back. After that, the mall background's parent grows by 0.3
        // relative over 2 s (1 to 1.3) before Road_3 starts, about 5 s in all.
        if(eventName == "sure")
        {
            var seq = DOTween.Sequence();
            seq.Append(_bgChange.DOFade(1f, 1.5f));
            seq.AppendCallback(() =>
            {
                _bgSubway.enabled = false;
                _bgMall.enabled = true;

                _modelRoad.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 0f);
                _modelRoad.GetComponent<RectTransform>().anchoredPosition = new Vector3(-389f, -667f, 0f);
            });
            seq.Append(_bgChange.DOFade(0f, 1.5f));
            seq.Append(_bgMall.transform.parent.GetComponent<RectTransform>().DOScale(new Vector3(0.3f, 0.3f, 0), 2f).SetRelative());
            seq.AppendCallback(() =>
            {
                Road_3();
            });
        }
        else if(eventName == "you are welcome")
        {
            ShowPuzzleGame();
        }
        else if(eventName == "oh thank you")
        {
            // Ends the story: the mall sound stops before the OnStoryDone listeners run.
            AudioManager.Instance.StopMusicByGUID(_effectMallID);

            OnStoryDone.Invoke();
        }
    }

    private void ShowLeft(string text, string eventName)
    {
        _currentLeftTalkEventName = eventName;
        ShowText(_talkLeft, text);
    }

    private void ShowRight(string text, string eventName)
    {
        _currentRightTalkEventName = eventName;
        ShowText(_talkRight, text);
    }

    private void ShowText(RectTransform bg, string text)
    {
        bg.DOKill(false);
        bg.localScale = Vector3.zero;
        var parent = bg.parent.GetComponent<RectTransform>();
        var grandparent = bg.parent.parent.GetComponent<RectTransform>();
        // SetParent puts the transform at the end of the new parent's child list. Moving out to
        // the grandparent and back leaves the bubble as its parent's last child, drawn above its
        // siblings.
        bg.SetParent(grandparent);
        bg.SetParent(parent);
        // The bubble needs a child named Text that carries a Text component.
        var textTarget = bg.Find("Text").GetComponent<Text>();
        textTarget.text = text;

        var seq = DOTween.Sequence();
        seq.Append(bg.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
    }

    private void ShowTapTip(RectTransform talk, bool isShow)
    {
        // A bubble without a Tap child is left unchanged.
        var tap = talk.Find("Tap");
        if(null == tap)
        {
            return;
        }
        var image = tap.GetComponent<Image>();
        // Any running tween on the hint image is stopped and its alpha is reset to 1 before it is
        // shown or hidden.
        image.DOKill(false);
        var color = image.color;
        image.color = new Color(color.r, color.g, color.b, 1f);
        image.enabled = isShow;

        if(!isShow)
        {
            return;
        }
    }

    private void UpdateLeftName(bool isMan)
    {
        var nameM = _talkLeft.Find("NameMan");
        var nameF = _talkLeft.Find("NameLady");
        // Both name images must exist or nothing changes; when they do, exactly one of them is
        // shown.
        if(null == nameM || null == nameF)
        {
            return;
        }
        nameM.GetComponent<Image>().enabled = isMan;
        nameF.GetComponent<Image>().enabled = !isMan;
    }

    public void OnTriggerPause(string eventName)
    {
        if(_currentLeftTalkEventName == eventName)
        {
            ShowTapTip(_talkLeft, true);
        }
        if(_currentRightTalkEventName == eventName)
        {
            ShowTapTip(_talkRight, true);
        }
    }

    public void NextStep()
    {
        var handler = _modelRoad.GetComponent<SkeletonGraphicEventHandler>();
        // Taps are ignored while the animation isn't paused; _modelRoad needs a
        // SkeletonGraphicEventHandler component.
        if(!handler.IsAnimPaused)
        {
            return;
        }
        
        handler.ResumeAnim();
    }

    #endregion

    #region ========================花器=========================

    public void ShowPuzzleGame()
    {
        string designPanelName = "Level6FlowerDesignCanvas";
        // Loads the prefab from Resources under Level6/DesignRose, and names the copy without the
        // "(Clone)" suffix that Unity's Instantiate adds.
        Level6FlowerController flowerDesign = Instantiate<Level6FlowerController>(Resources.Load<Level6FlowerController>("Level6/DesignRose/" + designPanelName));
        flowerDesign.gameObject.name = designPanelName;
        // Closing the panel runs BagClose, whatever bool it passes.
        flowerDesign.CloseCallback = new CallbackType.CallbackB(BagClose);
    }

    private void BagClose(bool isDone)
    {
        // isDone is not read: on every call, OnRoseDone fires and the mall stage starts with an
        // empty callback.
        OnRoseDone.Invoke();
        PlayMall(() =>
        {
        });
    }

    #endregion
}
