/*
 * Plays the level's intro cutscene and dialogue. PlayIntro resets the blocker and speech bubble,
 * stores the completion callback and builds a DOTween sequence. In that sequence the character
 * walks while the view pans, the view zooms, the mailbox door frames step forward 0.2 s apart, a
 * Spine animation starts, and the frames step back. The public handlers are keyed by event-name
 * strings. OnShowDialogue pops the bubble in with matching text, OnTriggerPause blinks the tap
 * hint, and NextStep resumes the paused skeleton animation. OnHideDialogue shrinks the bubble; on
 * the last event it fades the blocker, destroys the intro view and calls the stored callback.
 * PlayIntro must run before the final hide, or no callback is set.
 */
using UnityEngine;
using CallbackType;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

public class Level4StoryController : MonoBehaviour 
{
    /// <summary>
    /// Blocker image; Init leaves it enabled at alpha 0, and the final hide fades it in and out
    /// around destroying the intro view.
    /// </summary>
    public Image _block;
    public Image _tapArea;

    [Header("Intro")]
    public RectTransform _viewIntro;
    public SkeletonGraphic _modelIntro;
    public Image[] _arrayMailBoxDoor;
    public AudioClip _walkEffect;
    public AudioClip _openMailBoxEffect;
    public AudioClip _paperEffect;
    public RectTransform _talkBg;
    /// <summary>
    /// Stored by PlayIntro and invoked only after the "lv4_5" dialogue is hidden.
    /// </summary>
    private CallbackV _doneCallback;

