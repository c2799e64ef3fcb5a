/*
 * Runs a reward screen. It plays a level effect, then one second later scales in the popup, and
 * only after that shows three boxes that grow in and shuffle with jumps. Their buttons stay
 * disabled until the shuffle ends. OnClickBox shrinks the boxes not picked and enlarges and opens
 * the chosen one. It then loads a random decoration sprite, shows it pulsing, unlocks a key
 * derived from its index, and returns to the map after a delay unless OnClickNextStep already has.
 * Close is a separate exit that scales out, raises OnPopupClose and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class RewardCanvasController : MonoBehaviour
{
    public RectTransform _popup;
    public RectTransform _box;
    public RectTransform _titleChoose;
    public RectTransform _titleNew;
    public RectTransform _tapArea;
    /// <summary>
    /// Set by OnClickNextStep so the delayed automatic BackToMap in OnClickBox is skipped.
    /// </summary>
    private bool _hasClickNext = false;

    public ParticleSystem _levelParticle;
    public AudioClip _levelEffect;

    public ParticleSystem _openBoxParticle;
    public AudioClip _openBoxEffect;

    public GameObject _rewardItemPrefab;

    /// <summary>
    /// Eighteen paths: the first ten under Level1, the last eight under Level2. The lockKey in
    /// OnClickBox splits at index 10, so this order must be kept.
    /// </summary>
    private string[] _arrayRewardItemPath = new string[]{ "Level1/Design/Art/Decoration/1.png", "Level1/Design/Art/Decoration/2.png", "Level1/Design/Art/Decoration/3.png",
        "Level1/Design/Art/Decoration/4.png", "Level1/Design/Art/Decoration/5.png", "Level1/Design/Art/Decoration/6.png", "Level1/Design/Art/Decoration/7.png",
        "Level1/Design/Art/Decoration/8.png", "Level1/Design/Art/Decoration/9.png", "Level1/Design/Art/Decoration/10.png", "Level2/DesignPaint/Art/Decoration/1.png",
        "Level2/DesignPaint/Art/Decoration/2.png", "Level2/DesignPaint/Art/Decoration/3.png", "Level2/DesignPaint/Art/Decoration/4.png", "Level2/DesignPaint/Art/Decoration/5.png",
        "Level2/DesignPaint/Art/Decoration/6.png", "Level2/DesignPaint/Art/Decoration/7.png", "Level2/DesignPaint/Art/Decoration/8.png"};

    [SerializeField]
    protected UnityEvent _onPopupClose = new UnityEvent();
    /// <summary>
    /// Listeners run in Close after the scale-out finishes, just before the object is destroyed.
    /// </summary>
    public UnityEvent OnPopupClose { get { return _onPopupClose; } }

    // Use this for initialization
    void Awake()
    {
        // The tap area stays hidden until a box has opened.
        _tapArea.gameObject.SetActive(false);
        _popup.gameObject.SetActive(false);
        _box.gameObject.SetActive(false);

        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
    }

    void Start()
    {
        var sequence = DOTween.Sequence();
        sequence.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(_levelEffect);
            _levelParticle.Play();
        });

        sequence.AppendInterval(1);
        sequence.AppendCallback(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_OPEN);
            _popup.gameObject.SetActive(true);
            // The popup grows from (0,0,1) to its set scale, and the box shuffle starts only once
            // that finishes.
            _popup.DOScale(new Vector3(0, 0, 1), 0.5f).SetEase(Ease.OutBack).From().OnComplete(() =>
            {
                Init();
            });
        });
    }

    void Init()
    {
        _box.gameObject.SetActive(true);

        // The three slot x positions are left, centre and right; every jump lands at y -61.
        float posx1 = -140;
        float posx2 = 0;
        float posx3 = 140;

        float posy = -61;
        float jumpPower = 90;
        float duration = 0.4f;
        int jumpNum = 1;

        // Expects at least three children under _box, taken in child order as the boxes.
        RectTransform box1 = _box.GetChild(0).GetComponent<RectTransform>();
        RectTransform box2 = _box.GetChild(1).GetComponent<RectTransform>();
        RectTransform box3 = _box.GetChild(2).GetComponent<RectTransform>();

        // Disabled so no box can be picked mid-shuffle; the final callback re-enables them.
        box1.GetComponent<BaseButton>().enabled = false;
        box2.GetComponent<BaseButton>().enabled = false;
        box3.GetComponent<BaseButton>().enabled = false;

        var sequence = DOTween.Sequence();
        sequence.Append(box1.DOScale(Vector3.zero, 0.7f).From().SetEase(Ease.OutBack));
        sequence.Join(box2.DOScale(Vector3.zero, 0.7f).From().SetEase(Ease.OutBack));
        sequence.Join(box3.DOScale(Vector3.zero, 0.7f).From().SetEase(Ease.OutBack));

        // Each Append plus its Join is one step in which two boxes jump at the same time, each
        // with a sound. There are six steps of 0.4s after the 0.7s grow-in. They end with box1 at
        // 140, box3 at 0 and box2 at -140.
        sequence.Append(box1.DOJumpAnchorPos(new Vector2(posx2, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.Join(box2.DOJumpAnchorPos(new Vector2(posx1, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.Append(box1.DOJumpAnchorPos(new Vector2(posx3, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.Join(box3.DOJumpAnchorPos(new Vector2(posx2, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));

        sequence.Append(box1.DOJumpAnchorPos(new Vector2(posx2, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.Join(box3.DOJumpAnchorPos(new Vector2(posx3, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.Append(box1.DOJumpAnchorPos(new Vector2(posx1, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.Join(box2.DOJumpAnchorPos(new Vector2(posx2, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));

        sequence.Append(box1.DOJumpAnchorPos(new Vector2(posx2, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.Join(box2.DOJumpAnchorPos(new Vector2(posx1, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.Append(box1.DOJumpAnchorPos(new Vector2(posx3, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.Join(box3.DOJumpAnchorPos(new Vector2(posx2, posy), jumpPower, jumpNum, duration).OnStart(() =>
        {
            AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER);
        }));
        sequence.AppendCallback(() =>
        {
            // The arguments give a 1s shake of strength 10, vibrato 50 and randomness 90, without
            // snapping and fading out, repeated forever.
            box1.DOShakeAnchorPos(1, 10, 50, 90, false, true).SetLoops(-1, LoopType.Yoyo);
            box1.GetComponent<BaseButton>().enabled = true;

            box2.DOShakeAnchorPos(1, 10, 50, 90, false, true).SetLoops(-1, LoopType.Yoyo);
            box2.GetComponent<BaseButton>().enabled = true;

            box3.DOShakeAnchorPos(1, 10, 50, 90, false, true).SetLoops(-1, LoopType.Yoyo);
            box3.GetComponent<BaseButton>().enabled = true;
        });
    }

    public void Close()
    {
        enabled = false;

        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_CLOSE);

        var sequence = DOTween.Sequence();
        sequence.Append(
            _popup.DOScale(new Vector3(0, 0, 1), 0.5f).SetEase(Ease.InBack)
        );
        sequence.OnComplete(() =>
        {
            OnPopupClose.Invoke();
            Destroy(gameObject);
        });
    }

    public void playSound()
    {
        AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOL_ENTER);
    }

    /// <summary>
    /// The index is a child index of _box. An index out of range still stops and shrinks every box,
    /// then returns with nothing opened.
    /// </summary>
    public void OnClickBox(int index)
    {
        RectTransform chosenBox = null;
        for (int i = 0; i < _box.childCount; i++)
        {
            RectTransform childBox = _box.GetChild(i).GetComponent<RectTransform>();
            // Kills the endless shake without completing it, so each box stops where it is.
            childBox.DOKill(false);
            if (i == index)
            {
                chosenBox = childBox;
                continue;
            }

            // 隐藏其他两个box
            childBox.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);

        }

        if (null == chosenBox) return;

        AudioManager.Instance.PlaySoundEffect(_openBoxEffect);

        _openBoxParticle.Play();

        // The scale is reset so the relative tween ends at exactly 1.4 (1 + 0.4).
        chosenBox.localScale = Vector3.one;
        var sequence = DOTween.Sequence();
        sequence.Append(
            chosenBox.DOScale(0.4f, 1.2f).SetRelative()
        );
        sequence.Join(chosenBox.DOAnchorPosX(0, 1.2f));

        sequence.AppendCallback(() =>
        {
            _titleNew.gameObject.SetActive(true);
            // Shrinks the choose title away and bounces the new title in from zero.
            _titleChoose.DOScale(0, 0.1f);
            _titleNew.DOScale(0, 0.2f).From().SetEase(Ease.OutBounce);

            // Swaps the chosen box's child images found by the names Close and Open.
            chosenBox.Find("Close").GetComponent<Image>().enabled = false;
            chosenBox.Find("Open").GetComponent<Image>().enabled = true;

            _tapArea.gameObject.SetActive(true);
        });
        sequence.AppendCallback(() =>
        {
            // Random.Range with ints excludes the upper bound, so the length itself is the bound:
            // with 18 paths it returns 0 to 17.
            int index1 = UnityEngine.Random.Range(0, _arrayRewardItemPath.Length);
            string url = _arrayRewardItemPath[index1];

            // Index 12 gives "Design_Paint_Decoration_SidebarItem_3"; index 3 gives
            // "Design_Lip_Decoration_SidebarItem_4".
            string lockKey = string.Format("{0}_SidebarItem_{1}",
                                index1 < 10 ? "Design_Lip_Decoration" : "Design_Paint_Decoration",
                                index1 < 10 ? index1 + 1 : index1 - 9);

            ResManager.Instance.LoadAsset(new ResManager.Asset(url, ResManager.AssetType.Sprite, ResManager.AssetPath.StreamingAssets, false), (ResManager.Asset obj) =>
            {
                obj.cached = true;

                GameObject 	itemobj = Instantiate(_rewardItemPrefab);
                RectTransform itemrect = itemobj.GetComponent<RectTransform>();

                // SetParent keeps world position by default and so changes local values. The
                // prefab's anchored position and scale are captured here and reapplied after
                // reparenting.
                var orgPos = itemrect.anchoredPosition;
                var orgScale = itemrect.localScale;

                itemrect.SetParent(chosenBox.parent);
                itemobj.GetComponent<Image>().sprite = obj.sprite;
                itemobj.GetComponent<Image>().SetNativeSize();

                itemrect.localPosition = Vector3.zero;
                itemrect.anchoredPosition = orgPos;
                itemrect.localScale = orgScale;

                // Pulses 0.5 above the original scale on x and y, e.g. 1 to 1.5, and back forever.
                itemrect.DOScale(
                    new Vector3(orgScale.x + 0.5f, orgScale.y + 0.5f, 0), 1
                ).SetLoops(-1, LoopType.Yoyo);

                // Uses the lockKey computed before the load, matching the randomly picked path.
                UnlockManager.Instance.UnlockItemByVideo(lockKey);

                var sequence2 = DOTween.Sequence();
                sequence2.Append(
                    chosenBox.Find("Open").GetComponent<Image>().DOFade(0, 1)
                );
                // After the 1s fade and a further 3s, returns to the map unless the player already
                // tapped next.
                sequence2.AppendInterval(3);
                sequence2.AppendCallback(() =>
                {
                    if (_hasClickNext)
                        return;

                    BackToMap();
                });
            });
        });
    }

    public void OnClickNextStep()
    {
        _hasClickNext = true;
        BackToMap();
    }

    public void BackToMap()
    {
        // Creates a new Loading instance from the LoadingCustom resource on every call and sets
        // SceneMap as its next scene.
        Loading loading = Instantiate(Resources.Load<Loading>("LoadingCustom"));
        loading._nextSceneName = "SceneMap";
    }
}
