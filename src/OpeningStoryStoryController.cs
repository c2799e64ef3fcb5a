/*
 * Plays a three-panel opening comic. PlayComic starts panel 1, and each panel method builds one
 * DOTween sequence, stored in _comicSeq, that shows a speech bubble while a voice clip plays and
 * hides it when the clip's length has passed. Panels never advance on their own; each call to
 * DoNextComic stops the current sequence and voice and moves one panel on, and a call on panel 3
 * raises OnComicDone. PlayComic has to run before the first DoNextComic.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class OpeningStoryStoryController : MonoBehaviour {
	
	public RectTransform _comicView;
	
	[SerializeField]
	protected UnityEvent _onComicDone = new UnityEvent();
	public UnityEvent OnComicDone {
		get { return _onComicDone; }
	}
	
	public AudioClip _effectCheer;
	public AudioClip _effectApplause;
	
	public RectTransform _comic1;
	public RectTransform _talk1;
	public AudioClip _vo1;
	
	public RectTransform _comic2;
	public RectTransform _talk2;
	public AudioClip _vo2;
	
	public RectTransform _comic3;
	public RectTransform _talk3;
	public AudioClip _vo3;
	
	public RectTransform _btnSkip;
	public Particle2DUGUI _particleBtnSkip;
	
	private Sequence _comicSeq;
	
	/// <summary>
	/// Set to 1, 2 or 3 at the start of each panel method; DoNextComic reads it to pick the next
	/// step, and while it is still 0 it advances nothing.
	/// </summary>
	private int _currentComicIndex;
	
	/// <summary>
	/// Id returned by PlayMusic for the voice clip now playing, kept so DoNextComic can stop that
	/// clip; it stays null until the first voice starts.
	/// </summary>
	private string _currentVOID;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void PlayComic() {
		PlayComic1();
	}
	
	private void PlayComic1() {
		_currentComicIndex = 1;
		
		// Clip lengths are read up front so the intervals below wait exactly as long as the clips,
		// e.g. the voice starts only after the whole cheer has played.
		float vo1Time = _vo1.length;
		float cheerTime = _effectCheer.length;
		
		Sequence mySequence = DOTween.Sequence();
		
		mySequence.AppendCallback(()=>{
			// Play cheer
			AudioManager.Instance.PlaySoundEffect(_effectCheer, 1f, 0f);
		});
		
		mySequence.AppendInterval(cheerTime);
		
		mySequence.AppendCallback(()=>{
			// The skip button appears only once the cheer has ended; its pulse between scale 1 and
			// 1.2 loops forever (-1) and is never killed here.
			_btnSkip.GetComponent<Image>().enabled = true;
			_btnSkip.localScale = Vector3.one;
			_btnSkip.DOScale(1.2f, 1f).SetLoops(-1, LoopType.Yoyo);
			
			// Play vo1
			_currentVOID = AudioManager.Instance.PlayMusic(_vo1, AudioManager.Instance.Volume, false, false);
			
			ShowText(_talk1);
		});
		
		// Wait vo
		mySequence.AppendInterval(vo1Time);
		
		// After the voice length the bubble is hidden and the sequence ends, so the comic waits on
		// this panel for DoNextComic.
		mySequence.AppendCallback(()=>{
			HideText(_talk1);
		});
		
		_comicSeq = mySequence;
	}
	
	/// <summary>
	/// The comic strip slides left by 768 units per panel: -768 shows panel 2, and -1536 shows
	/// panel 3.
	/// </summary>
	private void PlayComic2() {
		_currentComicIndex = 2;
		
		float vo2Time = _vo2.length;
		
		Sequence mySequence = DOTween.Sequence();
		
		// Move comic to comic2
		mySequence.Append(_comicView.DOAnchorPosX(-768f, 0.5f));
		
		// play vo 2
		mySequence.AppendCallback(()=>{
			// Play vo2
			_currentVOID = AudioManager.Instance.PlayMusic(_vo2, AudioManager.Instance.Volume, false, false);
			
			ShowText(_talk2);
		});
		
		// wait vo
		mySequence.AppendInterval(vo2Time);
		
		mySequence.AppendCallback(()=>{
			HideText(_talk2);
		});
		
		_comicSeq = mySequence;
	}
	
	private void PlayComic3() {
		
		float cheerTime = _effectApplause.length;
		
		_currentComicIndex = 3;
		
		float vo3Time = _vo3.length;
		
		Sequence mySequence = DOTween.Sequence();
		
		// Move comic to comic3
		mySequence.Append(_comicView.DOAnchorPosX(-1536f, 0.5f));
		
		// play vo 3
		mySequence.AppendCallback(()=>{
			// Play vo3
			_currentVOID = AudioManager.Instance.PlayMusic(_vo3, AudioManager.Instance.Volume, false, false);
			
			ShowText(_talk3);
		});
		
		// wait vo
		mySequence.AppendInterval(vo3Time - 0.2f);
		
		// play cheer
		mySequence.AppendCallback(()=>{
			// Applause starts 0.2 s before the third voice clip ends, so the two overlap, and the
			// bubble stays up until the applause has played through.
			AudioManager.Instance.PlaySoundEffect(_effectApplause, 1f, 0f);
		});
		
		// wait cheer
		mySequence.AppendInterval(cheerTime);
		
		// end
		mySequence.AppendCallback(()=>{
			HideText(_talk3);
		});
		
		_comicSeq = mySequence;
	}
	
	private void HideText(RectTransform bg) {
		// Kills any show tween still running on the bubble and sets its scale to zero, so it
		// vanishes at once.
		bg.DOKill();
		bg.localScale = Vector3.zero;
		
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(bg.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
	}
	
	private void ShowText(RectTransform bg) {
		bg.gameObject.SetActive(true);
		// Killing earlier tweens first stops an unfinished show or hide from fighting this one;
		// the bubble then grows from 0 to 1 in 0.5 s with an OutBack overshoot.
		bg.DOKill();
		bg.localScale = Vector3.zero;
		
		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(bg.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
	}
	
	public void DoNextComic() {
		// Killing the panel sequence drops its pending callbacks, so a skipped panel's hide and
		// applause steps never fire.
		_comicSeq.Kill();
		
		// Stop vo
		if (!String.IsNullOrEmpty(_currentVOID)) {
			AudioManager.Instance.StopMusicByGUID(_currentVOID);
		}

		_particleBtnSkip.Play();
		
		// Jump next
		if (_currentComicIndex == 1) {
			PlayComic2();	
		} else if (_currentComicIndex == 2) {
			PlayComic3();
		} else if (_currentComicIndex == 3) {
			OnComicDone.Invoke();
		}
	}
}
