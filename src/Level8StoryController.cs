/*
 * Plays the level 8 story as one timed chain. PlayStart runs the Spine intro, and that animation's
 * completion hands off to PlayPic, which drives everything after it with a single DOTween sequence
 * through the Start, Next and Black views and ends by raising OnStoryDone. _bgChange is faded up
 * to cover each view swap and faded down afterwards. Views are destroyed as they are left, so the
 * chain can run only once per scene load.
 */
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Level8StoryController : MonoBehaviour
{
    /// <summary>
    /// Raised once, 33.9 s after PlayPic starts, when the last story line has finished.
    /// </summary>
    [SerializeField]
    protected UnityEngine.Events.UnityEvent _onStoryDone = new UnityEngine.Events.UnityEvent();

    public UnityEngine.Events.UnityEvent OnStoryDone => _onStoryDone;

    public Image _bgChange;

    [Header("Start")]
    public RectTransform _viewStart;
    public SkeletonGraphic _modelStart;
    /// <summary>
    /// Speech bubble; ShowText expects a child named "Text" that holds a Text component.
    /// </summary>
    public RectTransform _talk;
    public RectTransform _pic;
    public Image _newsPaper;
    public Image _startDarkBg;

    public AudioClip _effectTrans;
    public AudioClip _nextMusic;

    [Header("Next")]
    public RectTransform _viewNext;
    public AudioClip _voNext;
    public Image _nextText;

    [Header("Black")]
    public RectTransform _viewBlack;
    // story
    public Text _text;
    public AudioClip _effectType;
    /// <summary>
    /// Holds the GUID returned for the looping typing sound, so the tween typing the current line
    /// can stop that sound.
    /// </summary>
    public string _idEffectType;
    public AudioClip _voBlack1;
    public AudioClip _voBlack2;
    public AudioClip _voBlack3;
    public AudioClip _voBlack4;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PlayStart(CallbackType.CallbackV callback)
    {
        _viewStart.gameObject.SetActive(true);
        _talk.gameObject.SetActive(true);
        // Starts at zero scale so the bubble stays hidden until ShowText grows it.
        _talk.localScale = Vector3.zero;

        var seq = DOTween.Sequence();
        seq.AppendCallback(() =>
        {
            // Plays "lv8_1" once on track 0; its Complete handler goes straight on to the picture
            // step.
            _modelStart.AnimationState.SetAnimation(0, "lv8_1", false).Complete += (trackEntry) =>
            {
                _startDarkBg.enabled = true;
                PlayPic(() =>
                {

                });
            };
        });
    }

    public void OnShowDialogue(string eventName)
    {
        // Only the "lv8_1" event name is handled; any other name does nothing.
        if (eventName == "lv8_1")
        {
            ShowText(_talk, "You are wonderful tonight! The music you played was so unique and beautiful. It’s perfect.");
        }
    }

    public void OnHideDialogue(string eventName)
    {
        if (eventName == "lv8_1")
        {
            // Kills the grow tween from ShowText so it cannot keep scaling the bubble while it
            // shrinks.
            _talk.DOKill();

            var seq = DOTween.Sequence();
            seq.Append(_talk.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
        }
    }

    private void HideText(RectTransform bg)
    {
        bg.DOKill();

        var seq = DOTween.Sequence();
        seq.Append(bg.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack));
    }

    private void ShowText(RectTransform bg, string text)
    {
        // Stops any running tween and resets the scale to zero, so a repeated show always grows
        // from nothing to full size, with OutBack overshooting before it settles.
        bg.DOKill();
        bg.localScale = Vector3.zero;

        Text txt = bg.Find("Text").GetComponent<Text>();
        txt.text = text;

        var seq = DOTween.Sequence();
        seq.Append(bg.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
    }

    public void PlayPic(CallbackType.CallbackV callback)
    {
        // The Spine model is removed outright before the picture plays; true also allows asset
        // objects to be destroyed.
        DestroyImmediate(_modelStart.gameObject, true);
        _pic.GetComponent<Image>().enabled = true;
        _newsPaper.enabled = true;

        float duration = 1.5f;
        var seq = DOTween.Sequence();
        // Over 1.5 s the picture shrinks to 0.28, moves to (-121, 25), turns half a turn and fades
        // out, while the newspaper grows from zero to its current scale.
        seq.Append(_pic.DOScale(new Vector3(0.28f, 0.28f, 1f), duration));
        seq.Join(_pic.DOAnchorPos(new Vector3(-121f, 25f, 1f), duration));
        seq.Join(_pic.DORotate(new Vector3(0f, 0f, -180f), duration));
        seq.Join(_pic.GetComponent<Image>().DOFade(0f, duration));
        seq.Join(_newsPaper.GetComponent<RectTransform>().DOScale(Vector3.zero, duration).From());
        // Timeline from here: at 2.5 s the music stops and the transition sound plays, the cover
        // is opaque by 3.5 s for the Start-to-Next swap, and it lifts from 6.5 s to 7.5 s.
        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.StopBgMusic();
            AudioManager.Instance.PlaySoundEffect(_effectTrans);
        });
        seq.Append(_bgChange.DOFade(1f, 1f));
        seq.AppendCallback(() =>
        {
            DestroyImmediate(_viewStart.gameObject, true);
            _viewNext.gameObject.SetActive(true);
        });
        seq.AppendInterval(3f);
        seq.Append(_bgChange.DOFade(0f, 1f));
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.PlayBgMusic(_nextMusic, true);
        });
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() =>
        {
            _nextText.enabled = true;
        });
        // From() makes the text grow from zero to its set scale.
        seq.Append(_nextText.GetComponent<RectTransform>().DOScale(0f, 0.5f).SetEase(Ease.OutBack).From());
        seq.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_voNext);
        });
        seq.AppendInterval(5f);
        seq.Append(_nextText.GetComponent<RectTransform>().DOScale(0f, 0.4f).SetEase(Ease.InBack));
        seq.AppendInterval(0.1f);
        // Covers the screen again so the Next view is swapped for Black unseen.
        seq.Append(_bgChange.DOFade(1f, 0.5f));
        seq.AppendCallback(() =>
        {
            DestroyImmediate(_viewNext.gameObject, true);
            _viewBlack.gameObject.SetActive(true);
        });
        seq.Append(_bgChange.DOFade(0f, 0.5f));
        seq.AppendInterval(0.2f);
        seq.AppendCallback(() =>
        {
            // Each line starts a looping typing sound and types its text. The interval after each
            // line is 0.5 s longer than its typing time, so the sound stops before the next line
            // overwrites _idEffectType. This first line starts 14.9 s into PlayPic.
            _idEffectType = AudioManager.Instance.PlayMusic(_effectType, 1f, true);

            _text.DOText("Can Selena get the scholarship & go to her Dream School?", 3f).OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByGUID(_idEffectType);
            });
            AudioManager.Instance.PlaySoundEffect(_voBlack1);
        });
        seq.AppendInterval(3.5f);
        seq.AppendCallback(() =>
        {
            // Clears the previous line so DOText types the new one from empty.
            _text.text = string.Empty;
            _idEffectType = AudioManager.Instance.PlayMusic(_effectType, 1f, true);

            _text.DOText("What will happen next to Selena & Brooklyn & who is that guy?", 4f).OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByGUID(_idEffectType);
            });
            AudioManager.Instance.PlaySoundEffect(_voBlack2);
        });
        seq.AppendInterval(4.5f);
        seq.AppendCallback(() =>
        {
            _text.text = string.Empty;
            _idEffectType = AudioManager.Instance.PlayMusic(_effectType, 1f, true);

            _text.DOText("Everybody has their own secrets cannot tell…including Selena?!", 4f).OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByGUID(_idEffectType);
            });
            AudioManager.Instance.PlaySoundEffect(_voBlack3);
        });
        seq.AppendInterval(4.5f);
        seq.AppendCallback(() =>
        {
            _text.text = string.Empty;
            _idEffectType = AudioManager.Instance.PlayMusic(_effectType, 1f, true);

            _text.DOText("More secrets of their love story will be revealed. Stay tuned to our next APP.", 5f).OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByGUID(_idEffectType);
            });
            AudioManager.Instance.PlaySoundEffect(_voBlack4);
        });
        seq.AppendInterval(5.5f);
        // The story ends one second after the last line's slot, at 33.9 s.
        seq.AppendInterval(1f);
        seq.AppendCallback(() =>
        {
            OnStoryDone.Invoke();
        });
    }
}
