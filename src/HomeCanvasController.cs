/*
 * Plays the home screen's entrance animations. Init hides the title and shrinks the play button to
 * zero. PlayRoleAnim, PlayTitleAnim and PlayBtnPlayAnim then animate the character, drop the title
 * in and grow the button, and each can report back through an optional callback. The caller sets
 * the order, and Init has to run first so the title and button start from their hidden state.
 */
using UnityEngine;
using Spine.Unity;
using DG.Tweening;


public class HomeCanvasController : BaseUICanvas
{
    public SkeletonGraphic _role;
    public RectTransform _title;

    public RectTransform _btnPlay;
    public Particle2DUGUI _particleBtnPlay;
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void Init()
    {
        this._title.gameObject.SetActive(false);

        this._btnPlay.localScale = Vector3.zero;
    }

    public void PlayRoleAnim(CallbackType.CallbackV callback = null)
    {
        // The one-shot "woshou" animation chains into the looping "woshou2". Spine raises Complete
        // at the end of every loop of a looping entry, so the callback can run once per loop.
        this._role.AnimationState.SetAnimation(0, "woshou", false).Complete += ((oneShotEntry) =>
        {
            this._role.AnimationState.SetAnimation(0, "woshou2", true).Complete += ((loopEntry) =>
            {
                if (null != callback)
                {
                    callback();
                }
            });
        });      
    }

    public void PlayTitleAnim(CallbackType.CallbackV callback = null)
    {
        this._title.gameObject.SetActive(true);

        Sequence seq = DOTween.Sequence();
        // From() starts the title at anchored Y 186 and moves it back to its laid-out position
        // over 1 s, with an overshooting ease.
        seq.Append(this._title.DOAnchorPosY(186.0F, 1.0F).From().SetEase(Ease.OutBack));
        seq.AppendCallback(() =>
        {
            if (null != callback)
            {
                callback();
            }
        });

    }

    public void PlayBtnPlayAnim(CallbackType.CallbackV callback = null)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(this._btnPlay.transform.DOScale(new Vector3(1.0F, 1.0F, 1.0F), 0.8F));
        seq.AppendCallback(() =>
        {
            // Once the button reaches full size, it snaps to a squashed scale and then yoyos
            // between (0.8, 1.1) and (1.2, 0.9) every 0.5 s until something kills the tween.
            this._btnPlay.localScale = new Vector3(0.8F, 1.1F, 1.0F);
            this._btnPlay.DOScale(new Vector3(1.2F, 0.9F, 1.0F), 0.5F).SetLoops(-1, LoopType.Yoyo);
        });
        // This runs right after the pulse starts, so the caller is told as soon as the button
        // reaches full size, while the pulse keeps going.
        seq.AppendCallback(() =>
        {
            if (null != callback)
            {
                callback();
            }
        });

    }

    public void PlayBtnPlayParticle()
    {
        this._particleBtnPlay.Play();
    }
}
