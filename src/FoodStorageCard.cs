/*
 * Shows one stored-food entry. Initialize puts the attribute id into two sprite-name patterns to
 * pick the icons, looks up the attribute's display name in the master list, and writes the name
 * and the food count to the labels.
 */
using UnityEngine;

public class FoodStorageCard : MonoBehaviour {
    public const string PB_PATH = "Prefab/SeineGeneratingFacility/FoodStorageCard";
    private const string SPRITE_NAME_ELEMENT_FOOD_ICON = "Icon_Sim_SPF_ElementFood{0}";
    private const string SPRITE_NAME_ELEMENT_ICON = "Icon_Sim_SPF_Element{0}";
    private GameObject _root;

    private int _attributeId;
    private int _foodNum;

    [SerializeField] private UISprite _elementFoodIcon;
    [SerializeField] private UISprite _elementIcon;
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _foodNumLabel;

    public void Initialize(GameObject root, int attributeId, int foodNum) {
        _root = root;
        _attributeId = attributeId;
        _foodNum = foodNum;

        _elementFoodIcon.spriteName = string.Format(SPRITE_NAME_ELEMENT_FOOD_ICON, attributeId);
        _elementIcon.spriteName = string.Format(SPRITE_NAME_ELEMENT_ICON, attributeId);
        // Attribute ids start at 1 and the master array starts at 0, so id 1 reads element 0. An
        // id of 0 or one past the array's length throws.
        string attributeName = DinosaurLib.DApiReceiverData.masterDinosaurAttributes[attributeId - 1].name;
        _nameLabel.text = string.Format(Localization.Get("FoodStorageDialogFoodName"), attributeName);
        // The "#,0" format adds group separators, e.g. 12345 becomes "12,345" under an English
        // culture.
        _foodNumLabel.text = string.Format("{0:#,0}", foodNum);
    }
}
