/*
 * Holds Inspector-set position and scale values for a mask and a model.
 */
using UnityEngine;

public class PimplePosData : MonoBehaviour
{
    [Header("Mask")]
    public Vector3 _maskPosition;
    public float _maskScale;
    [Header("Model")]
    public Vector3 _modelPosition;
    public float _modelScale;
}
