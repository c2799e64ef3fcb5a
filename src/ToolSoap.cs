/*
 * Switches between the foam and mop tools. Once OnFillBubbleDone has been called, UpdateTool shows
 * the mop 0.5 s later; otherwise it shows the foam.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ToolSoap : MonoBehaviour {


	public AudioClip _doneVO;
	public RectTransform _toolFoam;
	public RectTransform _toolMop;
	private bool _isBubbleFillDone;
	private Tweener _mopTipTweener;
	private bool _hasShow;
	[SerializeField]
	protected UnityEngine.Events.UnityEvent _onTriggerDone = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent OnTriggerDone { get { return _onTriggerDone; } }

	// Use this for initialization
	void Start () {
		
	}

	public void OnFillBubbleDone(float percentage)
	{
		_isBubbleFillDone = true;
	}

	public void UpdateTool()
	{
		Sequence mSequence = DOTween.Sequence ();
		mSequence.AppendInterval (0.5f);
		mSequence.AppendCallback (()=>{
			if (_isBubbleFillDone) {
				_toolFoam.gameObject.SetActive (false);
				_toolMop.gameObject.SetActive (true);
				if(!_hasShow)
				{
					_hasShow = true;
					float scale = _toolMop.localScale.x;
					// Pulses the mop endlessly: from scale 1 it goes to 1.2 and back, 0.3 s each
					// way. _hasShow keeps it to one tween.
					_mopTipTweener = _toolMop.DOScale (scale + 0.2f, 0.3f).SetLoops (-1, LoopType.Yoyo);
				}
			} else {
				_toolFoam.gameObject.SetActive (true);
				_toolMop.gameObject.SetActive (false);
			}
		});
	}

	public void OnCleanBubbleDone()
	{
	}

	public void StopMopTipAnim()
	{
		// _hasShow stays true, so later UpdateTool calls do not restart the pulse.
		_mopTipTweener.Kill ();
		_mopTipTweener = null;
	}
}
