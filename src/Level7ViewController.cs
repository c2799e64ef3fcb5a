using UnityEngine;

/// <summary>
/// View for level 7; it has no behaviour of its own.
/// </summary>
public class Level7ViewController : MonoBehaviour
{
    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {
    }
}
