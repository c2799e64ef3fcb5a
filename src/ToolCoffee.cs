/*
 * Opens the coffee design popup when triggered. The prefab loads from Resources and its _target is
 * set to _cup. Closing the popup turns the BoxCollider2D on _target back on, so the spot can be
 * triggered again.
 */
using UnityEngine;

public class ToolCoffee : BaseTriggerPopupTool {
	public Transform _target;
	public SpriteRenderer _cup;

	void Start () {
	}

	void Update () {
	}

	protected override void ShowPopup (GameObject colliderObj) {
		base.ShowPopup (colliderObj);
		string t_panelName = "Level2CoffeeCanvas";
		Level2CoffeeCanvasController t_panelPrefab = Resources.Load<Level2CoffeeCanvasController> ("Level2/DesignCoffee/" + t_panelName);
		Level2CoffeeCanvasController t_popup = Instantiate (t_panelPrefab);
		t_popup.name = t_panelName;
		t_popup._target = _cup;
		t_popup.CloseCallback = new CallbackType.CallbackB(PopupClose);
	}

	protected override void PopupClose (bool isDone) {
		base.PopupClose (isDone);
		_target.GetComponent<BoxCollider2D> ().enabled = true;
	}
}
