/*
 * Lets forceps move stray eyebrow hairs onto a plate one at a time. Touching a "MessyEyebrow"
 * hides that hair, shows a copy on the tool and slides the plate in. Touching the "Plate" then
 * drops the hair onto it and sends the tool and plate back; once _totalMessy hairs are placed, it
 * destroys the plate and ends the mission. Releasing before a drop puts the hair back.
 * _hasPickUpMessy, _hasPutToPlate and _messyEyebrow carry the held hair between these calls.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToolForceps : MonoBehaviour {

	public AudioClip _doneVO;
	public GameObject _messyPlate;
	public Transform _plate;
	public Image _messyOnTool;
	public int _totalMessy;
	private int _messyDoneCount;
	public AudioClip _effectUseForceps;
	public AudioClip _effectPickupMessy;
	public AudioClip _effectPutMessy;
	public AudioClip _voOuch;
	private Transform _messyEyebrow;
	private Vector3 _markMessyEyebrowPos;
	private Vector3 _markMessyEyebrowScale;
	/// <summary>
	/// Set on pickup and cleared on drop or release; blocks a second pickup while one hair is held.
	/// </summary>
	private bool _hasPickUpMessy;
	/// <summary>
	/// Set on drop and cleared by the next pickup; while set, another plate touch and ReleaseHand
	/// do nothing.
	/// </summary>
	private bool _hasPutToPlate;
	[SerializeField]
	protected UnityEngine.Events.UnityEvent _onPutToPlateDone = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent OnPutToPlateDone { get { return _onPutToPlateDone; } }
	[SerializeField]
	protected UnityEngine.Events.UnityEvent _onMissionDone = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent OnMissionDone { get { return _onMissionDone; } }

	private void Start () {
		
	}

	private void Update () {

	}

	public void OnTriggerArea(CollisionTriggerTool tool)
	{
		if (!tool.CurrentCollider) 
			return;		
		string colliderTag = tool.CurrentCollider.gameObject.tag;
		if (colliderTag == "MessyEyebrow") {
			HandleMessyEyebrow (tool);
			return;
		}
		if (colliderTag == "Plate") {
			HandlePlate (tool);
			return;
		}
	}
	public void ReleaseHand()
	{
		// After a drop, HandlePlate already returns the tool and plate, so release has nothing to
		// undo.
		if (_hasPutToPlate)
			return;
		_hasPickUpMessy = false;
		if (null == _messyEyebrow)
			return;		
		Sequence mSequence = DOTween.Sequence ();
		mSequence.AppendCallback (()=>{
			_messyEyebrow.gameObject.SetActive(true);
			// Its collider, off since the pickup, comes back so the hair can be picked again.
			_messyEyebrow.GetComponent<BoxCollider2D> ().enabled = true;
			_messyOnTool.enabled = false;
		});
		mSequence.Append (_messyOnTool.GetComponent<RectTransform> ().DOScale (Vector3.one, 0.1f).From ().SetEase (Ease.OutBack));
		// -7.14 is also the x the plate is sent to after a drop, while -0.83 is where a pickup
		// brings it.
		mSequence.Append (_plate.DOLocalMoveX (-7.14f, 0.5f));
	}

	private void HandleMessyEyebrow(CollisionTriggerTool tool)
	{
		if (_hasPickUpMessy)
			return;
		
		AudioManager.Instance.PlaySoundEffect (_effectUseForceps, 1f, 0);
		AudioManager.Instance.PlaySoundEffect (_voOuch, 1f, 0);
		_hasPutToPlate = false;
		_hasPickUpMessy = true;
		_messyEyebrow = tool.CurrentCollider.gameObject.transform;
		// Stops the hidden hair's collider from triggering another pickup.
		_messyEyebrow.GetComponent<BoxCollider2D> ().enabled = false;
		Sequence mSequence = DOTween.Sequence ();
		mSequence.AppendCallback (()=>{
			AudioManager.Instance.PlaySoundEffect (_effectPickupMessy, 1f, 0);
			_messyEyebrow.gameObject.SetActive(false);
			_messyOnTool.enabled = true;
		});
		mSequence.Append (_messyOnTool.GetComponent<RectTransform> ().DOScale (Vector3.zero, 0.5f).From ().SetEase (Ease.OutBack));
		mSequence.Append (_plate.DOLocalMoveX (-0.83f, 0.5f).OnStart(()=>{
			AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER, 1f, 0);
		}));

	}

	private void HandlePlate(CollisionTriggerTool tool)
	{
		if (_hasPutToPlate)
			return;
		
		_hasPutToPlate = true;		
		_hasPickUpMessy = false;
		// Counted at contact, so the placement below already uses the new count.
		_messyDoneCount++;
		GameObject plateObj = tool.CurrentCollider.gameObject;
		// This turns off the collider of the object just hit, which is the plate, so it cannot
		// trigger again during the drop animation; it is back on once the drop is over.
		plateObj.GetComponent<BoxCollider2D> ().enabled = false;
		UGUIDrag uiDrag = tool.GetComponent<UGUIDrag> ();
		// Dragging stays off until the plate has slid back, 1.2 s later, when the last-but-one
		// callback turns it on.
		uiDrag.IsCanDrag = false;
		Sequence mSequence = DOTween.Sequence ();
		mSequence.AppendCallback (()=>{
			_messyOnTool.enabled = false;
			_messyEyebrow.gameObject.SetActive(true);
			_messyEyebrow.SetParent (_plate);
			_messyEyebrow.GetComponent<SpriteRenderer> ().sortingOrder = _plate.GetComponent<SpriteRenderer> ().sortingOrder + 1;
			// Hairs line up along the plate by count: the first lands at x 0.45, the second at
			// 1.05 and the third at 1.65.
			_messyEyebrow.localPosition = new Vector3 (-0.15f + _messyDoneCount * 0.6f, 0.2f, 0);
			_messyEyebrow.localScale = Vector3.one;
			// A separate sequence, so the hop (up 1 unit in 0.2 s, back down in 0.1 s) runs during
			// the 0.5 s pause below rather than delaying it.
			Sequence hopSequence = DOTween.Sequence();
			hopSequence.Append (_messyEyebrow.DOLocalMoveY (1f, 0.2f).SetRelative ().SetEase (Ease.InSine));
			hopSequence.Append (_messyEyebrow.DOLocalMoveY (-1f, 0.1f).SetRelative ().SetEase (Ease.OutSine));
			hopSequence.AppendCallback (()=>{
				AudioManager.Instance.PlaySoundEffect (_effectPutMessy, 1f, 0);
			});
		});
		mSequence.AppendInterval (0.5f);
		mSequence.AppendCallback (()=>{
			uiDrag.BackScale();
			uiDrag.BackRotation();
			uiDrag.BackPosition();
		});
		mSequence.Append (_plate.DOLocalMoveX (-7.14f, 0.5f));
		mSequence.AppendInterval (0.2f);
		mSequence.AppendCallback(()=>{
			plateObj.GetComponent<BoxCollider2D> ().enabled = true;
			// Cleared before dragging is back on, so a new pickup right after keeps its hair.
			_messyEyebrow = null;
			uiDrag.IsCanDrag = true;
			OnPutToPlateDone.Invoke();
		});
		mSequence.AppendInterval (0.2f);
		mSequence.AppendCallback (()=>{
			if(_messyDoneCount >= _totalMessy)
			{
				// Hairs placed on the plate are its children, so they are destroyed with it.
				DestroyImmediate(_plate.gameObject, true);
				if(null != _doneVO)
				{
					AudioManager.Instance.PlaySoundEffect (_doneVO, 1f, 0);
				}
				OnMissionDone.Invoke();
			}
		});
	}
}