    void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}

    void Init()
    {
        _block.enabled = true;
        // Enabled but transparent, so the later DOFade can reveal it.
        _block.color = new Color(1, 1, 1, 0);

        _tapArea.color = new Color(1, 1, 1, 0);
        _talkBg.gameObject.SetActive(true);
        // Bubble is active but at scale zero, so ShowText's scale-up is its first visible state.
        _talkBg.localScale = Vector3.zero;
    }

    public void PlayIntro(CallbackV callback)
    {
        Init();
        _doneCallback = callback;
        _viewIntro.gameObject.SetActive(true);
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_walkEffect);
            _modelIntro.AnimationState.SetAnimation(0, "leve4_zou", true);
        });
        // Join makes the view pan run during the same 2 s as the character's move.
        mySequence.Append(_modelIntro.GetComponent<RectTransform>().DOAnchorPosX(-187, 2f));
        mySequence.Join(_viewIntro.DOAnchorPosX(-247, 2f));
        mySequence.AppendCallback(() =>
        {
            _modelIntro.AnimationState.SetEmptyAnimation(0, 0);
            // These tweens are started on their own rather than appended, so the door frames begin
            // at once while the 0.8 s zoom runs.
            _viewIntro.DOAnchorPos(new Vector2(-248, 0), 0.8f);
            _viewIntro.DOScale(0.764f, 0.8f);
            AudioManager.Instance.PlaySoundEffect(_openMailBoxEffect);
        });
        // Forward pass: each step enables frame i and hides frame i-1, 0.2 s apart; with three
        // frames, 0 appears, then 1 replaces 0, then 2 replaces 1, 0.6 s in all.
        for (int i = 0; i < _arrayMailBoxDoor.Length; i++ )
        {
            // Copying the loop variable gives each closure its own index instead of the final loop
            // value.
            int index = i;
            mySequence.AppendCallback(() =>
            {
                _arrayMailBoxDoor[index].enabled = true;
                if (index > 0)
                {
                    _arrayMailBoxDoor[index - 1].enabled = false;
                }
            });
            mySequence.AppendInterval(0.2f);
        }
        mySequence.AppendCallback(() =>
        {
            _modelIntro.AnimationState.SetAnimation(0, "leve4_1~5", false);
        });
        // Reverse pass stops before 0, so frame 0 ends enabled; with three frames, 2 gives way to
        // 1, then 1 gives way to 0. Index here is always at least 1.
        for (int i = _arrayMailBoxDoor.Length - 1; i > 0; i--)
        {
            int index = i;
            mySequence.AppendCallback(() =>
            {
                _arrayMailBoxDoor[index].enabled = false;
                if (index > 0)
                {
                    _arrayMailBoxDoor[index - 1].enabled = true;
                }
            });
            mySequence.AppendInterval(0.2f);
        }
    }

    public void NextStep()
    {
        SkeletonGraphicEventHandler eventHandler = _modelIntro.GetComponent<SkeletonGraphicEventHandler>();
        // A tap only has an effect while the animation is paused.
        if (eventHandler.IsAnimPaused == false)
        {
            return;
        }
        eventHandler.ResumeAnim();
    }

    public void OnShowDialogue(string eventName)
    {
        // Event names not listed below show no text.
        if (eventName == "lv4_1")
        {
            ShowText(_talkBg, "OMG, the letter from <the School of Arts London>!");
        }
        else if (eventName == "lv4_2")
        {
            ShowText(_talkBg, "Dear Selena, Congratulation! You are conditionally admitted to the of School of Arts London for the fall semester of 2017!");
        }
        else if (eventName == "lv4_2.1")
        {
            ShowText(_talkBg, "This offer of admission is conditional pending you provide proof of financial support….");
        }
        else if (eventName == "lv4_3")
        {
            ShowText(_talkBg, "Oh, No! I don’t think I have enough money for that still!");
        }
        else if (eventName == "lv4_4")
        {
            ShowText(_talkBg, "This year, we will provide the Full Scholarship for best performer at our Annual Summer Event.");
        }
        else if (eventName == "lv4_4.1")
        {
            ShowText(_talkBg, "The Annual Summer Event will be held on 9th August 2017.");
        }
        else if (eventName == "lv4_4.2")
        {
            ShowText(_talkBg, "We are looking forward to your best perform and best wishes always! Regards! School of Arts London");
        }
        else if (eventName == "lv4_5")
        {
            ShowText(_talkBg, "Full Scholarship! That’s exactly what I need now! I need to keep practicing!");
        }
    }

    public void OnHideDialogue(string eventName)
    {
        // The bubble shrinks for every event name, including ones with no special action.
        HideText(_talkBg);

        if (eventName == "lv4_1")
        {
            AudioManager.Instance.PlaySoundEffect(_paperEffect);
        }
        else if (eventName == "lv4_5")
        {
            // Final step: wait 1 s, fade the blocker in over 0.8 s, destroy the intro view while
            // it is covered, fade out over 0.8 s, then call the stored callback, about 3.6 s in
            // all.
            Sequence mySequence = DOTween.Sequence();
            mySequence.AppendInterval(1.0f);
            mySequence.Append(_block.DOFade(1f, 0.8f));
            mySequence.AppendCallback(() =>
            {
                DestroyImmediate(_viewIntro.gameObject, true);
            });
            mySequence.Append(_block.DOFade(0f, 0.8f));
            mySequence.AppendCallback(() =>
            {
                if (_doneCallback != null)
                {
                    _doneCallback();
                }
            });
        }
    }

    private void HideText(RectTransform bg)
    {
        ShowTapTip(_talkBg, false);

        // Stops a running pop-in so the shrink does not compete with it.
        bg.DOKill();
        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(bg.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
    }

    private void ShowText(RectTransform bg, string text)
    {
        bg.DOKill();
        // Reset to zero so every line pops in from nothing, even if the bubble was already
        // visible.
        bg.localScale = Vector3.zero;
        // Expects a child named Text carrying a Text component.
        Text msgText = bg.Find("Text").GetComponent<Text>();
        msgText.text = text;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(bg.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
    }

    private void ShowTapTip(RectTransform talk, bool isShow)
    {
        // Without a Tap child, the call does nothing.
        Transform tap = talk.Find("Tap");
        if (null == tap)
        {
            return;
        }
        Image tapImage = tap.GetComponent<Image>();
        // Killing the running fade and restoring alpha 1 makes each new blink start fully visible.
        tapImage.DOKill();
        Color color = tapImage.color;
        tapImage.color = new Color(color.r, color.g, color.b, 1.0f);
        tapImage.enabled = isShow;
        if (false == isShow)
        {
            return;
        }
        // Loops indefinitely: fades to 0 over 3 s and back until the next call kills it.
        tapImage.DOFade(0, 3.0f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// The event name is not used; any pause event shows the hint.
    /// </summary>
    public void OnTriggerPause(string eventName)
    {
        ShowTapTip(_talkBg, true);
    }
}
