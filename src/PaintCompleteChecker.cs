using UnityEngine;

/// <summary>
/// Measures how much of an area has been painted: Progress is the share of the check points
/// (local to this object) that the strokes drawn since Reset have passed within _brushRadius.
/// </summary>
public class PaintCompleteChecker : MonoBehaviour {
  public ScribbleCheckData _checkData = new ScribbleCheckData ();
  public float _brushRadius = 0.5f;

  bool[] _covered = new bool[0];
  int _coveredCount;
  bool _hasLastPoint;
  Vector2 _lastPoint;

  public float Progress {
    get {
      int total = _checkData._listCheckPoint.Count;
      return total == 0 ? 0f : (float)_coveredCount / total;
    }
  }

  public void Reset () {
    _covered = new bool[_checkData._listCheckPoint.Count];
    _coveredCount = 0;
    _hasLastPoint = false;
  }

  /// <summary>
  /// Adds the screen point to the stroke; the segment from the last point covers the check points
  /// near it.
  /// </summary>
  public void Drawing (Vector3 screenPos) {
    if (_covered.Length != _checkData._listCheckPoint.Count) {
      Reset ();
    }
    Vector3 world = null != Camera.main ? Camera.main.ScreenToWorldPoint (screenPos) : screenPos;
    Vector2 point = transform.InverseTransformPoint (world);
    Vector2 from = _hasLastPoint ? _lastPoint : point;
    for (int i = 0; i < _covered.Length; i++) {
      if (!_covered[i] && DistanceToSegment (_checkData._listCheckPoint[i], from, point) <= _brushRadius) {
        _covered[i] = true;
        _coveredCount++;
      }
    }
    _lastPoint = point;
    _hasLastPoint = true;
  }

  public void EndDraw () {
    _hasLastPoint = false;
  }

  static float DistanceToSegment (Vector2 p, Vector2 a, Vector2 b) {
    float dx = b.x - a.x;
    float dy = b.y - a.y;
    float lengthSqr = dx * dx + dy * dy;
    float t = lengthSqr > 0f ? ((p.x - a.x) * dx + (p.y - a.y) * dy) / lengthSqr : 0f;
    t = t < 0f ? 0f : (t > 1f ? 1f : t);
    return Vector2.Distance (p, new Vector2 (a.x + dx * t, a.y + dy * t));
  }
}
