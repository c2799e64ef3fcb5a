// Plain stand-in for spine-unity's SkeletonDataAsset, AtlasAsset and [SpineEvent] (data filled by tests, no files read).
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity {
	public class SkeletonDataAsset : Object {
		public AtlasAsset[] atlasAssets = new AtlasAsset[0];

		internal class AnimationData {
			public float duration;
			public Spine.Event[] events;
		}

		private readonly Dictionary<string, AnimationData> _animations = new Dictionary<string, AnimationData>();
		private readonly Dictionary<string, EventData> _eventData = new Dictionary<string, EventData>();

		// Stand-in hook: names an animation with its length and its events (name, time in seconds).
		public void AddAnimation (string name, float duration, params (string name, float time)[] events) {
			List<Spine.Event> list = new List<Spine.Event>();
			foreach ((string name, float time) e in events) {
				EventData data;
				if (!_eventData.TryGetValue(e.name, out data)) {
					data = new EventData(e.name);
					_eventData[e.name] = data;
				}
				list.Add(new Spine.Event(e.time, data));
			}
			list.Sort((a, b) => a.time.CompareTo(b.time));
			_animations[name] = new AnimationData { duration = duration, events = list.ToArray() };
		}

		internal AnimationData FindAnimation (string name) {
			AnimationData anim;
			return name != null && _animations.TryGetValue(name, out anim) ? anim : null;
		}
	}

	public class AtlasAsset : Object {
		public Material[] materials = new Material[0];
	}

	public class SpineEvent : PropertyAttribute {
		public SpineEvent () {
		}
	}
}
