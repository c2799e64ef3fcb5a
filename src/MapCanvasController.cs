using UnityEngine;

/// <summary>
/// Canvas of the map scene; all behaviour comes from BaseUICanvas.
/// </summary>
public class MapCanvasController : BaseUICanvas
{
}
