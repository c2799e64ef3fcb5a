/*
 * Runs a two-phase window-cleaning tool. In the first phase, each touch on a WaterWindow spot
 * fades it in one step. Once CheckWaterDone finds the water sprite opaque, WaterDone swaps the
 * dragged tool for the mop, and touches then fade WaterWindow and DirtWindow spots out. A spot's
 * collider is off while its fade runs, and each fully cleared spot loses its collider and counts
 * toward _totalDirt, which ends in OnTriggerDone. The tip methods bob or remove the hint sprites
 * under the spots.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

using Color = UnityEngine.Color;

public class ToolClean : MonoBehaviour {
	[SerializeField]
	protected UnityEvent _onTriggerDone = new UnityEvent();
	public UnityEvent OnTriggerDone
	{
		get
		{
			return _onTriggerDone;
		}
	}

	public AudioClip _doneVO;
	public SpriteRenderer _water;
	public RectTransform _toolBottle;
	public RectTransform _toolMop;
	[Space]
	public int _totalDirt;
	private int _doneCount = 0;
	/// <summary>
	/// Flips touches from fading in to fading out, and makes CheckWaterDone run WaterDone only
	/// once.
	/// </summary>
	private bool _isWaterDone = false;
	public CollisionTriggerTool _tool;
	[Space]
	public AudioClip _bottleEffect;
	public AudioClip _mopEffect;
	public AudioClip _waterShakeEffect;

	private Sequence _waterSeq;
	private Tweener _mopTipTweener = null;

	private CollisionTriggerTool _tipTool = null;

	void Start () {
		_water.enabled = true;
		Color t_color = _water.color;
		_water.color = new Color (t_color.r, t_color.g, t_color.b, 0.0f);
		if (null != _tool) {
			_tool._soundDragging = _bottleEffect;
		}
	}

	public void StopMopTipAnim () {
		_mopTipTweener.Kill (false);
		_mopTipTweener = null;
	}

	public void WaterDone () {
		UGUIDrag drag = transform.GetComponent<UGUIDrag> ();
		Sequence t_seq = DOTween.Sequence ();
		// After 0.8 s the current drag target shrinks to 0.2 in 0.1 s and is swapped for the mop,
		// which grows in with OutBack; 0.2 s later the mop starts pulsing.
		t_seq.AppendInterval (0.8f);
		t_seq.Append(drag._dragTarget.DOScale (0.2f, 0.1f));
		t_seq.AppendCallback (()=>{
			drag._dragTarget.gameObject.SetActive(false);
			_toolMop.gameObject.SetActive(true);
			// Points the drag, its trigger position and the trigger's default image at the mop, so
			// later drags act as the mop.
			drag._dragTarget = _toolMop;
			drag._triggerPosition = _toolMop.Find("TriggerPos");
			CollisionTriggerTool t_trigger = transform.GetComponent<CollisionTriggerTool>();
			t_trigger._imageDefault = _toolMop.GetComponent<UnityEngine.UI.Image>();
			_isWaterDone = true;
			if (null != _tool) {
				_tool._soundDragging = _mopEffect;
			}
			_waterSeq.Kill(false);
		});
		t_seq.Append(_toolMop.DOScale (0.2f, 0.2f).From().SetEase(Ease.OutBack));
		t_seq.AppendInterval (0.2f);
		t_seq.AppendCallback (()=>{
			// Pulses 0.2 above the current scale, e.g. from 1 to 1.2 and back every 0.3 s, until
			// StopMopTipAnim kills it.
			float t_scale = drag._dragTarget.localScale.x + 0.2f;
			_mopTipTweener = drag._dragTarget.DOScale (t_scale, 0.3f).SetLoops(-1, LoopType.Yoyo);
		});

		// Waits 2 s, sinks the water 0.08 in 0.8 s relative to where it is, plays the shake sound,
		// then yoyos forever; it is kept in _waterSeq so it can be killed.
		Sequence t_seqWater = DOTween.Sequence ();
		t_seqWater.AppendInterval (2f);
		t_seqWater.Append (_water.transform.DOLocalMoveY (-0.08f, 0.8f).SetRelative ());
		t_seqWater.AppendCallback (()=>{
			AudioManager.Instance.PlaySoundEffect(_waterShakeEffect);
		});
		t_seqWater.SetLoops (-1, LoopType.Yoyo);
		_waterSeq = t_seqWater;
	}

	public void CheckWaterDone () {
		if (_isWaterDone) {
			return;
		}
		float t_alpha = _water.color.a;
		if (1f > t_alpha) {
			return;
		}
		WaterDone ();
	}

	public void OnDirtTrigger (CollisionTriggerTool tool) {
		if (!tool.CurrentCollider) {
			return;
		}
		GameObject t_viewSpot = tool.CurrentCollider.gameObject;
		BoxCollider2D t_collider = t_viewSpot.GetComponent<BoxCollider2D> ();
		// WaterWindow spots react in both phases; disabling the collider first makes one touch
		// count as one step.
		if (t_viewSpot.tag == "WaterWindow") {
			if (t_collider.enabled) {
				t_collider.enabled = false;
				if (_isWaterDone) {
					FadeOutEffect (t_viewSpot.GetComponent<SpriteRenderer> ());
				} else {
					FadeInEffect (t_viewSpot.GetComponent<SpriteRenderer> ());
				}
			}
			return;
		}
		// Other spots are ignored until the mop is out.
		if (!_isWaterDone) {
			return;
		}
		RemoveTip (t_collider);
		if (t_viewSpot.tag == "DirtWindow") {
			if (t_collider.enabled) {
				t_collider.enabled = false;
				FadeOutEffect (t_viewSpot.GetComponent<SpriteRenderer> ());
			}
			return;
		}
	}

	private void FadeInEffect (SpriteRenderer spriteRenderer) {
		float t_fromAlpha = spriteRenderer.color.a;
		if (1f == t_fromAlpha) {
			// Opaque already: the touch changes nothing, so the collider goes straight back on.
			spriteRenderer.GetComponent<BoxCollider2D>().enabled = true;
			return;
		}
		// Steps of 0.2 jump to full once past 0.5: 0 → 0.2 → 0.4 → 1, so three touches.
		float t_toAlpha = t_fromAlpha + 0.2f;
		if (t_toAlpha > 0.5f) {
			t_toAlpha = 1f;
		}
		// The collider comes back on at full opacity too, so the mop can wipe the window later.
		spriteRenderer.DOFade (t_toAlpha, 0.4f).OnComplete (()=>{
			spriteRenderer.GetComponent<BoxCollider2D>().enabled = true;
		});
	}

	private void FadeOutEffect (SpriteRenderer spriteRenderer) {
		float t_fromAlpha = spriteRenderer.color.a;
		if (0f == t_fromAlpha) {
			return;
		}
		// The mirror image of the fade in: 1 → 0.8 → 0.6 → 0, so three touches clear a spot.
		float t_toAlpha = t_fromAlpha - 0.2f;
		if (t_toAlpha < 0.5f) {
			t_toAlpha = 0f;
		}
		spriteRenderer.DOFade (t_toAlpha, 0.4f).OnComplete (()=>{
			if (0f == t_toAlpha) {
				// With its collider gone the spot never triggers again, so it counts only once.
				DestroyImmediate(spriteRenderer.GetComponent<BoxCollider2D>(), true);
				_doneCount ++;
				if (_doneCount == _totalDirt) {
					_waterSeq.Kill(false);
					if (null != _doneVO) {
						AudioManager.Instance.PlaySoundEffect(_doneVO);
					}
					OnTriggerDone.Invoke ();
				}
			} else {
				spriteRenderer.GetComponent<BoxCollider2D>().enabled = true;
			}
		});
	}

	public void ShowTargetTip (CollisionTriggerTool tool) {
		_tipTool = tool;
		SetTargetTipVisible (true);
	}

	public void HideTargetTip () {
		SetTargetTipVisible (false);
	}

	/// <summary>
	/// Shows or hides the Tip child of every collider the stored tool holds; does nothing until
	/// ShowTargetTip has stored a tool.
	/// </summary>
	private void SetTargetTipVisible (bool isShow) {
		if (null == _tipTool) {
			return;
		}
		List<Collider2D> t_listViewSpot = _tipTool._colliders;
		for (int i = 0 ; i < t_listViewSpot.Count ; i ++) {
			Collider2D t_viewSpot = t_listViewSpot[i];
			if (null == t_viewSpot) {
				continue;
			}
			Transform t_tip = t_viewSpot.transform.Find("Tip");
			if (null == t_tip) {
				continue;
			}
			// Back to its rest position first, so the next relative loop starts from there.
			t_tip.DORewind();
			t_tip.DOKill();
			if (isShow)
			{
				t_tip.DOLocalMove(new Vector3(0.3f, 0.5f, 0f), 0.5f).SetRelative().SetLoops(-1, LoopType.Yoyo);
			}
			SpriteRenderer t_render = t_tip.GetComponent<SpriteRenderer>();
			t_render.enabled = isShow;
		}
	}

	private void RemoveTip (Collider2D collider) {
		if (null == collider) {
			return;
		}
		Transform t_tip = collider.transform.Find ("Tip");
		if (null == t_tip) {
			return;
		}
		DestroyImmediate (t_tip.gameObject, true);
	}
}
