/*
 * Holds one battle item's icon, name, description and a number in a single registered panel. Awake
 * registers the instance and OnDestroy clears it. Initalize fills every field from master data,
 * and SetValue changes only the number.
 */
using UnityEngine;
using DinosaurLib;

namespace Battle
{
	public class ItemInfo : MonoBehaviour
	{
		public UISprite image;
		public UILabel name;
		public UILabel info;
		public UILabel value;

		/// <summary>
		/// ItemInfoのインスタンス
		/// </summary>
		public static ItemInfo instance {
			get; private set;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake () 
		{
			instance = this;
		}

		void OnDestroy()
		{
			instance = null;
		}

		/// <summary>
		/// インスタンスの取得
		/// </summary>
		/// <returns>インスタンス</returns>
		public static ItemInfo GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="itemNo">アイテムNo</param>
		public void Initalize( int itemNo, int value )
		{
			MasterBattleItem itemMaster = Item.GetMasterBattleItem( itemNo );

			// d2 pads to two digits, so item 3 becomes "Icon_Battle_Battle_Item03" and item 12
			// stays 12.
			image.spriteName = string.Format( "Icon_Battle_Battle_Item{0:d2}", itemNo );
    		name.text = itemMaster.name;
			info.text = itemMaster.info;
			// The parameter value hides the label field, so this.value is needed.
			this.value.text = value.ToString();
		}


		public void SetValue( int value )
		{
			this.value.text = value.ToString();
		}
	}
}
