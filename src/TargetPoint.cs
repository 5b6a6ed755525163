/*
 * Holds an inspector-assigned array of target GameObjects; no behaviour of its own.
 */
using UnityEngine;

public class TargetPoint : MonoBehaviour
{
    [SerializeField]
    public GameObject[] target;
}
