/*
 * Static helpers for GUI objects. One tests text for null or empty; the other switches renderers
 * and box colliders on or off for an object and, recursively, for all its descendants.
 */
using UnityEngine;

public class EZGUIHelpFuncs : MonoBehaviour
{
    /// <summary>
    /// 文字の入力チェックを行う
    /// </summary>
    public static bool IsTextInputValid( string a_str )
    {
        // Whitespace-only text such as "  " still counts as valid.
        if ( string.IsNullOrEmpty(a_str) )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 対象オブジェクトと子オブジェクトの表示・当たり判定を切り替える
    /// </summary>
    /// <param name="a_object">Target object</param>
    /// <param name="a_enable">Enable</param>
    /// <param name="a_renderOn">Renderer is enabled. In the case of Text, for example, this need to be "true."</param>
    public static void EnableGUI(GameObject a_object , bool a_enable , bool a_renderOn = true)
    {
        if(!a_object)
        {
            return;
        }

        if(a_object.GetComponent<Renderer>() && a_renderOn)
        {
            a_object.GetComponent<Renderer>().enabled = a_enable;
        }

        if(a_object.GetComponent<BoxCollider>())
        {
            a_object.GetComponent<BoxCollider>().enabled = a_enable;
        }

        bool loop = true;
        int childIndex = 0;
        while ( loop )
        {
            if(childIndex >= a_object.transform.childCount)
            {
                break;
            }

            GameObject obj = a_object.transform.GetChild(childIndex).gameObject;

            if(!obj)
            {
                loop = false;
                break;
            }

            // Children are called without a_renderOn, so it falls back to true: only the top
            // object's renderer obeys a_renderOn false, while descendants' renderers are always
            // switched.
            EnableGUI(obj , a_enable);
            ++ childIndex;
        }
    }
}
