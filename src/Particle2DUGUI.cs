using UnityEngine;

/// <summary>
/// A one-shot particle effect inside a uGUI canvas; callers place its RectTransform first. Plain
/// here: Play counts the plays and nothing is drawn.
/// </summary>
public class Particle2DUGUI : MonoBehaviour
{
    public int PlayCount { get; private set; }

    public void Play()
    {
        PlayCount++;
    }
}
