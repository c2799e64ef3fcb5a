/*
 * Declares a MonoBehaviour whose Start and Update are both empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class Level6ViewController : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
