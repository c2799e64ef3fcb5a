/*
 * Plays a voice-over clip when a Spine animation event matches a configured name, and raises
 * callbacks around it. HandleEvent, which subclasses subscribe to the skeleton's events, only
 * records the matched clip and name. Update then invokes the event callback, plays the clip
 * through AudioManager and counts elapsed time against its length. When the clip ends,
 * DoVOFinishAction may pause the animation and arms the finish callback for a later unpaused
 * frame.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class BaseSpineEventHandler : MonoBehaviour {
	[Header("Match Event And VO")]
	[SpineEvent]
	public string[] _arrayEventName;
	public AudioClip[] _arrayVO;
	private bool _hasTriggerEventCallback;
	private bool _hasTriggerBeforeEventVOFinishCallback;
	private bool _hasTriggerEventVOFinishCallback;
	private string _lastEventName;
	private string _nextEventName;
	private AudioClip _nextVO;
	private float _voLength;
	private float _voElapsedTime;
	private bool _isPauseAnim;

	[Header("Event Callback")]
	[SerializeField]
	protected CallbackType.UnityEventS _onEventCallback = new CallbackType.UnityEventS();
	public CallbackType.UnityEventS OnEventCallback {
		get { 
			return _onEventCallback; 
		}
	}

	[SerializeField]
	protected CallbackType.UnityEventS _onEventVOFinishCallback = new CallbackType.UnityEventS();
	public CallbackType.UnityEventS OnEventVOFinishCallback {
		get { 
			return _onEventVOFinishCallback; 
		}
	}

	[SerializeField]
	protected CallbackType.UnityEventS _onTriggerPauseCallback = new CallbackType.UnityEventS();
	public CallbackType.UnityEventS OnTriggerPauseCallback {
		get { 
			return _onTriggerPauseCallback; 
		}
	}

	public bool _isAutoPauseInTalk = true;

	public bool IsAnimPaused {
		get {
			return _isPauseAnim;
		}
	}

	protected virtual void Awake() {

	}

	protected virtual void Start() {

	}

	protected virtual void Update() {
		if (_isPauseAnim) {
			return;
		}

		// Checked before a new event so the previous event's finish callback is raised first.
		if (_hasTriggerEventVOFinishCallback) {
			_hasTriggerEventVOFinishCallback = false;
			OnEventVOFinishCallback.Invoke (_lastEventName);
		}

		if (_hasTriggerEventCallback) {
			_hasTriggerEventCallback = false;
			OnEventCallback.Invoke (_nextEventName);
			_voLength = _nextVO.length;
			_voElapsedTime = 0;
			AudioManager.Instance.PlaySoundEffect (_nextVO);
			_hasTriggerBeforeEventVOFinishCallback = true;
			_lastEventName = _nextEventName;
			// Returning here makes the countdown start on the next frame.
			return;
		}

		if (_hasTriggerBeforeEventVOFinishCallback) {
			// A zero-length clip is never counted down; this state lasts until the next match
			// calls DoVOFinishAction.
			if (_voLength <= 0) {
				return;
			}
			if (_voElapsedTime < _voLength) {
				_voElapsedTime += Time.deltaTime;
				return;
			}
			DoVOFinishAction ();
			return;
		}
	}

	private void DoVOFinishAction() {
		_voElapsedTime = 0;
		_voLength = 0f;
		// With auto pause, Update returns early while paused, so the finish callback set below
		// fires only after ResumeAnim.
		if (_isAutoPauseInTalk) {
			PauseAnim ();
			OnTriggerPauseCallback.Invoke (_lastEventName);
		}
		_hasTriggerBeforeEventVOFinishCallback = false;
		_hasTriggerEventVOFinishCallback = true;
	}

	protected virtual void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e) {
		for (int i = 0; i < _arrayEventName.Length; i++) {
			string eventName = _arrayEventName [i];
			if (string.IsNullOrEmpty (eventName)) {
				continue;
			}
			if (eventName != e.Data.Name) {
				continue;
			}
			if (i >= _arrayVO.Length) {
				continue;
			}
			AudioClip audioClip = _arrayVO [i];
			if (null == audioClip) {
				continue;
			}

			// A match during a running clip ends that clip's state first, so its finish callback
			// is still queued.
			if (_hasTriggerBeforeEventVOFinishCallback) {
				DoVOFinishAction ();
			}

			_hasTriggerEventCallback = true;
			_nextVO = audioClip;
			_nextEventName = e.Data.Name;
			// Only the first matching slot is used.
			break;
		}
	}

	public virtual void PauseAnim() {
		_isPauseAnim = true;
	}

	public virtual void ResumeAnim() {
		_isPauseAnim = false;
	}
}
