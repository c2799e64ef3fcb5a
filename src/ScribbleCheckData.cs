using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of check points, in local coordinates of the area they cover, and the grid's cell size.
/// </summary>
[System.Serializable]
public class ScribbleCheckData {
  public List<Vector2> _listCheckPoint = new List<Vector2> ();
  public Vector2 _gridSize;
}
