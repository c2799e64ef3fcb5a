using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Canvas for level 8; all behaviour comes from BaseUICanvas.
/// </summary>
public class Level8CanvasController : BaseUICanvas
{
	// Use this for initialization
	void Start () {
    }

    // Update is called once per frame
    void Update () {
    }
}
