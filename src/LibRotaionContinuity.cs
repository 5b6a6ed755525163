using UnityEngine;

/// <summary>
/// Turns its object round the z axis without end, anglePerSec degrees a second.
/// </summary>
public class LibRotaionContinuity : MonoBehaviour
{
    public float anglePerSec;

    void Update()
    {
        transform.Rotate(0f, 0f, anglePerSec * Time.deltaTime);
    }
}
