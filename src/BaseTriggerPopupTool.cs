using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A tool that opens a popup when it is dropped on a target collider. The target's collider stays
/// off and the tool cannot be dragged while the popup is open; subclasses hand PopupClose to the
/// panel as its CloseCallback and turn the collider back on there. A panel closed done raises
/// _onTriggerDone (the scene's MissionDone).
/// </summary>
public class BaseTriggerPopupTool : CollisionTriggerTool {
  [SerializeField]
  protected UnityEvent _onTriggerDone = new UnityEvent ();
  public UnityEvent OnTriggerDone { get { return _onTriggerDone; } }

  protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData) {
    base.OnDragToolEnd (drag, eventData);
    Collider2D target = CurrentCollider;
    if (null != target) {
      ShowPopup (target.gameObject);
    }
  }

  protected virtual void ShowPopup (GameObject colliderObj) {
    colliderObj.GetComponent<Collider2D> ().enabled = false;
    if (null != _drag) {
      _drag.IsCanDrag = false;
    }
  }

  protected virtual void PopupClose (bool isDone) {
    if (null != _drag) {
      _drag.IsCanDrag = true;
    }
    if (isDone) {
      _onTriggerDone.Invoke ();
    }
  }
}
