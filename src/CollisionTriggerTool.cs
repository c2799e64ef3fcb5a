using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A dragged tool that knows the 2D trigger colliders it is in (OnTriggerEnter2D/Exit2D) and tells
/// the scene: _onTrigger on entering one while dragged and on each drag step over one, _onDrop and
/// _onToolEnd on release, _onTriggerOut on leaving one, _onDragBegin and _onToolStart on pick-up.
/// </summary>
public class CollisionTriggerTool : BaseTool {
  [System.Serializable]
  public class CollisionTriggerEvent : UnityEvent<CollisionTriggerTool> { }

  [Header ("Collision Trigger")]
  // The target colliders (an empty list takes any). A destroyed one stays as a null entry.
  public List<Collider2D> _colliders = new List<Collider2D> ();

  [SerializeField]
  protected CollisionTriggerEvent _onDragBegin = new CollisionTriggerEvent ();
  [SerializeField]
  protected CollisionTriggerEvent _onTrigger = new CollisionTriggerEvent ();
  [SerializeField]
  protected CollisionTriggerEvent _onDrop = new CollisionTriggerEvent ();
  [SerializeField]
  protected UnityEvent _onTriggerOut = new UnityEvent ();

  public CollisionTriggerEvent OnDragBegin { get { return _onDragBegin; } }
  public CollisionTriggerEvent OnTrigger { get { return _onTrigger; } }
  public CollisionTriggerEvent OnDrop { get { return _onDrop; } }
  public UnityEvent OnTriggerOut { get { return _onTriggerOut; } }

  // Colliders the tool is in, the latest entered last.
  List<Collider2D> _hits = new List<Collider2D> ();
  bool _isDragging;

  /// <summary>
  /// The latest entered collider the tool is still in; one switched off or inactive does not count
  /// (as for physics) until it is on again.
  /// </summary>
  public Collider2D CurrentCollider {
    get {
      for (int i = _hits.Count - 1; i >= 0; i--) {
        Collider2D hit = _hits[i];
        if (null != hit && hit.enabled && hit.gameObject.activeInHierarchy) {
          return hit;
        }
      }
      return null;
    }
  }

  protected void OnTriggerEnter2D (Collider2D other) {
    if (null == other || (_colliders.Count > 0 && !_colliders.Contains (other)))
      return;
    _hits.Remove (other);
    _hits.Add (other);
    if (_isDragging) {
      _onTrigger.Invoke (this);
    }
  }

  protected void OnTriggerExit2D (Collider2D other) {
    if (_hits.Remove (other)) {
      _onTriggerOut.Invoke ();
    }
  }

  protected override void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData) {
    base.OnDragToolBegin (drag, eventData);
    _isDragging = true;
    _onToolStart.Invoke ();
    _onDragBegin.Invoke (this);
  }

  protected override void OnDragTool (UGUIDrag drag, PointerEventData eventData) {
    base.OnDragTool (drag, eventData);
    if (null != CurrentCollider) {
      _onTrigger.Invoke (this);
    }
  }

  protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData) {
    base.OnDragToolEnd (drag, eventData);
    _isDragging = false;
    _onDrop.Invoke (this);
    _onToolEnd.Invoke ();
  }

  // Back home the tool has left every collider, as physics would report.
  protected override void OnDragToolTweenOver (UGUIDrag drag) {
    base.OnDragToolTweenOver (drag);
    if (_hits.Count == 0)
      return;
    _hits.Clear ();
    _onTriggerOut.Invoke ();
  }
}
