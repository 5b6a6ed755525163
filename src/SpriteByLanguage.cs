/*
 * On start, sets the attached UISprite to the current-language version of one fixed button image.
 */
using UnityEngine;
using DinosaurLib;

/// <summary>
/// 登録されているリソース名を、
/// 現在の使用言語にあったリソースに置き換える.
/// </summary>
public class SpriteByLanguage : MonoBehaviour {

    private void Start()
    {
        gameObject.GetComponent<UISprite>().spriteName = DinosaurLib.Util.SetImageLanguage("Btn_Battle_Arn_ClanEvent");
    }
}
