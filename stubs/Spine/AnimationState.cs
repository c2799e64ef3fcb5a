// Plain stand-in for the Spine runtime's AnimationState, TrackEntry, Event and EventData (no skeleton is posed).
using System.Collections.Generic;
using Spine.Unity;

namespace Spine {
	public class AnimationState {
		public delegate void TrackEntryDelegate (TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate (TrackEntry trackEntry, Event e);

		public event TrackEntryDelegate Complete;
		public event TrackEntryEventDelegate Event;

		private readonly System.Func<SkeletonDataAsset> _data;
		private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

		internal AnimationState (System.Func<SkeletonDataAsset> data) {
			_data = data;
		}

		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			// An animation the data does not name lasts 1 s and has no events.
			SkeletonDataAsset data = _data();
			SkeletonDataAsset.AnimationData anim = data == null ? null : data.FindAnimation(animationName);
			// The Spine runtime throws an ArgumentException instead when the skeleton data has no
			// animation of that name.
			float duration = anim == null ? 1f : anim.duration;
			Event[] events = anim == null ? new Event[0] : anim.events;
			return SetEntry(new TrackEntry(this, trackIndex, loop, duration, events));
		}

		public TrackEntry SetEmptyAnimation (int trackIndex, float mixDuration) {
			// The empty animation lasts 0 s, so it completes on the next update (no mixing here).
			return SetEntry(new TrackEntry(this, trackIndex, false, 0f, new Event[0]));
		}

		private TrackEntry SetEntry (TrackEntry entry) {
			while (_tracks.Count <= entry.trackIndex) {
				_tracks.Add(null);
			}
			_tracks[entry.trackIndex] = entry;
			return entry;
		}

		internal bool IsCurrent (TrackEntry entry) {
			return entry.trackIndex < _tracks.Count && _tracks[entry.trackIndex] == entry;
		}

		// Advances every track; events and Complete go out as the track time passes them.
		internal void Update (float delta) {
			int count = _tracks.Count;
			for (int i = 0; i < count; i++) {
				TrackEntry entry = _tracks[i];
				if (entry != null) {
					entry.Advance(delta);
				}
			}
		}

		internal void OnComplete (TrackEntry entry) {
			foreach (System.Delegate d in entry.CompleteListeners()) {
				Call(() => ((TrackEntryDelegate)d)(entry));
			}
			if (Complete != null) {
				foreach (System.Delegate d in Complete.GetInvocationList()) {
					Call(() => ((TrackEntryDelegate)d)(entry));
				}
			}
		}

		internal void OnEvent (TrackEntry entry, Event e) {
			if (Event != null) {
				foreach (System.Delegate d in Event.GetInvocationList()) {
					Call(() => ((TrackEntryEventDelegate)d)(entry, e));
				}
			}
		}

		private static void Call (System.Action listener) {
			// Listener exceptions are logged and swallowed here, so the remaining listeners still
			// run; the Spine runtime does not catch them.
			try {
				listener();
			} catch (System.Exception ex) {
				UnityEngine.Debug.LogException(ex);
			}
		}
	}

	public class TrackEntry {
		public event AnimationState.TrackEntryDelegate Complete;

		internal readonly int trackIndex;
		private readonly AnimationState _state;
		private readonly bool _loop;
		private readonly float _duration;
		private readonly Event[] _events;
		private bool _started;
		private bool _completed;
		private float _loopTime;

		internal TrackEntry (AnimationState state, int trackIndex, bool loop, float duration, Event[] events) {
			_state = state;
			this.trackIndex = trackIndex;
			_loop = loop;
			_duration = duration;
			_events = events;
		}

		internal System.Delegate[] CompleteListeners () {
			return Complete == null ? new System.Delegate[0] : Complete.GetInvocationList();
		}

		internal void Advance (float delta) {
			// An event fires when from < time <= to; from is -1 at the start of each loop so time 0 fires too.
			float from = _started ? _loopTime : -1f;
			float to = System.Math.Max(from, 0f) + delta;
			_started = true;
			while (true) {
				float end = System.Math.Min(to, _duration);
				for (int i = 0; i < _events.Length; i++) {
					if (_events[i].time > from && _events[i].time <= end) {
						_state.OnEvent(this, _events[i]);
						if (!_state.IsCurrent(this)) {
							return;
						}
					}
				}
				if (to < _duration || (!_loop && _completed)) {
					_loopTime = end;
					return;
				}
				_loopTime = _duration;
				_completed = true;
				_state.OnComplete(this);
				if (!_loop || !_state.IsCurrent(this) || _duration <= 0f) {
					_loopTime = _loop ? 0f : _duration;
					return;
				}
				to -= _duration;
				from = -1f;
			}
		}
	}

	public class EventData {
		public string Name { get; private set; }

		internal EventData (string name) {
			Name = name;
		}
	}

	public class Event {
		public EventData Data { get; private set; }
		internal readonly float time;

		internal Event (float time, EventData data) {
			this.time = time;
			Data = data;
		}
	}
}
