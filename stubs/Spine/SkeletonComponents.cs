// Plain stand-in for spine-unity's SkeletonGraphic, SkeletonRenderer and SkeletonAnimation (no skeleton is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity {
	public class SkeletonGraphic : MaskableGraphic {
		public SkeletonDataAsset skeletonDataAsset;
		public float timeScale = 1f;
		private AnimationState _state;

		public SkeletonDataAsset SkeletonDataAsset {
			get { return skeletonDataAsset; }
		}

		public AnimationState AnimationState {
			get {
				// This stub always returns a state, even with no skeletonDataAsset; spine-unity
				// leaves AnimationState null when the component has no data asset.
				if (_state == null) {
					_state = new AnimationState(() => skeletonDataAsset);
				}
				return _state;
			}
		}

		public virtual void Update () {
			AnimationState.Update(Time.deltaTime * timeScale);
		}
	}

	public class SkeletonRenderer : MonoBehaviour {
		public SkeletonDataAsset skeletonDataAsset;

		public SkeletonDataAsset SkeletonDataAsset {
			get { return skeletonDataAsset; }
		}
	}

	public class SkeletonAnimation : SkeletonRenderer {
		public float timeScale = 1f;
		private AnimationState _state;

		public AnimationState AnimationState {
			get {
				if (_state == null) {
					_state = new AnimationState(() => skeletonDataAsset);
				}
				return _state;
			}
		}

		public virtual void Update () {
			AnimationState.Update(Time.deltaTime * timeScale);
		}
	}
}
