using UnityEngine;

/// <summary>
/// Level4 畫眼影
/// </summary>
public class ToolEyeshadow : BaseTexturePaintTool
{
}
