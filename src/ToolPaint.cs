/*
 * Opens the paint colour popup when triggered. The prefab loads from Resources and is aimed at
 * _target. Closing it turns the BoxCollider2D on _target back on, so the spot can be triggered
 * again.
 */
using UnityEngine;

public class ToolPaint : BaseTriggerPopupTool {
	public Transform _target;

	void Start () {
	}

	void Update () {
	}

	protected override void ShowPopup (GameObject colliderObj) {
		base.ShowPopup (colliderObj);
		string t_panelName = "Level2PaintCanvas";
		Level2PaintColorCanvasController t_panelPrefab = Resources.Load<Level2PaintColorCanvasController> ("Level2/DesignPaint/" + t_panelName);
		Level2PaintColorCanvasController t_popup = Instantiate (t_panelPrefab);
		t_popup.name = t_panelName;
		t_popup._target = _target;
		t_popup.CloseCallback = new CallbackType.CallbackB(PopupClose);
	}

	protected override void PopupClose (bool isDone) {
		base.PopupClose (isDone);
		_target.GetComponent<BoxCollider2D> ().enabled = true;
	}
}
