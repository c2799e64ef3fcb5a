/*
 * Runs the zoomed pimple-popping popup. ShowPopup remembers where the mask and model sit, moves
 * them to the touched pimple's PimplePosData targets and flashes the hand sprites. OnClickPimple
 * pops the pimple once, destroys its object and closes the popup. ActionClose returns the mask and
 * model to the remembered spots, then calls PopupClose. When _totalPimples pops are done, the
 * closing plays _voAllDone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToolPimple : BaseTriggerPopupTool {
	public GameObject _amplifier;
	public Transform _mask;
	public SpriteRenderer _hand1;
	public SpriteRenderer _hand2;
	public SpriteRenderer _split;
	public Transform _model;
	public AudioClip _effectPimplePop;
	public AudioClip _voPimplePop;
	public AudioClip _voAllDone;
	public int _totalPimples;
	private int _pimpleDoneCount;
	private Vector3 _markMaskPos;
	private Vector3 _markMaskScale;
	private Vector3 _markModelPos;
	private float _markModelScale;
	private BoxCollider2D _collider;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}


	protected override void ShowPopup(GameObject colliderObj)
	{
		AudioManager.Instance.PlaySoundEffect (ResPath.SFX_POPUP_OPEN);
		base.ShowPopup (colliderObj);	
		_collider = colliderObj.GetComponent<BoxCollider2D> ();
		// OnClickPimple only acts while this collider is enabled, and turns it off on the first
		// click.
		_collider.enabled = true;
		PimplePosData data = colliderObj.transform.GetComponent<PimplePosData> ();
		_markMaskPos = _mask.localPosition;
		_markMaskScale = _mask.localScale;
		_markModelPos = _model.localPosition;
		// Only x is kept, because the restore uses a uniform DOScale.
		_markModelScale = _model.localScale.x;
		Vector3 maskPosition = data._maskPosition;
		float maskScale = data._maskScale;
		Vector3 modelPosition = data._modelPosition;
		float modelScale = data._modelScale;
		_amplifier.SetActive (true);
		_hand1.enabled = false;
		_hand2.enabled = false;
		float duration = 1f;
		Sequence mSequence = DOTween.Sequence ();
		mSequence.Append (_mask.DOLocalMove(maskPosition, duration));
		mSequence.Join (_mask.DOScale (maskScale, duration));
		mSequence.Join (_model.DOLocalMove(modelPosition, duration));
		mSequence.Join (_model.DOScale (modelScale, duration));
		mSequence.AppendInterval (0.1f);
		mSequence.AppendCallback (()=>{
			_hand1.enabled = true;
			_hand2.enabled = false;
		});
		mSequence.AppendInterval (0.2f);
		mSequence.AppendCallback (()=>{
			_hand1.enabled = false;
			_hand2.enabled = true;
		});
		mSequence.AppendInterval (0.2f);
		mSequence.AppendCallback (()=>{
			_hand1.enabled = true;
			_hand2.enabled = false;
		});
	}
	protected override void PopupClose(bool isDone)
	{
		AudioManager.Instance.PlaySoundEffect (ResPath.SFX_POPUP_CLOSE);
		base.PopupClose (isDone);
	}
	private void ActionClose(bool isDone)
	{
		float duration = 0.5f;
		Sequence mSequence = DOTween.Sequence ();
		mSequence.AppendCallback (()=>{
			_hand1.enabled = false;
			_hand2.enabled = false;
			// The mask snaps back at once while the model tweens back over 0.5 s.
			_mask.localPosition = _markMaskPos;
			_mask.localScale = _markMaskScale;
			_amplifier.SetActive (false);
		});
		mSequence.Append (_model.DOLocalMove(_markModelPos, duration));
		mSequence.Join (_model.DOScale (_markModelScale, duration));
		mSequence.AppendCallback (()=>{
			if(isDone)
			{
				AudioManager.Instance.PlaySoundEffect(_voAllDone, 1f, 0);
			}
			// Closing waits for the model's return, so the close sound follows the tween.
			PopupClose(isDone);	
		});
	}
	public void OnClickClose()
	{
		ActionClose(false);
	}
	public void OnClickPimple()
	{
		if (!_collider.enabled)
			return;
		_collider.enabled = false;
		AudioManager.Instance.PlaySoundEffect (_effectPimplePop, 1f, 0);
		AudioManager.Instance.PlaySoundEffect (_voPimplePop, 1f, 0);
		float duration = 0.5f;
		Sequence mSequence = DOTween.Sequence ();
		mSequence.AppendInterval (0.1f);
		mSequence.AppendCallback (()=>{
			_hand1.enabled = false;
			_hand2.enabled = true;
			_split.enabled = true;
		});
		// Scales the splash up from zero, then fades it out over 0.2 s.
		mSequence.Append (_split.transform.DOScale (0f, 0.2f).From ().SetEase(Ease.OutBack));
		mSequence.Append (_split.DOFade (0f, 0.2f));
		mSequence.AppendCallback (()=>{
			Color color = _split.color;
			// Alpha goes back to 1 while the splash is hidden, so the next pop shows it opaque.
			_split.color = new Color (color.r, color.g, color.b, 1f);
			_split.enabled = false;
		});
		mSequence.AppendCallback (()=>{
			// The popped pimple's object is gone, so it cannot open the popup again; _collider
			// stays null until the next ShowPopup.
			DestroyImmediate(_collider.gameObject, true);
			_collider = null;
			_pimpleDoneCount++;
			bool isDone = false;
			// With _totalPimples 3, the third pop closes with isDone true.
			if(_pimpleDoneCount >= _totalPimples)
			{
				isDone = true;
			}
			ActionClose(isDone);
			AudioManager.Instance.PlaySoundEffect (ResPath.SFX_SHINY);
		});
	}
}
