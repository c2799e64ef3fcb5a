using UnityEngine;

/// <summary>
/// Level3 畫眉毛
/// </summary>
public class ToolEyebrow : BaseTexturePaintTool
{
}
