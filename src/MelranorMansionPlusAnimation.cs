/*
 * Removes its whole GameObject, children included, whenever something calls OnFinished.
 */
using UnityEngine;

public class MelranorMansionPlusAnimation : MonoBehaviour {
    public void OnFinished() {
        Destroy(gameObject);
    }
}
