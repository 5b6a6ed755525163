/*
 * Fills one of several parallel info rows (root, title, text and icon), chosen by setNo, and shows
 * or hides that row.
 */
using UnityEngine;

public class InfoSpaceSetting : MonoBehaviour
{
    public enum ICON_TYPE
    {
        VALUE,
        ATTRIBUTE,
        CHARACTER,
    }

    public UILabel[] titles;
    public UILabel[] infoes;
    public UISprite[] icones;
    public GameObject[] infoRootes;

    private const float ATTRIBUTE_ICON_SIZE = 0.84f;
    private const float OTHER_ICON_SIZE = 1.17f;
    /// <summary>
    /// Indexed by ICON_TYPE, so the order must match the enum.
    /// </summary>
    private readonly string[] ICON_SPRITE_NAME_FORMAT = new string[] { "Icon_Sim_Main_IconStatus1", "Card_IconElement", "Icon_Sim_Shop_Capacity" };

    public void Setinfo(bool visible, int setNo, string title, string info, ICON_TYPE type, int attributeNo)
    {
        infoRootes[setNo].SetActive(visible);
        titles[setNo].text = title;
        infoes[setNo].text = info;

        // Only ATTRIBUTE appends attributeNo; for example, 3 gives "Card_IconElement3". Other
        // types use the base name as is.
        if (type == ICON_TYPE.ATTRIBUTE)
        {
            icones[setNo].spriteName = ICON_SPRITE_NAME_FORMAT[(int)type] + attributeNo;
        }
        else
        {
            icones[setNo].spriteName = ICON_SPRITE_NAME_FORMAT[(int)type];
        }
    }
}
