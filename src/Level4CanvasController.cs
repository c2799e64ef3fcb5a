using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI; 
using DG.Tweening;


/// <summary>
/// Canvas for level 4; its behavior comes from BaseUICanvas.
/// </summary>
public class Level4CanvasController : BaseUICanvas
{

    // Use this for initialization
    void Start () {
}
	
	// Update is called once per frame
	void Update () {
		
	}

}
