/*
 * Holds no state or logic; both Unity callbacks are empty.
 */
using UnityEngine;

public class Level4ViewController : MonoBehaviour 
{
    void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}
}
