/*
 * Combs a messy hair area clean once the comb has stayed in it long enough. The first contact with
 * a "MessyHair" area starts a timer. Later contacts drop falling strands, at most one per 0.8 s.
 * After more than _targetTriggerTime seconds the area's collider is removed and the hair sprites
 * step through four cleaner stages. Leaving the area resets the timer.
 */
using UnityEngine;
using DG.Tweening;

public class ToolLevel5Comb : MonoBehaviour {

	[SerializeField]
	protected UnityEngine.Events.UnityEvent _onTriggerDone = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent OnTriggerDone { get { return _onTriggerDone; } }
	private bool _hasTriggerDone;
	/// <summary>
	/// -1 marks no contact yet; any other value is the Time.time of the first contact.
	/// </summary>
	private float _triggerTime = -1;
	public float _targetTriggerTime;
	private bool _isHairCombDone;
	public SpriteRenderer[] _arrayHairFront;
	public SpriteRenderer[] _arrayHairBack;

	private float _hairAreaWidth;
	/// <summary>
	/// Setting this true from outside keeps a timed contact from starting the cleanup.
	/// </summary>
	public bool IsHairCombDone
	{
		get
		{
			return _isHairCombDone;
		}
		set
		{
			_isHairCombDone = value;
		}
	}

	// Use this for initialization
	void Start () {
		_isHairCombDone = false;
		_hasTriggerDone = false;
		_canFallMessy = true;
	}
	
	// Update is called once per frame
	void Update () {
	}

	private void ChangeHair(int index)
	{
		// A stage index must have a previous stage: with five sprites per array, 1 to 4 are valid
		// and anything else is ignored.
		if (index < 1 || index >= _arrayHairFront.Length)
			return;
		
		SpriteRenderer beforeFront = _arrayHairFront [index - 1];
		SpriteRenderer beforeBack = _arrayHairBack [index - 1];
		SpriteRenderer afterFront = _arrayHairFront [index];
		SpriteRenderer afterBack = _arrayHairBack [index];
		Sequence mSequence = DOTween.Sequence ();
		mSequence.AppendCallback (() => {
			AudioManager.Instance.PlaySoundEffect (ResPath.SFX_SHINY, 1f, 0);
			afterFront.enabled = true;
			afterBack.enabled = true;
			// From() animates alpha from 0.8 up to the sprite's own alpha, while the old stage
			// starts fading out 0.3 s later.
			afterFront.DOFade (0.8f, 0.6f).From ();
			afterBack.DOFade (0.8f, 0.6f).From ();
		});
		mSequence.AppendInterval (0.3f);
		mSequence.AppendCallback (() => {			
			beforeFront.DOFade (0f, 0.3f);
			beforeBack.DOFade (0f, 0.3f);
		});
	}

	private void MessyToClean()
	{
		float perTime = 1.2f;
		// Set first so no later contact can start a second cleanup.
		_isHairCombDone = true;
		Sequence mSequence = DOTween.Sequence ();
		mSequence.AppendCallback (() => {
			ChangeHair(1);
		});
		mSequence.AppendInterval (perTime);
		mSequence.AppendCallback (() => {
			ChangeHair(2);
		});
		mSequence.AppendInterval (perTime);
		mSequence.AppendCallback (() => {
			ChangeHair(3);
			// Raised with the third stage, 2.4 s in, before the last stage at 3.6 s.
			OnTriggerDone.Invoke();
		});
		mSequence.AppendInterval (perTime);
		mSequence.AppendCallback (() => {
			ChangeHair(4);
		});
	}

	public void OnHairAreaTrigger(CollisionTriggerTool tool)
	{
		if (!tool.CurrentCollider) 
			return;
		if (!tool.CurrentCollider.gameObject.activeSelf)
			return;
		GameObject hairArea = tool.CurrentCollider.gameObject;
		if (hairArea.tag != "MessyHair")
			return;
		// -1 means the comb is not in the hair area; the first contact only starts the timer and
		// records the area's width.
		if (_triggerTime == -1) {
			_triggerTime = Time.time;
			_hairAreaWidth = hairArea.GetComponent<BoxCollider2D> ().size.x;
		} else {
			ShowHairFall (hairArea.transform);
			
			if (!_isHairCombDone && !_hasTriggerDone) {
				// Elapsed time counts from the first contact: with a target of 2 and first contact
				// at 10 s, a contact after 12 s triggers.
				if (Time.time - _triggerTime > _targetTriggerTime) {
					DestroyImmediate (hairArea.GetComponent<BoxCollider2D> (), true);
					_hasTriggerDone = true;
					MessyToClean ();
				}
			}
		}
	}
	private bool _canFallMessy = true;
	private void ShowHairFall(Transform hair)
	{
		if (!_canFallMessy) {
			return;
		}
		_canFallMessy = false;
		var messy = Instantiate (Resources.Load<Transform> ("Level1/MessyHairFall"));
		// Strands spread around the area's centre by its width, set on first contact.
		float halfWidth = _hairAreaWidth / 2;
		messy.SetParent (hair);
		// A width of 4 gives halfWidth 2 and an x from -1 to 1.
		messy.localPosition = new Vector3 (UnityEngine.Random.Range (0, halfWidth) - halfWidth / 2, 0, 0);
		float scale = UnityEngine.Random.Range (0.4f, 1f);
		messy.localScale = new Vector3(scale, scale, 1);
		float duration = 3f;
		Sequence mSequence = DOTween.Sequence ();
		mSequence.Append (messy.DOLocalMoveY(-5, duration));
		mSequence.Join(messy.GetComponent<SpriteRenderer>().DOFade(0.1f, duration).SetEase(Ease.OutSine));
		mSequence.Join(messy.DOLocalRotate(new Vector3(0, 0, 82), duration, RotateMode.Fast));
		mSequence.AppendCallback (()=>{
			DestroyImmediate(messy.gameObject, true);
		});
		// Runs apart from the 3 s fall, so the next strand may start 0.8 s after this one.
		Sequence mseqDelay = DOTween.Sequence ();
		mseqDelay.AppendInterval (0.8f);
		mseqDelay.AppendCallback (()=>{
			_canFallMessy = true;
		});
	}

	public void OnHairAreaOutTrigger()
	{
		_triggerTime = -1;
		_hasTriggerDone = false;
	}
}
