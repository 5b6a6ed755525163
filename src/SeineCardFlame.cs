/*
 * One seed card on the facility shelf. It shows the seed name, an icon built from the kind and
 * attribute, and the food cost. The cost turns red when the player's current food is below it. A
 * tap does nothing while a dialog is busy; otherwise it opens the seed change dialog for the same
 * kind and detail and plays a select sound.
 */
using UnityEngine;
using DinosaurLib;

public class SeineCardFlame : MonoBehaviour {

    public const string PB_PATH = "Prefab/SeineGeneratingFacility/SeineCardFlame";
    private const string ITEM_ICON_NAME = "Icon_Sim_SPF_ItemSeed{0}_{1}";

    private GameObject _root;
    private int _kind;
    private MasterAttributeFoodDetail _detail;

    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _foodNum;
    [SerializeField]
    private UISprite _ItemIcon;

    public void Initialize(GameObject root, int kind, MasterAttributeFoodDetail detail) {
        _root = root;
        _kind = kind;
        _detail = detail;
        SetData();

    }

    private void SetData() {
        _title.text =  _detail.seedName.ToString();
        _ItemIcon.spriteName = string.Format( ITEM_ICON_NAME, _kind, _detail.attribute );
        _foodNum.text = _detail.nesSeedMakingQuantity.ToString();
        // The colour is set only once, when the card is built, so a later change in food does not
        // update it.
        if(DApiReceiverData.playerData.statusInfo.foods < _detail.nesSeedMakingQuantity) {
            this._foodNum.color = Color.red;
        }
    }

    private void OnClick() {
        if (Dialog.BusyDialog()) {
            return;
        }
        SeineGeneratingGui.instance.SetSeedChangeDialog(_kind, _detail);

        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1f, false);

    }

    

}
