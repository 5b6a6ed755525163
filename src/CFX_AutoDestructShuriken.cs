/**
     Shuriken-ParticleSystem 自动消失
*/

using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]

public class CFX_AutoDestructShuriken : MonoBehaviour
{
    /// <summary>
    /// When true, finished particles only deactivate the object so it can be enabled again;
    /// otherwise the object is destroyed.
    /// </summary>
    public bool OnlyDeactivate;

    void OnEnable()
    {
        // Restarts the check on every enable, so a reactivated object is polled again.
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive ()
    {

        while(true) {
            yield return new WaitForSeconds(0.5f);

            if(!GetComponent<ParticleSystem>().IsAlive(true)) {
                if(OnlyDeactivate) {
                    gameObject.SetActive(false);
                } else {
                    GameObject.Destroy(gameObject);
                }
                break;
            }
        }
    }
}
