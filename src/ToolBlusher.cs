/// <summary>
/// Blush painting tool that adds nothing to BaseTexturePaintTool.
/// </summary>
public class ToolBlusher : BaseTexturePaintTool
{
}
