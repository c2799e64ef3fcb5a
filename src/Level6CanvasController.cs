using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Canvas for this level; all of its behaviour comes from BaseUICanvas.
/// </summary>
public class Level6CanvasController : BaseUICanvas {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {


	}
}
