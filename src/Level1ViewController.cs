/*
 * Controls the level's character sprite: walks it in and out along x, swaps its default outfit for
 * the work outfit when a dragged cloth item is dropped on it, and zooms between whole-body and
 * half-body views. OnChangeWorkCloth runs the drop as a timed sequence and raises three serialized
 * UnityEvents one second apart, in the order Done, Close, After, so listeners can update the UI
 * around the change. All zoom methods go through ChangeModelSize, which tweens the position and
 * scale of the same transform together.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class Level1ViewController : MonoBehaviour
{
	public MissionProgressController _missionController;

	public Transform _model;

	public Transform _halfModel;

	public SpriteRenderer _halfCloth;

	public Transform _wholeModel;

	public SpriteRenderer _wholeDefaultCloth;

	public SpriteRenderer _wholeWorkCloth;

	public AudioClip _changeClothVO;

	public Particle2DSystem _changeParticle;

	/// <summary>
	/// Exposed through the read-only properties below, so listeners can subscribe from code as well
	/// as through the inspector.
	/// </summary>
	[SerializeField]
	protected UnityEvent _onDoneChangeWorkCloth = new UnityEvent();

	[SerializeField]
	protected UnityEvent _onCloseChangeWorkCloth = new UnityEvent();

	[SerializeField]
	protected UnityEvent _onAfterChangeWorkCloth = new UnityEvent();

	public UnityEvent OnDoneChangeWorkCloth
	{
		get
		{
			return _onDoneChangeWorkCloth;
		}
	}

	public UnityEvent OnCloseChangeWorkCloth
	{
		get
		{
			return _onCloseChangeWorkCloth;
		}
	}

	public UnityEvent OnAfterChangeWorkCloth
	{
		get
		{
			return _onAfterChangeWorkCloth;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void ModelWalkIn(float time, CallbackType.CallbackV callback = null)
	{
		_model.DOLocalMoveX(0f, time, false).SetEase(Ease.OutSine).OnComplete(delegate
		{
			if (callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// Mirrors ModelWalkIn, easing the model to local x -10 instead of 0; the callback runs when
	/// the move completes.
	/// </summary>
	public void ModelWalkOut(float time, CallbackType.CallbackV callback = null)
	{
		_model.DOLocalMoveX(-10f, time, false).SetEase(Ease.OutSine).OnComplete(delegate
		{
			if (callback != null)
			{
				callback();
			}
		});
	}

	public void OnChangeWorkCloth(CollisionTriggerTool tool)
	{
		// Nothing happens unless the tool currently touches a collider tagged Model.
		if (!tool.CurrentCollider)
		{
			return;
		}
		GameObject modelObject = tool.CurrentCollider.gameObject;
		if (modelObject.tag != "Model")
		{
			return;
		}
		// Removing the model's BoxCollider2D keeps the same drop from firing again.
		Object.DestroyImmediate(modelObject.GetComponent<BoxCollider2D>(), true);
		float scaleTime = 0.7f;
		UGUIDrag drag = tool.GetComponent<UGUIDrag>();
		// Turns off return-to-start and further dragging so the item stays put while it flies to
		// the model.
		drag._isReleaseAutoBack = false;
		drag.IsCanDrag = false;
		RectTransform dragRect = drag._dragTarget;
		Vector3 localScale = dragRect.localScale;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(dragRect.DOAnchorPos(new Vector2(0f, 130f), 0.4f, false));
		// After the 0.4 s move to (0,130), the item grows by 2 on x and y over 0.7 s; for example,
		// scale (1,1,1) becomes (3,3,1).
		sequence.Append(dragRect.DOScale(localScale + new Vector3(2f, 2f, 0f), scaleTime).OnComplete(delegate
		{
			OnDoneChangeWorkCloth.Invoke();
			// The dragged visual is destroyed here, and no later step of this sequence touches it.
			Object.DestroyImmediate(dragRect.gameObject, true);
			if (null != _changeParticle)
			{
				_changeParticle.Play();
			}
			ChangeWorkCloth();
			_missionController.CheckShowDoneMark(tool.gameObject);
		}));
		sequence.AppendInterval(1f);
		sequence.AppendCallback(delegate
		{
			OnCloseChangeWorkCloth.Invoke();
		});
		sequence.AppendInterval(1f);
		sequence.AppendCallback(delegate
		{
			OnAfterChangeWorkCloth.Invoke();
			Object.DestroyImmediate(tool.gameObject, true);
			// Two seconds after the change, the tool itself is removed and the view zooms to half
			// body.
			ChangeModelHalf(true);
		});
	}

	public void ChangeWorkCloth()
	{
		// Destroys the default outfit and nulls the field, so this can run only once per scene;
		// the MAKEUP start path calls it directly rather than through a drop.
		Object.DestroyImmediate(_wholeDefaultCloth.gameObject, true);
		_wholeDefaultCloth = null;
		_wholeWorkCloth.enabled = true;
		AudioManager.Instance.PlaySoundEffect(_changeClothVO, 1f, 0f);
	}

	private void ChangeModelSize(Vector3 toPos, Vector3 toScale, float time, CallbackType.CallbackV callback = null)
	{
		_model.DOLocalMove(toPos, time, false).SetEase(Ease.Linear);
		// The callback hangs on the scale tween; both tweens share the same duration, so the
		// position has also arrived when it runs.
		_model.DOScale(toScale, time).SetEase(Ease.Linear).OnComplete(delegate
		{
			if (callback != null)
			{
				callback();
			}
		});
	}

	public void ChangeModelHalf(bool isHalf)
	{
		Vector3 modelPos;
		float modelScale;
		if (isHalf)
		{
			modelPos = new Vector3(0f, -0.5f, 0f);
			modelScale = 1.05f;
		}
		else
		{
			modelPos = new Vector3(0f, 2.72f, 0f);
			modelScale = 0.39f;
		}
		Vector3 scale = new Vector3(modelScale, modelScale, 1f);
		ChangeModelSize(modelPos, scale, 1f, delegate
		{
			// In half view the half-body cloth appears and the whole-body work cloth is destroyed,
			// so returning to whole view only hides the half cloth again.
			if (isHalf)
			{
				_halfCloth.enabled = true;
				Object.DestroyImmediate(_wholeWorkCloth.gameObject, true);
			}
			else
			{
				_halfCloth.enabled = false;
			}
		});
	}

	public void ChangeHalfModelSmall(bool isSmall)
	{
		Vector3 modelPos;
		float modelScale;
		// Small and Big both return to the half view's base pose, (0,-0.5) at scale 1.05, when
		// false; each runs over 0.3 s with no callback.
		if (isSmall)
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
		ChangeModelSize(modelPos, scale, 0.3f, null);
	}

	public void ChangeHalfModelBig(bool isBig)
	{
		Vector3 modelPos;
		float modelScale;
		if (isBig)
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
		ChangeModelSize(modelPos, scale, 0.3f, null);
	}
}
