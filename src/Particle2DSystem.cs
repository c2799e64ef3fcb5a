using UnityEngine;

/// <summary>
/// A one-shot 2D (sprite, world space) particle effect. Plain here: Play counts the plays and
/// nothing is drawn.
/// </summary>
public class Particle2DSystem : MonoBehaviour
{
    public int PlayCount { get; private set; }

    public void Play()
    {
        PlayCount++;
    }
}
