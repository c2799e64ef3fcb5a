/*
 * Runs a yes/no "play again" pop-up. It opens with a scale pop, and each button goes through a
 * two-second click throttle, then Close plays a sound, turns the component off, scales the view
 * out and only then passes the choice to Callback and destroys the object. Callback is called
 * without a check, so it must be set before a button is clicked.
 */
using UnityEngine;
using DG.Tweening;


public class PlayAgainController : MonoBehaviour {
	
	public GameObject _view;
	
	// Click 
	private float _clickTimeGap = 2.0f;
	private float _lastClickTime = -1f;
	
	private CallbackType.CallbackB _callback;
	
	public CallbackType.CallbackB Callback {
		get { return _callback; }
		set { _callback = value; }
	}
	
	void Awake() {
		_view.SetActive(false);
		gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
	}
	
	// Use this for initialization
	void Start () {
		
		_view.SetActive(true);
		AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_OPEN, 1f, 0f);
		
		// Pop in
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(_view.transform.DOScale(new Vector3(0f, 0f, 1f), 0.5f).From().SetEase(Ease.OutBack));
		mySequence.AppendCallback(()=>{
			_view.SetActive(true);
		});
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	private bool CheckIsCanClick() {
		// The first click always passes because _lastClickTime starts at -1. With a click accepted
		// at t = 5, a click at t = 6 is rejected (gap 1 < 2), and one at t = 7.5 passes.
		if (_lastClickTime > 0f && Time.time - _lastClickTime < _clickTimeGap) {
			return false;
		}
		_lastClickTime = Time.time;
		
		if (!this.enabled) {
			return false;
		}
		
		return true;
	}
	
	private void PlaySoundClick() {
		AudioManager.Instance.PlaySoundEffect(ResPath.SFX_BOTTOM_CLICK, 1f, 0f);
	}
	
	private void Close(bool isPlayAgain) {
		AudioManager.Instance.PlaySoundEffect(ResPath.SFX_POPUP_CLOSE, 1f, 0f);
		
		// Turning the component off makes every later CheckIsCanClick return false, so a second
		// button press during the pop-out is ignored.
		this.enabled = false;
		
		// Pop OUT 
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(_view.transform.DOScale(new Vector3(0f, 0f, 1f), 0.5f).SetEase(Ease.InBack));
		mySequence.OnComplete(()=>{
			Callback(isPlayAgain);
			
			Destroy(gameObject);
		});
	}
	
	public void OnClickNo() {
		if (!CheckIsCanClick())	return;
		
		PlaySoundClick();
		
		Close(false);
	}
	
	public void OnClickYes() {
		if (!CheckIsCanClick())	return;
		
		PlaySoundClick();
		
		Close(true);
	}
}
