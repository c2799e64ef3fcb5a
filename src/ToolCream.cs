/*
 * Turns each wrinkle the tool touches into cream. The wrinkle is swapped for a cream sprite at the
 * same spot, and the cream fades out and is destroyed. A counter ends the mission once
 * _totalWrinkle wrinkles are creamed.
 */
using UnityEngine;
using DG.Tweening;

public class ToolCream : MonoBehaviour {

	public AudioClip _doneVO;
	public GameObject _prefabCream;
	public AudioClip _effectCream;
	public int _totalWrinkle;
	private int _currentDoneWrinkle;
	[SerializeField]
	protected UnityEngine.Events.UnityEvent _onMissionDone = new UnityEngine.Events.UnityEvent();
	public UnityEngine.Events.UnityEvent OnMissionDone { get { return _onMissionDone; } }

	private void Start () {
		
	}

	private void Update () {

	}

	public void OnAreaTrigger(CollisionTriggerTool tool)
	{
		if (!tool.CurrentCollider) 
			return;		
		GameObject wrinkle = tool.CurrentCollider.gameObject;
		if (wrinkle.tag != "Wrinkle")
			return;
		GameObject newCream = Instantiate (_prefabCream);
		// Read before SetParent, which keeps world scale by default and would change the local
		// scale; it is put back after.
		Vector3 scale = newCream.transform.localScale;
		newCream.transform.SetParent (wrinkle.transform.parent);
		newCream.transform.localPosition = wrinkle.transform.localPosition;
		newCream.transform.localScale = scale;
		DestroyImmediate (wrinkle.gameObject, true);
		SpriteRenderer creamRenderer = newCream.GetComponent<SpriteRenderer> ();
		Sequence mSequence = DOTween.Sequence ();
		mSequence.AppendCallback (()=>{
			AudioManager.Instance.PlaySoundEffect (_effectCream, 1, 0);
		});
		mSequence.AppendCallback (()=>{
			_currentDoneWrinkle++;
			// Both callbacks run at the sequence's start, so the count and OnMissionDone come at
			// contact, not after the 2 s fade. With _totalWrinkle 3, the third wrinkle fires it.
			if(_currentDoneWrinkle >= _totalWrinkle)
			{
				if(null != _doneVO)
				{
					AudioManager.Instance.PlaySoundEffect (_doneVO, 1, 0);
				}
				OnMissionDone.Invoke();
			}
		});
		mSequence.Append (creamRenderer.DOFade (0f, 2f).SetEase(Ease.Linear));
		mSequence.OnComplete (() => {
			DestroyImmediate(newCream, true);
			AudioManager.Instance.PlaySoundEffect (ResPath.SFX_SHINY);
		});
	}
}
