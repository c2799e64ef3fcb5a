using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Canvas for level 7; all behaviour comes from BaseUICanvas.
/// </summary>
public class Level7CanvasController : BaseUICanvas
{
	// Use this for initialization
	void Start () {
    }

    // Update is called once per frame
    void Update () {
    }
}
