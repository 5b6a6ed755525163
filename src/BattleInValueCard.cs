/*
 * Shows one purchase item's name, local price, currency icon and amount, and passes the item to
 * the owner's callback when the card is clicked.
 */
using UnityEngine;
using DinosaurLib;

public class BattleInValueCard : MonoBehaviour {

	public const string PREFAB_PATH = "Prefab/Battle/BattleInValueCard";

    [SerializeField]
	private UILabel priceLabel;
    [SerializeField]
	private UILabel transactionValueLabel;
    [SerializeField]
	private UILabel itemName;
    [SerializeField]
    private UISprite priceIcon;

	private ShopItem _shopItem;
    private System.Action<ShopItem> onBattleInValueCard;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

	public void Init( ShopItem shopItem, System.Action<ShopItem> act) {
		_shopItem = shopItem;
        onBattleInValueCard = act;
		SetItem();
	}

	private void SetItem() {
		itemName.text = _shopItem._labeltext_name;                             //カードの題名
		// The price is read at index _id - 1, so the id is treated as a 1-based position in the
		// master list: id 7 reads items[6], and the icon format below receives 7 - 6 = 1.
		priceLabel.text = BillingManager.GetLocalCurrencyText(DApiReceiverData.masterPurchaseLists.items[_shopItem._id - 1].price);      //値段のテキスト
        priceIcon.spriteName = string.Format(ShopItem.SPRITE_PREFIX[1], _shopItem._id - 6);                 //値段の通貨のアイコン
        // Inserts group separators, so 12345 becomes 12,345 in a culture that uses commas.
        transactionValueLabel.text = string.Format("{0:#,0}", _shopItem._amount);                           //応酬の額
    }

    private void OnClick() {
        onBattleInValueCard(_shopItem);
    }
}
