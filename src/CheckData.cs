/*
 * Attaches a ScribbleCheckData value to a GameObject as a public component field.
 */
using UnityEngine;

public class CheckData : MonoBehaviour {
	public ScribbleCheckData _checkData;
}
