/*
 * Holds shared constants for the shop screen: prefab paths for item cards and shop dialogs, fixed
 * English sentences for OK dialogs, and an EraPosition enum that separates the menu from a
 * category.
 */
using UnityEngine;

public class ShopPage : MonoBehaviour {
	public enum EraPosition {
		SHOP_MENU = 0,
		SHOP_CATEGORY = 1
	}

	// item card prefab path
	public const string PREFAB_PATH_SHOP_ITEMCARD = "Prefab/Shop/ItemCard";
	
	//dialog
	public const string PREFAB_PATH_SHOP_DIALOG_INFO = "Prefab/Shop/ShopInfoDialog";
	public const string PREFAB_PATH_SHOP_DIALOG_OK = "Prefab/Shop/ShopOkDialog";
	public const string PREFAB_PATH_SHOP_DIALOG_FINISH = "Prefab/Shop/ShopFinishDialog";
	public const string PREFAB_PATH_SHOP_DIALOG_SHORTAGE = "Prefab/Shop/ShopShortageDialog";
	
	/// <summary>
	/// These sentences are plain English text, not localization keys.
	/// </summary>
	public const string OKDIALOG_SENTENCE_NEST = "Not enough room in your nest.";
	public const string OKDIALOG_SENTENCE_EXPANSION = "You have not finished previous\nexpansion.";
}
