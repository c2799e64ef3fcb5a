/*
 * Moves and scales the level 5 model between poses and handles the drop of a cloth or shoe item
 * onto it. Each pose method picks a target position and a uniform scale and hands them to
 * ChangeModelSize, which tweens both over the same time. The drop handlers take a
 * CollisionTriggerTool whose object also carries a UGUIDrag. They lock the item, grow it over the
 * model, swap the model's sprites, snap the item back, and after 1s raise OnDoneChangeCloth or
 * OnDoneChangeShoe.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class Level5ViewController : MonoBehaviour
{
    public Transform _model;

    public Transform _halfModel;
    public SpriteRenderer _halfCloth;
	public AudioClip _changeClothVO;
    public SpriteRenderer _clothBefore;
    public SpriteRenderer _clothAfter;
	public AudioClip _changeShoeVO;
    public SpriteRenderer _shoe;
    public Particle2DSystem _changeParticle;

	[SerializeField]
    protected UnityEvent _onDoneChangeCloth = new UnityEvent();
	public UnityEvent OnDoneChangeCloth
	{
		get { return _onDoneChangeCloth; }
	}

	[SerializeField]
    protected UnityEvent _onDoneChangeShoe = new UnityEvent();
	public UnityEvent OnDoneChangeShoe
	{
		get { return _onDoneChangeShoe; }
	}

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    // ----------------------------------------------------
    // move model
    // ----------------------------------------------------
    public void ModelMoveIn(CallbackType.CallbackV callback = null)
    {
        // Slides the model to local X 0 in 0.5s. ModelMoveOut uses the same tween toward X -10.
        _model.DOLocalMoveX(0f, 0.5f).SetEase(Ease.OutSine).OnComplete(()=> {
            if(callback != null)
            {
                callback();
            }
        });
    }

    public void ModelMoveOut(CallbackType.CallbackV callback = null)
    {
        _model.DOLocalMoveX(-10f, 0.5f).SetEase(Ease.OutSine).OnComplete(()=> {
            if(callback != null)
            {
                callback();
            }
        });
    }

    // ----------------------------------------------------
    // model size change
    // ----------------------------------------------------
    private void ChangeModelSize(Vector3 toPos, Vector3 toScale, float time, CallbackType.CallbackV callback = null)
    {
        _model.DOLocalMove(toPos, time).SetEase(Ease.Linear);
        _model.DOScale(toScale, time).SetEase(Ease.Linear).OnComplete(()=> 
        {
            if(callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// true gives the pose (0, -1.2) at 0.95. false goes back to (0, -0.5) at 1.05, the same pose
    /// ChangeHalfModelBig(false) uses. Each pose takes 0.3s with no callback.
    /// </summary>
    public void ChangeHalfModelSmall(bool isSmall)
    {
        Vector3 modelPos;
        float modelScale;
        if(isSmall)
        {
            modelPos = new Vector3(0f, -1.2f, 0f);
            modelScale = 0.95f;
        }
        else
        {
            modelPos = new Vector3(0f, -0.5f, 0f);
            modelScale = 1.05f;
        }
        Vector3 scale = new Vector3(modelScale, modelScale, 1f);
        float time = 0.3f;
        ChangeModelSize(modelPos, scale, time);
    }

    /// <summary>
    /// The zoomed pose moves the model to (-0.4, -2.47) at scale 1.3, which is larger than any
    /// other pose in this class.
    /// </summary>
    public void ChangeHalfModelBig(bool isBig)
    {
        Vector3 modelPos;
        float modelScale;
        if(isBig)
        {
            modelPos = new Vector3(-0.4f, -2.47f, 0f);
            modelScale = 1.3f;
        }
        else
        {
            modelPos = new Vector3(0f, -0.5f, 0f);
            modelScale = 1.05f;
        }
        Vector3 scale = new Vector3(modelScale, modelScale, 1f);
        float time = 0.3f;
        ChangeModelSize(modelPos, scale, time);
    }

    /// <summary>
    /// Both choices keep scale 0.39 and differ only in Y (2.8 against 2.72). The false pose matches
    /// the whole-body pose of ChangeModelHalf(false).
    /// </summary>
    public void ChangeWholeModelLeg(bool isLeg)
    {
        Vector3 modelPos;
        float modelScale;
        if(isLeg)
        {
            modelPos = new Vector3(0f, 2.8f, 0f);
            modelScale = 0.39f;
        }
        else
        {
            modelPos = new Vector3(0f, 2.72f, 0f);
            modelScale = 0.39f;
        }
        Vector3 scale = new Vector3(modelScale, modelScale, 1f);
        float time = 0.3f;
        ChangeModelSize(modelPos, scale, time);
    }

	/// <summary>
	/// Switches between the half-body close-up, at the origin with scale 1, and the whole-body
	/// pose, (0, 2.72) at 0.39, over 1s. _halfCloth is shown or hidden only after the tween ends,
	/// and only then does the callback run.
	/// </summary>
	public void ChangeModelHalf(bool isHalf, CallbackType.CallbackV callback = null)
	{
		Vector3 modelPos;
		float modelScale;
		if(isHalf)
		{
			modelPos = new Vector3(0f, 0f, 0f);
			modelScale = 1f;
		}
		else
		{
			modelPos = new Vector3(0f, 2.72f, 0f);
			modelScale = 0.39f;
		}
		Vector3 scale = new Vector3(modelScale, modelScale, 1f);
		float time = 1f;
		ChangeModelSize(modelPos, scale, time, ()=>
		{
			if(isHalf)
			{
				_halfCloth.enabled = true;
			}
			else
			{
				_halfCloth.enabled = false;
			}
			if(callback != null)
			{
				callback();
			}
		});
	}

	public void OnChangeCloth(CollisionTriggerTool tool)
    {
        // Uses Unity's object bool check, so a destroyed collider also counts as missing.
        if(!tool.CurrentCollider)
            return;
        
        GameObject go = tool.CurrentCollider.gameObject;
        if(go.tag != "Cloth")
            return;

		// Removing the target's collider keeps the cloth target from firing again.
		DestroyImmediate(go.GetComponent<BoxCollider2D>(), true);
        float scaleTime = 0.7f;
        UGUIDrag drag = tool.GetComponent<UGUIDrag>();
        // Locks the item so it cannot be dragged or return on release while the animation plays.
        // Its back effect is saved so it can be restored at the end.
        drag._isReleaseAutoBack = false;
        drag.IsCanDrag = false;
        UGUIDrag.DragBackEffect backEffect = drag._backEffect;
        RectTransform rectT = drag._dragTarget;
        Vector3 scale = rectT.localScale;

        Sequence mySequence = DOTween.Sequence();
        // Grows the item by 2 on X and Y over 0.7s, for example from (1, 1, 1) to (3, 3, 1). Join
        // starts the 0.4s move to (0, 130) at the same time.
        mySequence.Append(rectT.DOScale(scale + new Vector3(2f, 2f, 0f), scaleTime));
        mySequence.Join(rectT.DOAnchorPos(new Vector2(0f, 130f), 0.4f));
        mySequence.AppendCallback(()=>
        {
			DestroyImmediate(_clothBefore.gameObject, true);
			_clothAfter.enabled = true;
            PlayChangeParticle();
			AudioManager.Instance.PlaySoundEffect(_changeClothVO);
            // The back effect is set to Immediately so the item snaps straight back to its home
            // scale, rotation and position.
            drag._backEffect = UGUIDrag.DragBackEffect.Immediately;
            drag.BackScale();
            drag.BackRotation();
            drag.BackPosition();
        });
        mySequence.AppendInterval(1f);
        // One second after the swap, listeners are told and the saved back effect is put back.
        // Dragging stays off.
        mySequence.AppendCallback(()=>
        {
            OnDoneChangeCloth.Invoke();
            drag._backEffect = backEffect;
        });
    }

    /// <summary>
    /// Follows the same steps as OnChangeCloth, but only for the "Shoe" tag. The item grows by 0.6
    /// and moves to (0, -290). The shoe sprite is shown without destroying any other sprite.
    /// </summary>
    public void OnChangeShoe(CollisionTriggerTool tool)
    {
        if(!tool.CurrentCollider)
            return;

        GameObject go = tool.CurrentCollider.gameObject;
        if(go.tag != "Shoe")
            return;

        DestroyImmediate(go.GetComponent<BoxCollider2D>(), true);
        float scaleTime = 0.7f;
        UGUIDrag drag = tool.GetComponent<UGUIDrag>();
        drag._isReleaseAutoBack = false;
        drag.IsCanDrag = false;
        UGUIDrag.DragBackEffect backEffect = drag._backEffect;
        RectTransform rectT = drag._dragTarget;
        Vector3 scale = rectT.localScale;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(rectT.DOScale(scale + new Vector3(0.6f, 0.6f, 0f), scaleTime));
        mySequence.Join(rectT.DOAnchorPos(new Vector2(0f, -290f), 0.4f));
        mySequence.AppendCallback(()=>
        {
            _shoe.enabled = true;
            PlayChangeParticle();
            AudioManager.Instance.PlaySoundEffect(_changeShoeVO);
            drag._backEffect = UGUIDrag.DragBackEffect.Immediately;
            drag.BackScale();
            drag.BackRotation();
            drag.BackPosition();
        });
        mySequence.AppendInterval(1f);
        mySequence.AppendCallback(()=>
        {
            OnDoneChangeShoe.Invoke();
            drag._backEffect = backEffect;
        });
    }

    public void PlayChangeParticle()
    {
        // Plays the change particles only when a particle system is assigned.
        if(null != _changeParticle)
        {
            _changeParticle.Play();
        }
    }
}
