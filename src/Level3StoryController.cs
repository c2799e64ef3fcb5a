/*
 * Drives a scripted café conversation on a Spine character rig. Public entry points pick a
 * starting animation, and from then on dialogue, pauses and branching are keyed by event names
 * such as "lv3_4.3". OnShowDialogue maps each name to a left or right speech bubble and records
 * which name owns that bubble. OnTriggerPause adds the tap hint, NextStep resumes a paused
 * animation, and OnHideDialogue shrinks the owning bubble and, for a few names, launches the next
 * stage. Stages chain as intro, camera zoom, three question boxes whose answer buttons play branch
 * animations, two footstep transitions, and a final delayed call to the stored done callback;
 * _qaIndex and the two current-bubble names are the state these handlers share.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class Level3StoryController : MonoBehaviour {

    /// <summary>
    /// Stored by PlayTalk or PlayWithMan and invoked 2 s after the last line "lv3_27" is hidden; it
    /// may be null, which is checked before calling.
    /// </summary>
    CallbackType.CallbackV _doneCallback;

    /// <summary>
    /// Init keeps this enabled but fully transparent, so it stays on screen as an invisible tap
    /// target.
    /// </summary>
    public Image _tapArea;

    public RectTransform _view;
    public RectTransform _background;
    public RectTransform _model;
    public SkeletonGraphic _modelAnim;
    public RectTransform _talkLeft;
    public RectTransform _talkRight;
    /// <summary>
    /// Event name that last filled the left bubble; OnHideDialogue and OnTriggerPause act on the
    /// bubble only when their event name matches it, so a late event for an older line leaves a
    /// newer line's bubble alone.
    /// </summary>
    string _currentLeftTalkEventName;
    string _currentRightTalkEventName;

    /// <summary>
    /// Target layouts for ChangeToSize: their anchoredPosition and localScale are copied onto
    /// _view.
    /// </summary>
    public RectTransform _posDefault;
    public RectTransform _posBrooklyn;
    /// <summary>
    /// Duration in seconds of each zoom tween; TalkStep2 waits this plus a margin between moves.
    /// </summary>
    float _changeTime = 3f;

    public RectTransform _qa;
    public RectTransform _question;
    public RectTransform _answer1;
    public RectTransform _answer2;
    /// <summary>
    /// Which question box is showing (1 to 3), read by the answer buttons to choose the branch
    /// animation.
    /// </summary>
    int _qaIndex;

    public AudioClip _effectHeartBeat;
    public AudioClip _effectFootStep;


    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Resets the UI to its pre-dialogue state: bubbles and Q&amp;A parts are active but scaled to
    /// zero so each later appears through its own scale tween, and the model's event handler is set
    /// to auto-pause in talk, with NextStep as the call that resumes it.
    /// </summary>
    void Init()
    {
        _tapArea.enabled = true;
        _tapArea.color = new Color(1, 1, 1, 0);

        _talkLeft.gameObject.SetActive(true);
        _talkRight.gameObject.SetActive(true);
        _talkLeft.localScale = Vector3.zero;
        _talkRight.localScale = Vector3.zero;

        _qa.gameObject.SetActive(true);
        _question.localScale = Vector3.zero;
        _answer1.localScale = Vector3.zero;
        _answer2.localScale = Vector3.zero;

        _modelAnim.GetComponent<SkeletonGraphicEventHandler>()._isAutoPauseInTalk = true;
    }

    /// <summary>
    /// Starts the full scene from the entrance; Init runs before the first step so the bubbles
    /// begin hidden.
    /// </summary>
    public void PlayTalk(CallbackType.CallbackV doneCallback = null)
    {
        _doneCallback = doneCallback;

        Init();
        TalkStep1();
    }

    /// <summary>
    /// Starts at the man's arrival, skipping the first conversation and the first two questions.
    /// </summary>
    public void PlayWithMan(CallbackType.CallbackV doneCallback = null)
    {
        _doneCallback = doneCallback;

        Init();
        TalkStepMan();
    }

    /// <summary>
    /// Resumes the model animation only when it is paused, so taps while a line is still playing do
    /// nothing.
    /// </summary>
    public void NextStep()
    {
        SkeletonGraphicEventHandler modelHandler = _modelAnim.GetComponent<SkeletonGraphicEventHandler>();
        if (!modelHandler.IsAnimPaused)
            return;

        modelHandler.ResumeAnim();
    }

    //入场，开始对话
    void TalkStep1()
    {
        // Plays the entrance, after 0.5 s shifts the model to x = 133, and 1 s later (1.5 s in)
        // starts the clip carrying events lv3_1 through lv3_4.3.
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            _modelAnim.AnimationState.SetAnimation(0, "lv2_jinchang", false);
        });
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            _model.anchoredPosition = new Vector2(133, 0);
        });
        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            _modelAnim.AnimationState.SetAnimation(0, "lv3_1~4.3", false);
        });
    }

    //推镜，美少年登场
    void TalkStep2()
    {
        // Timeline: zoom to the close-up at 1 s, which takes _changeTime (3 s) and is held 1 s;
        // zoom back at 1 + 4 = 5 s; then 3.5 s later, at 8.5 s, show the first question, giving
        // the 3 s return tween 0.5 s to settle.
        Sequence seq = DOTween.Sequence();

        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            ChangeToBrooklyn();
        });

        seq.AppendInterval(_changeTime + 1f);
        seq.AppendCallback(() =>
        {
            ChangeToDefault();
        });

        seq.AppendInterval(_changeTime + 0.5f);
        seq.AppendCallback(() => {
            QABox1();
        });
    }

    void TalkStepMan()
    {
        // The clip length is read so the interval after the footstep lasts exactly as long as the
        // sound; then the man's clip (events lv3_12 to lv3_18) starts and the model moves to x =
        // 133 half a second later.
        float effectLength = _effectFootStep.length;
        Sequence seq = DOTween.Sequence();

        seq.AppendCallback(() => {
            AudioManager.Instance.PlaySoundEffect(_effectFootStep);
        });
        seq.AppendInterval(effectLength);

        seq.AppendCallback(() =>
        {
            _modelAnim.AnimationState.SetAnimation(0, "lv3_12~18_brooklyn&selena_1", false);
        });

        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            _model.anchoredPosition = new Vector2(133, 0);
        });
    }

    //Q&A
    void QABox1()
    {
        // Each QABox method sets _qaIndex before showing, so OnClickAnswer1/2 play the branch for
        // this question.
        _qaIndex = 1;
        ShowQABox("What's your impression of him?", "Yeah……he does look different...", "He is indeed very cute!");
    }
    void QABox2()
    {
        _qaIndex = 2;
        ShowQABox("Should I ask for his phone number?", "You think so? Ok, I will go to ask his phone number!", "No, no way! I don’t even know his name!");
    }
    void QABox3()
    {
        _qaIndex = 3;
        ShowQABox("Should I tell him?", "Sure, I mean no problem. I mean my name is Selena.", "Why should I tell you my name? I don’t know yours!");
    }

    /// <summary>
    /// Kills any running scale tweens and snaps all three parts to zero before setting texts, so a
    /// box that is still opening or closing restarts cleanly; after 0.1 s it plays the open sound
    /// and scales the question and both answers up over 0.5 s.
    /// </summary>
    void ShowQABox(string question, string answer1, string answer2)
    {
        _question.DOKill();
        _question.localScale = Vector3.zero;
        _question.Find("Text").GetComponent<Text>().text = question;

        _answer1.DOKill();
        _answer1.localScale = Vector3.zero;
        _answer1.Find("Text").GetComponent<Text>().text = answer1;

        _answer2.DOKill();
        _answer2.localScale = Vector3.zero;
        _answer2.Find("Text").GetComponent<Text>().text = answer2;

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.1f);
        //play sound
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_OPEN);
        });
        seq.Append(_question.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        // Join runs the answer tweens in parallel with the question tween rather than after it.
        seq.Join(_answer1.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
        seq.Join(_answer2.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// Shrinks the three parts over 0.3 s after a 0.1 s delay; a callback, if given, runs 0.5 s
    /// later, i.e. 0.1 + 0.3 + 0.5 = 0.9 s after the call.
    /// </summary>
    void HideQABox(CallbackType.CallbackV callback = null)
    {
        _question.DOKill();
        _answer1.DOKill();
        _answer2.DOKill();

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(0.1f);
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_CLOSE);
        });
        seq.Append(_question.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutBack));
        seq.Join(_answer1.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutBack));
        seq.Join(_answer2.DOScale(Vector3.zero, 0.3f).SetEase(Ease.OutBack));

        if (null != callback)
        {
            seq.AppendInterval(0.5f);
            seq.AppendCallback(() =>
            {
                callback();
            });
        }
    }

    /// <summary>
    /// The branch animation starts only after the box has closed; the matching completion handler
    /// is subscribed before SetAnimation so it catches the end of that clip.
    /// </summary>
    public void OnClickAnswer1()
    {
        //跳转到answer1
        HideQABox(() =>
        {
            if (_qaIndex == 1)
            {
                _modelAnim.AnimationState.Complete += QA1Complete;
                _modelAnim.AnimationState.SetAnimation(0, "lv3_5_question1_a", false);
            }
            else if (_qaIndex == 2)
            {
                _modelAnim.AnimationState.Complete += QA2Complete;
                _modelAnim.AnimationState.SetAnimation(0, "lv3_8_question2_a", false);
            }
            else if (_qaIndex == 3)
            {
                _modelAnim.AnimationState.Complete += QA3Complete;
                _modelAnim.AnimationState.SetAnimation(0, "lv3_19_question3_a", false);
            }
        });
    }

    /// <summary>
    /// Same routing as OnClickAnswer1 with the second answer's clips; both buttons share one
    /// completion handler per question, so either choice rejoins the same story path.
    /// </summary>
    public void OnClickAnswer2()
    {
        //跳转到answer2
        HideQABox(() =>
        {
            if (_qaIndex == 1)
            {
                _modelAnim.AnimationState.Complete += QA1Complete;
                _modelAnim.AnimationState.SetAnimation(0, "lv3_6_question2_a", false);
            }
            else if (_qaIndex == 2)
            {
                _modelAnim.AnimationState.Complete += QA2Complete;
                _modelAnim.AnimationState.SetAnimation(0, "lv3_9_question2_b", false);
            }
            else if (_qaIndex == 3)
            {
                _modelAnim.AnimationState.Complete += QA3Complete;
                _modelAnim.AnimationState.SetAnimation(0, "lv3_20_question3_b", false);
            }
        });
    }

    /// <summary>
    /// Unsubscribes itself first, making it one-shot, since AnimationState.Complete fires for every
    /// completing entry; it then plays the follow-up clip, whose hidden lv3_7 line opens question
    /// 2.
    /// </summary>
    void QA1Complete(TrackEntry trackEntry)
    {
        _modelAnim.AnimationState.Complete -= QA1Complete;

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() => {
            _modelAnim.AnimationState.SetAnimation(0, "lv3_7_suri", false);
        });
    }

    void QA2Complete(TrackEntry trackEntry)
    {
        _modelAnim.AnimationState.Complete -= QA2Complete;

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() => {
            // Complete is attached here to the returned TrackEntry, not the AnimationState, so it
            // fires only when this clip ends and chains straight into the next one.
            _modelAnim.AnimationState.SetAnimation(0, "lv3_10suri", false).Complete += 
                (t) => {
                    _modelAnim.AnimationState.SetAnimation(0, "lv3_11_selena", false);
                };
        });
    }

    /// <summary>
    /// Plays the closing exchange; hiding lv3_22 then triggers the second footstep transition.
    /// </summary>
    void QA3Complete(TrackEntry trackEntry)
    {
        _modelAnim.AnimationState.Complete -= QA3Complete;

        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() => {
            _modelAnim.AnimationState.SetAnimation(0, "lv3_21~22_brooklyn&selena_2", false);
        });
    }

    /// <summary>
    /// Tweens _view's local position to the target's anchoredPosition and its scale to the target's
    /// localScale, both over _changeTime and in parallel.
    /// </summary>
    void ChangeToSize(RectTransform sizeRT)
    {
        _view.DOLocalMove(sizeRT.anchoredPosition, _changeTime);
        _view.DOScale(sizeRT.localScale, _changeTime);
    }

    //默认大小
    public void ChangeToDefault()
    {
        ChangeToSize(_posDefault);
    }

    //放大粉头
    public void ChangeToBrooklyn()
    {
        ChangeToSize(_posBrooklyn);
    }

    /// <summary>
    /// Maps an event name to one line of dialogue and the side it appears on; names not listed show
    /// nothing. Lines lv3_5/6, lv3_8/9 and lv3_19/20 repeat the answer-button texts.
    /// </summary>
    public void OnShowDialogue(string eventName)
    {
        if (eventName == "lv3_1")
        {
            ShowRight("Such a busy day! I am so tired. Cannot move now.", eventName);
        }
        else if(eventName == "lv3_2")
        {
            ShowLeft("Hey, have you noticed that guy?", eventName);
        }
        else if (eventName == "lv3_3")
        {
            ShowRight("who?", eventName);
        }
        else if (eventName == "lv3_4")
        {
            ShowLeft("Come on, you know who I am talking about! ", eventName);
        }
        else if(eventName == "lv3_4.1")
        {
            ShowLeft("That guy sits in that corner. Started from last Month, he comes every Saturday afternoon.", eventName);
        }
        else if(eventName == "lv3_4.2")
        {
            ShowLeft("Order the same coffee — black, no sugar, no milk! He is so so cute and OMG with his British accent! ", eventName);
        }
        else if (eventName == "lv3_4.3")
        {
            ShowLeft("Don’t tell me you didn’t notice him! I’ll never believe you! Girl.", eventName);
        }
        else if (eventName == "lv3_5")
        {
            ShowRight("Yeah……he does look different...", eventName);
        }
        else if (eventName == "lv3_6")
        {
            ShowRight("He is indeed very cute!", eventName);
        }
        else if (eventName == "lv3_7")
        {
            ShowLeft("He is always checking on you！I think you should ask his phone number!", eventName);
        }
        else if (eventName == "lv3_8")
        {
            ShowRight("You think so? Ok, I will go to ask his phone number!", eventName);
        }
        else if (eventName == "lv3_9")
        {
            ShowRight("No, no way! I don’t even know his name!", eventName);
        }
        else if (eventName == "lv3_10")
        {
            ShowLeft("Oh, he is coming to us! I think he wants to talk with you! See you later!", eventName);
        }
        else if (eventName == "lv3_11")
        {
            ShowRight("Suri, wait!", eventName);

            // The heartbeat sound plays with this line only, alongside the bubble.
            AudioManager.Instance.PlaySoundEffect(_effectHeartBeat);
        }
        else if (eventName == "lv3_12")
        {
            ShowLeft("Hi, I heard there is a museum in the town.", eventName);
        }
        else if (eventName == "lv3_13")
        {
            ShowRight("You mean the Music Museum?", eventName);
        }
        else if (eventName == "lv3_14")
        {
            ShowLeft("Yes, it displays a lot of treasures about the Music History, right?", eventName);
        }
        else if (eventName == "lv3_15")
        {
            ShowRight("Yes, it’s a very nice place to go.", eventName);
        }
        else if (eventName == "lv3_16")
        {
            ShowLeft("Can you let me know the way to go there?", eventName);
        }
        else if (eventName == "lv3_17")
        {
            ShowRight("Sure, you can take the bus in front of the our Cafe. 3 stops!", eventName);
        }
        else if (eventName == "lv3_18")
        {
            ShowLeft("Oh, thanks! By the way, can I know your name?", eventName);
        }
        else if (eventName == "lv3_19")
        {
            ShowRight("Sure, I mean no problem. I mean my name is Selena.", eventName);
        }
        else if (eventName == "lv3_20")
        {
            ShowRight("Why should I tell you my name? I don’t know yours!", eventName);
        }
        else if (eventName == "lv3_21")
        {
            ShowLeft("You are interesting! My name is Brooklyn by the way. See you around!", eventName);
        }
        else if (eventName == "lv3_22")
        {
            ShowRight("Oh, ok. See you..", eventName);
        }
        else if (eventName == "lv3_23")
        {
            ShowLeft("What did he say? Did you get his phone number?", eventName);
        }
        else if (eventName == "lv3_24")
        {
            ShowRight("No, he asked the way to the Museum.", eventName);
        }
        else if (eventName == "lv3_25")
        {
            ShowLeft("Ok, ok, anything else?", eventName);
        }
        else if (eventName == "lv3_26")
        {
            ShowRight("He asked my name. And he said I am interesting.", eventName);
        }
        else if (eventName == "lv3_27")
        {
            ShowLeft("Interesting? Sounds strange. Is that a compliment? Anyway, good start!", eventName);
        }

    }

    /// <summary>
    /// Shrinks a bubble over 0.2 s only if this event name is the one it currently shows. For the
    /// last line of each stage it then starts the next: lv3_4.3 the zoom, lv3_7 question 2, lv3_11
    /// the man's entrance, lv3_18 question 3, lv3_22 the second footstep scene, lv3_27 the done
    /// callback.
    /// </summary>
    public void OnHideDialogue(string eventName)
    {
        if (_currentLeftTalkEventName == eventName)
        {
            ShowTapTip(_talkLeft, false);

            _talkLeft.DOKill();
            Sequence leftSeq = DOTween.Sequence();
            leftSeq.Append(_talkLeft.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
        }

        if (_currentRightTalkEventName == eventName)
        {
            ShowTapTip(_talkRight, false);

            _talkRight.DOKill();
            Sequence rightSeq = DOTween.Sequence();
            rightSeq.Append(_talkRight.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
        }

        if (eventName == "lv3_4.3")
        {
            TalkStep2();
        }
        else if (eventName == "lv3_7")
        {
            QABox2();
        }
        else if (eventName == "lv3_11")
        {
            TalkStepMan();
        }
        else if (eventName == "lv3_18")
        {
            QABox3();
        }
        else if (eventName == "lv3_22")
        {
            // Same footstep-then-clip pattern as TalkStepMan, but without moving the model.
            float effectLength = _effectFootStep.length;
            Sequence seq = DOTween.Sequence();

            seq.AppendCallback(() => {
                AudioManager.Instance.PlaySoundEffect(_effectFootStep);
            });
            seq.AppendInterval(effectLength);

            seq.AppendCallback(() => {
                _modelAnim.AnimationState.SetAnimation(0, "lv3_23~27_suri&selena", false);
            });
        }
        else if (eventName == "lv3_27")
        {
            Sequence seq = DOTween.Sequence();
            // Waits 2 s after the last line before reporting completion.
            seq.AppendInterval(2f);
            seq.AppendCallback(() => {
                if (null != _doneCallback)
                {
                    _doneCallback();
                }
            });
        }
    }

    /// <summary>
    /// Recording the event name before showing ties this line to the left bubble for later hide and
    /// pause events.
    /// </summary>
    void ShowLeft(string text, string eventName)
    {
        _currentLeftTalkEventName = eventName;
        ShowText(_talkLeft, text);
    }

    void ShowRight(string text, string eventName)
    {
        _currentRightTalkEventName = eventName;
        ShowText(_talkRight, text);
    }

    /// <summary>
    /// Restarts the bubble from zero scale and pops it to full size over 0.5 s.
    /// </summary>
    void ShowText(RectTransform bg, string text)
    {
        bg.DOKill();
        bg.localScale = Vector3.zero;

        RectTransform model = bg.parent.GetComponent<RectTransform>();
        RectTransform view = bg.parent.parent.GetComponent<RectTransform>();

        // Detaching to the grandparent and reattaching to the parent makes the bubble its parent's
        // last child; UI children later in the hierarchy draw on top, so the new bubble sits above
        // its siblings.
        bg.SetParent(view);
        bg.SetParent(model);

        Text bubbleText = bg.Find("Text").GetComponent<Text>();
        bubbleText.text = text;

        Sequence seq = DOTween.Sequence();
        seq.Append(bg.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// Returns early if there is no "Tap" child. Otherwise it always stops the fade and restores
    /// full alpha, so a hidden hint is opaque next time; when shown, it fades to 0 over 3 s and
    /// back without end (loops -1, yoyo).
    /// </summary>
    void ShowTapTip(RectTransform talk, bool isShow)
    {
        Transform tapTran = talk.Find("Tap");

        if(null == tapTran)
        {
            return;
        }

        Image tap = tapTran.GetComponent<Image>();
        tap.DOKill();
        Color color = tap.color;
        tap.color = new Color(color.r, color.g, color.b, 1);

        tap.enabled = isShow;

        if(!isShow)
        {
            return;
        }

        tap.DOFade(0, 3).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Switches the left bubble's name badge; does nothing unless both NameMan and NameLady
    /// children exist.
    /// </summary>
    void UpdateLeftName(bool isMan)
    {
        Transform nameMan = _talkLeft.Find("NameMan");
        Transform nameLady = _talkLeft.Find("NameLady");

        if(null == nameMan || null == nameLady)
        {
            return;
        }

        nameMan.GetComponent<Image>().enabled = isMan;
        nameLady.GetComponent<Image>().enabled = !isMan;
    }

    /// <summary>
    /// At a pause, shows the tap hint on whichever bubble holds this event's line. The left bubble
    /// is shared by two speakers, so the five man lines (lv3_12, 14, 16, 18, 21) switch its badge
    /// to the man and every other left line switches it back.
    /// </summary>
    public void OnTriggerPause(string eventName)
    {
        if (_currentLeftTalkEventName == eventName)
        {
            bool isMan = false;
            if (eventName == "lv3_12" || eventName == "lv3_14" || eventName == "lv3_16" || eventName == "lv3_18" || eventName == "lv3_21")
            {
                isMan = true;
            }
            UpdateLeftName(isMan);
            ShowTapTip(_talkLeft, true);
        }

        if (_currentRightTalkEventName == eventName)
        {
            ShowTapTip(_talkRight, true);
        }
    }
}
