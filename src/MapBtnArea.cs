using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A map hotspot (its Image is made transparent but still takes clicks): a click sends the
/// character to its entry, focusing the map on _toPos, with its voice line.
/// </summary>
public class MapBtnArea : MonoBehaviour, IPointerClickHandler
{
    public SceneMapManager.MAP_ENTRY_TYPE _entryType = SceneMapManager.MAP_ENTRY_TYPE.NONE;
    /// <summary>
    /// The map focus point, in the map layer's local units.
    /// </summary>
    public Vector2 _toPos;
    public AudioClip _vo;

    public void OnPointerClick(PointerEventData eventData)
    {
        SceneMapManager manager = FindObjectOfType<SceneMapManager>();
        // No click while the map blocks input (walking, zooming, loading).
        if (null == manager || manager.IsBlocked)
        {
            return;
        }

        manager.GotoScene(_entryType, _toPos, _vo);
    }
}
