/*
 * Adds nothing to BaseUICanvas: its Start and Update hooks are empty.
 */
using UnityEngine;

public class Level3CanvasController : BaseUICanvas {

	void Start () {
	}

	void Update () {
	}
}
