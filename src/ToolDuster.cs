/*
 * Wipes DirtWall spots with a duster. Each touch fades a spot down one step while the dragged
 * image flips through two frames of _states. A spot's collider is off during its fade. A cleared
 * spot loses its collider, and when the cleared spots reach _totalDirt, OnTriggerDone fires. The
 * tip methods bob or remove the hint sprites under the spots.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class ToolDuster : MonoBehaviour {
	[SerializeField]
	protected UnityEvent _onTriggerDone = new UnityEvent();
	public UnityEvent OnTriggerDone
	{
		get
		{
			return _onTriggerDone;
		}
	}

	[Space]
	public int _totalDirt;
	/// <summary>
	/// Grows by 2 for each cleared spot, so it also indexes the _states frames; halved, it is the
	/// count of cleared spots.
	/// </summary>
	private int _doneCount = 0;
	[Space]
	public Sprite[] _states;

	private CollisionTriggerTool _tipTool = null;

	public void OnDirtTrigger (CollisionTriggerTool tool) {
		if (!tool.CurrentCollider) {
			return;
		}
		GameObject t_viewSpot = tool.CurrentCollider.gameObject;
		BoxCollider2D t_collider = t_viewSpot.GetComponent<BoxCollider2D> ();
		if (t_viewSpot.tag != "DirtWall") {
			return;
		}
		// Disabling the collider first keeps one touch to one step until the fade turns it back
		// on.
		if (t_collider.enabled) {
			t_collider.enabled = false;
			FadeEffect (t_viewSpot.GetComponent<SpriteRenderer> ());
		}
		return;
	}

	private void FadeEffect (SpriteRenderer spriteRenderer) {
		float t_fromAlpha = spriteRenderer.color.a;
		if (0f == t_fromAlpha) {
			return;
		}
		RemoveTip (spriteRenderer.GetComponent<BoxCollider2D>());
		// 1 → 0.8 → 0.6 → 0: the third touch clears the spot.
		float t_toAlpha = t_fromAlpha - 0.2f;
		if (t_toAlpha < 0.5f) {
			t_toAlpha = 0f;
		}
		// Example: with 5 states and nothing cleared, the image shows states[1] then states[2],
		// 0.2 s apart. After one clear it shows states[3] and states[4]. After two clears, 4 < 5
		// fails and the frames stop changing.
		if (_doneCount + 2 < _states.Length) {
			int t_stateIndex1 = _doneCount + 1;
			Sequence t_seq = DOTween.Sequence ();
			t_seq.AppendInterval (0.2f);
			t_seq.AppendCallback (()=>{
				transform.GetComponent <UGUIDrag> ()._dragTarget.GetComponent<UnityEngine.UI.Image> ().sprite = _states[t_stateIndex1];
			});
			int t_stateIndex2 = _doneCount + 2;
			t_seq.AppendInterval (0.2f);
			t_seq.AppendCallback (()=>{
				transform.GetComponent <UGUIDrag> ()._dragTarget.GetComponent<UnityEngine.UI.Image> ().sprite = _states[t_stateIndex2];
			});
		}
		spriteRenderer.DOFade (t_toAlpha, 0.4f).OnComplete (()=>{
			if (0f == t_toAlpha) {
				DestroyImmediate(spriteRenderer.GetComponent<BoxCollider2D>(), true);
				_doneCount += 2;
				// Each cleared spot adds 2, so dividing by 2 compares the spot count; exact
				// equality fires the event once.
				if (_doneCount / 2 == _totalDirt) {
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
