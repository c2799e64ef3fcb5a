/*
 * Plays the level's opening comic and closing scene as DOTween sequences over UI panels, with
 * sound effects, voice lines and a Spine character. PlayComic slides four panels in, then shows
 * three speech lines in a bubble while revealing a pulsing skip button. It keeps the running
 * sequence, the caller's callback and the current voice GUID in fields that SkipComic reads.
 * SkipComic kills that sequence and stops the voice. It fades a full-screen block in, destroys the
 * comic, fades back out, then hides this object and calls back. PlayEnding runs on its own and
 * calls its own callback after about 4.6 seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Level1StoryController : MonoBehaviour
{
	public RectTransform _comic;
	public RectTransform _comic1;
	public RectTransform _comic2;
	public RectTransform _comic3;
	public RectTransform _comic4;
	public RectTransform _btnSkip;
	public Particle2DUGUI _particleBtnSkip;
	public AudioClip _clock;
	public AudioClip _yawn;
	public RectTransform _talk;
	public AudioClip _talk1;
	public AudioClip _talk2;
	public AudioClip _talk3;
	public RectTransform _ending;
	public Spine.Unity.SkeletonGraphic _model;
	public AudioClip _endVO;
	public RectTransform _modelTalk;
	public Image _block;
	/// <summary>
	/// Stored by PlayComic and invoked only by SkipComic; the comic sequence itself never calls it,
	/// so the story hands control back only through a skip.
	/// </summary>
	private CallbackType.CallbackV _comicCallback;
	/// <summary>
	/// Set by PlayComic and cleared only by the first SkipComic; it is not cleared when the
	/// sequence ends on its own, so skipping still works after the last line.
	/// </summary>
	private Sequence _comicSeq;
	/// <summary>
	/// GUID returned by AudioManager.PlayMusic for the voice line now playing; SkipComic stops the
	/// music by this value.
	/// </summary>
	private string _currentVOID;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void PlayComic(CallbackType.CallbackV callback = null)
	{
		_comicCallback = callback;
		_comic.gameObject.SetActive(true);
		// The block starts enabled but fully transparent; SkipComic fades it to opaque to hide the
		// comic while it is destroyed.
		_block.enabled = true;
		_block.color = new Color(1f, 1f, 1f, 0f);
		_talk.gameObject.SetActive(true);
		// The bubble starts at zero scale and pops open for each line with OutBack, then closes
		// with InBack.
		_talk.localScale = Vector3.zero;
		Sequence sequence = DOTween.Sequence();
		_comicSeq = sequence;
		sequence.AppendCallback(delegate
		{
			AudioManager.Instance.PlaySoundEffect(_clock, 1f, 0f);
		});
		// From makes each panel tween from the given anchored coordinate back to its layout
		// position, so the panels slide in. Panel tweens plus pauses take 2+1+0.5+1+1+0.8+1 = 7.3
		// s before the first line.
		sequence.Append(_comic1.DOAnchorPosY(950f, 2f, false).From<Tweener>().OnStart(delegate
		{
			AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER, 1f, 0f);
		}));
		sequence.AppendInterval(1f);
		sequence.Append(_comic2.DOAnchorPosX(-587f, 0.5f, false).From<Tweener>().OnStart(delegate
		{
			AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER, 1f, 0f);
		}));
		sequence.AppendInterval(1f);
		sequence.AppendCallback(delegate
		{
			AudioManager.Instance.PlaySoundEffect(_yawn, 1f, 0f);
		});
		sequence.Append(_comic3.DOAnchorPosX(681f, 1f, false).From<Tweener>().OnStart(delegate
		{
			AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER, 1f, 0f);
		}));
		sequence.AppendInterval(0.8f);
		sequence.Append(_comic4.DOAnchorPosY(-972f, 1f, false).From<Tweener>().OnStart(delegate
		{
			AudioManager.Instance.PlaySoundEffect(ResPath.SFX_TOOLBAR_ENTER, 1f, 0f);
		}));
		sequence.AppendCallback(delegate
		{
			_talk.Find("Text 1").GetComponent<Text>().enabled = true;
			_currentVOID = null;
			// Each voice line is played as music so SkipComic can stop it by GUID.
			_currentVOID = AudioManager.Instance.PlayMusic(_talk1, AudioManager.Instance.Volume, false, false);
			_btnSkip.gameObject.SetActive(true);
			_btnSkip.localScale = Vector3.one;
			// Infinite yoyo pulse between scale 1 and 1.2; it is a separate tween, not part of the
			// comic sequence, so killing that sequence does not stop it.
			_btnSkip.DOScale(1.2f, 1f).SetLoops(-1, LoopType.Yoyo);
		});
		sequence.Append(_talk.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
		// Each line opens, holds, then closes: 0.5+3.5+0.5 = 4.5 s for the first line and 3.5 s
		// for each later one.
		sequence.AppendInterval(3.5f);
		sequence.Append(_talk.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
		sequence.AppendCallback(delegate
		{
			_talk.Find("Text 1").GetComponent<Text>().enabled = false;
			_talk.Find("Text 2").GetComponent<Text>().enabled = true;
			_currentVOID = null;
			_currentVOID = AudioManager.Instance.PlayMusic(_talk2, AudioManager.Instance.Volume, false, false);
		});
		sequence.Append(_talk.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
		sequence.AppendInterval(2.5f);
		sequence.Append(_talk.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
		sequence.AppendCallback(delegate
		{
			// Only one of the three texts is enabled at a time, switched as each line starts.
			_talk.Find("Text 2").GetComponent<Text>().enabled = false;
			_talk.Find("Text 3").GetComponent<Text>().enabled = true;
			_currentVOID = AudioManager.Instance.PlayMusic(_talk3, AudioManager.Instance.Volume, false, false);
		});
		sequence.Append(_talk.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack));
		sequence.AppendInterval(2.5f);
		sequence.Append(_talk.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack));
	}

	public void SkipComic()
	{
		// A second tap during the fade finds the comic already skipped.
		if (_comicSeq == null)
			return;
		if (!string.IsNullOrEmpty(_currentVOID))
		{
			AudioManager.Instance.StopMusicByGUID(_currentVOID);
		}
		if (_comicSeq != null)
		{
			// Kill(false) stops without completing, so any remaining talk callbacks never run.
			_comicSeq.Kill(false);
			_comicSeq = null;
		}
		Sequence sequence = DOTween.Sequence();
		sequence.AppendCallback(delegate
		{
			_particleBtnSkip.Play();
		});
		sequence.AppendInterval(0.3f);
		// The 0.3 s pause lets the particle burst show before the screen fades to opaque over 0.8
		// s.
		sequence.Append(_block.DOFade(1f, 0.8f));
		sequence.AppendCallback(delegate
		{
			// Destroyed while the block is opaque, so the removal is not seen; PlayComic cannot
			// run again afterwards because _comic is null.
			Object.DestroyImmediate(_comic.gameObject, true);
			_comic = null;
		});
		sequence.Append(_block.DOFade(0f, 0.8f));
		sequence.AppendCallback(delegate
		{
			// Deactivates the whole story object before handing control to the caller.
			gameObject.SetActive(false);
			if (_comicCallback != null)
			{
				_comicCallback();
			}
		});
	}

	public void PlayEnding(CallbackType.CallbackV callback = null)
	{
		// Hides a child named Comic if it still exists, as when the ending starts without the
		// comic ever having been skipped.
		if (transform.Find("Comic"))
		{
			transform.Find("Comic").gameObject.SetActive(false);
		}
		_ending.gameObject.SetActive(true);
		_modelTalk.gameObject.SetActive(true);
		_modelTalk.localScale = Vector3.zero;
		Sequence sequence = DOTween.Sequence();
		// Timeline: 0.8 s move, then the voice and a non-looping animation on track 0, a 0.8 s
		// bubble pop and a 3 s hold, then the object is hidden and the callback runs.
		sequence.Append(_model.transform.DOLocalMoveX(300f, 0.8f, false));
		sequence.AppendCallback(delegate
		{
			AudioManager.Instance.PlaySoundEffect(_endVO, 1f, 0f);
			_model.AnimationState.SetAnimation(0, "leve1_7", false);
		});
		sequence.Append(_modelTalk.DOScale(Vector3.one, 0.8f).SetEase(Ease.OutBack));
		sequence.AppendInterval(3f);
		sequence.AppendCallback(delegate
		{
			gameObject.SetActive(false);
			if (callback != null)
			{
				callback();
			}
		});
	}
}
