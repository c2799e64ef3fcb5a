/*
 * Opens the puzzle popup when triggered. The prefab loads from Resources and is aimed at _target.
 * Closing it turns that sprite's BoxCollider2D back on, so the spot can be triggered again.
 */
using UnityEngine;

public class ToolDisk : BaseTriggerPopupTool {
	public SpriteRenderer _target;

	void Start () {
	}

	void Update () {
	}

	protected override void ShowPopup (GameObject colliderObj) {
		base.ShowPopup (colliderObj);
		string t_panelName = "Level2PuzzleCanvas";
		Level2PuzzleCanvasController t_panelPrefab = Resources.Load<Level2PuzzleCanvasController> ("Level2/DesignPuzzle/" + t_panelName);
		Level2PuzzleCanvasController t_popup = Instantiate (t_panelPrefab);
		t_popup.name = t_panelName;
		t_popup._target = _target;
		t_popup.CloseCallback = new CallbackType.CallbackB(PopupClose);
	}

	protected override void PopupClose (bool isDone) {
		base.PopupClose (isDone);
		_target.GetComponent<BoxCollider2D> ().enabled = true;
	}
}
