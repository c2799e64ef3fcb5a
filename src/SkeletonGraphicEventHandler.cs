/*
 * Connects the base voice-over handler to a SkeletonGraphic: Awake subscribes HandleEvent to its
 * AnimationState events, and pausing or resuming sets timeScale to 0 or 1.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

[RequireComponent(typeof(SkeletonGraphic))]
public class SkeletonGraphicEventHandler : BaseSpineEventHandler {
	private SkeletonGraphic _skeletonGraphic;
	protected override void Awake () {
		base.Awake ();
		_skeletonGraphic = transform.GetComponent<SkeletonGraphic>();
		_skeletonGraphic.AnimationState.Event += HandleEvent;
	}

	protected override void Start () {
		base.Start ();
	}

	protected override void Update () {
		base.Update ();
	}

	protected override void HandleEvent (TrackEntry trackEntry, global::Spine.Event e)
	{
		base.HandleEvent (trackEntry, e);
	}


	public override void PauseAnim() {
		_skeletonGraphic.timeScale = 0;
		base.PauseAnim ();
	}

	public override void ResumeAnim() {
		// Resume always sets 1 rather than any earlier scale.
		_skeletonGraphic.timeScale = 1;
		base.ResumeAnim ();
	}
}
