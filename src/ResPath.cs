/// <summary>
/// Resources paths of the shared sound effects, handed to AudioManager.PlaySoundEffect.
/// </summary>
public static class ResPath
{
    /// <summary>
    /// Each value is a path under a Resources folder, with forward slashes and no file extension; a
    /// clip that is renamed or moved needs its string changed here, because nothing checks these
    /// strings at compile time.
    /// </summary>
    public const string SFX_BOTTOM_CLICK = "Sound/sfx_bottom_click";
    public const string SFX_ITEM_SELECTION = "Sound/sfx_item_selection";
    public const string SFX_POPUP_OPEN = "Sound/sfx_popup_open";
    public const string SFX_POPUP_CLOSE = "Sound/sfx_popup_close";
    public const string SFX_SHINY = "Sound/sfx_shiny";
    public const string SFX_TOOL_ENTER = "Sound/sfx_tool_enter";
    public const string SFX_TOOLBAR_ENTER = "Sound/sfx_toolbar_enter";
    public const string SFX_TOOLBAR_OUT = "Sound/sfx_toolbar_out";
    public const string SFX_UNLOCK = "Sound/sfx_unlock";
}
