using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Handles the model in world space. This covers walking in and out, swapping from default to work
/// clothes, and zooming between whole and half views.
/// </summary>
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
			return this._onDoneChangeWorkCloth;
		}
	}

	public UnityEvent OnCloseChangeWorkCloth
	{
		get
		{
			return this._onCloseChangeWorkCloth;
		}
	}

	public UnityEvent OnAfterChangeWorkCloth
	{
		get
		{
			return this._onAfterChangeWorkCloth;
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
		this._model.DOLocalMoveX(0f, time, false).SetEase(Ease.OutSine).OnComplete(delegate
		{
			if (callback != null)
			{
				callback();
			}
		});
	}

	public void ModelWalkOut(float time, CallbackType.CallbackV callback = null)
	{
		// Stops at x = -10 rather than off screen. The caller hides the model by showing the story
		// overlay afterwards.
		this._model.DOLocalMoveX(-10f, time, false).SetEase(Ease.OutSine).OnComplete(delegate
		{
			if (callback != null)
			{
				callback();
			}
		});
	}

	/// <summary>
	/// Runs when a dragged cloth item hits something. Only a collider tagged "Model" counts as a
	/// hit.
	/// </summary>
	public void OnChangeWorkCloth(CollisionTriggerTool tool)
	{
		if (!tool.CurrentCollider)
		{
			return;
		}
		GameObject gameObject = tool.CurrentCollider.gameObject;
		if (gameObject.tag != "Model")
		{
			return;
		}
		// The model's collider is removed at once so that a second drop during the tween cannot
		// start the change again.
		Object.DestroyImmediate(gameObject.GetComponent<BoxCollider2D>(), true);
		float num = 0.7f;
		UGUIDrag component = tool.GetComponent<UGUIDrag>();
		component._isReleaseAutoBack = false;
		component.IsCanDrag = false;
		RectTransform component2 = component._dragTarget.GetComponent<RectTransform>();
		Vector3 localScale = component2.localScale;
		Sequence sequence = DOTween.Sequence();
		sequence.Append(component2.DOAnchorPos(new Vector2(0f, 130f), 0.4f, false));
		// Adding 2 to the scale gives, for example, 1 → 3 over 0.7 s, so the item swells over the
		// body before it is destroyed.
		sequence.Append(component2.DOScale(localScale + new Vector3(2f, 2f, 0f), num).OnComplete(delegate
		{
			this.OnDoneChangeWorkCloth.Invoke();
			Object.DestroyImmediate(component2.gameObject, true);
			if (null != this._changeParticle)
			{
				this._changeParticle.Play();
			}
			this.ChangeWorkCloth();
			// This is passed the tool before the tool is destroyed two seconds later. That order
			// is required because the object must still exist here.
			this._missionController.CheckShowDoneMark(tool.gameObject);
		}));
		sequence.AppendInterval(1f);
		sequence.AppendCallback(delegate
		{
			this.OnCloseChangeWorkCloth.Invoke();
		});
		sequence.AppendInterval(1f);
		sequence.AppendCallback(delegate
		{
			this.OnAfterChangeWorkCloth.Invoke();
			Object.DestroyImmediate(tool.gameObject, true);
			// Switching to the half view destroys _wholeWorkCloth. It must come after
			// ChangeWorkCloth has enabled it.
			this.ChangeModelHalf(true);
		});
	}

	public void ChangeWorkCloth()
	{
		// The field is nulled after destruction, so this method can run only once per scene load.
		Object.DestroyImmediate(this._wholeDefaultCloth.gameObject, true);
		this._wholeDefaultCloth = null;
		this._wholeWorkCloth.enabled = true;
		AudioManager.Instance.PlaySoundEffect(this._changeClothVO, 1f, 0f);
	}

	private void ChangeModelSize(Vector3 toPos, Vector3 toScale, float time, CallbackType.CallbackV callback = null)
	{
		// Move and scale run with the same duration, but only the scale tween carries the
		// callback.
		this._model.DOLocalMove(toPos, time, false).SetEase(Ease.Linear);
		this._model.DOScale(toScale, time).SetEase(Ease.Linear).OnComplete(delegate
		{
			if (callback != null)
			{
				callback();
			}
		});
	}

	public void ChangeModelHalf(bool isHalf)
	{
		Vector3 vector;
		float num;
		if (isHalf)
		{
			vector = new Vector3(0f, -0.5f, 0f);
			num = 1.05f;
		}
		else
		{
			vector = new Vector3(0f, 2.72f, 0f);
			num = 0.39f;
		}
		Vector3 vector2 = new Vector3(num, num, 1f);
		float num2 = 1f;
		this.ChangeModelSize(vector, vector2, num2, delegate
		{
			// The whole-body work cloth is destroyed, so calling with false afterwards cannot
			// bring the whole view back dressed.
			if (isHalf)
			{
				this._halfCloth.enabled = true;
				Object.DestroyImmediate(this._wholeWorkCloth.gameObject, true);
			}
			else
			{
				this._halfCloth.enabled = false;
			}
		});
	}

	public void ChangeHalfModelSmall(bool isSmall)
	{
		Vector3 vector;
		float num;
		if (isSmall)
		{
			// Small and big both revert to (0, -0.5) at 1.05, the same half-view pose that
			// ChangeModelHalf(true) sets.
			vector = new Vector3(0f, -1.2f, 0f);
			num = 0.95f;
		}
		else
		{
			vector = new Vector3(0f, -0.5f, 0f);
			num = 1.05f;
		}
		Vector3 vector2 = new Vector3(num, num, 1f);
		float num2 = 0.3f;
		this.ChangeModelSize(vector, vector2, num2, null);
	}

	public void ChangeHalfModelBig(bool isBig)
	{
		Vector3 vector;
		float num;
		if (isBig)
		{
			vector = new Vector3(-0.4f, -2.47f, 0f);
			num = 1.3f;
		}
		else
		{
			vector = new Vector3(0f, -0.5f, 0f);
			num = 1.05f;
		}
		Vector3 vector2 = new Vector3(num, num, 1f);
		float num2 = 0.3f;
		this.ChangeModelSize(vector, vector2, num2, null);
	}
}
