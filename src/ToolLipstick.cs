/*
 * Opens the lip design popup when the tool hits its trigger and hands it the target transform;
 * when the popup closes, the target's sprite is hidden and its collider enabled again.
 */
using UnityEngine;

/// <summary>
/// Level2 上口紅
/// </summary>
public class ToolLipstick : BaseTriggerPopupTool
{
    public Transform _target;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    protected override void ShowPopup(GameObject colliderObj)
    {
        base.ShowPopup(colliderObj);
        string prefabName = "Level1LipDesignCanvas";
        Level1DesignCanvasController panel = Instantiate(Resources.Load<Level1DesignCanvasController>("Level1/DesignLip/" + prefabName));
        // Renames the instance to the prefab name, dropping the "(Clone)" suffix Unity adds.
        panel.gameObject.name = prefabName;
        panel._target = _target;
        panel.CloseCallback = PopupClose;
    }

    protected override void PopupClose(bool isDone)
    {
        base.PopupClose(isDone);
        _target.GetComponent<SpriteRenderer>().enabled = false;
        _target.GetComponent<BoxCollider2D>().enabled = true;
    }
}
