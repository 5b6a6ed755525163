/*
 * Shows one day of the login bonus list. Initialize chooses an item or egg display from the
 * detail's attribute and marks the card as past, today or upcoming. ChangeColor dims its widgets,
 * and taps on an egg card open that egg's info.
 */
using UnityEngine;

public class DailyBonusCard : MonoBehaviour {
	
	public const string PB_PATH = "Prefab/Dialog/DailyBonusCard";
	
	[SerializeField]
	private UILabel _day;
	[SerializeField]
	private UILabel _bonusValue;	
	[SerializeField]
	private UISprite _card;
	[SerializeField]
	private UISprite _bonusIcon;
	[SerializeField]
	private UISprite _bonusEggIcon;
	[SerializeField]
	private UISprite _check;
	[SerializeField]
	private UISprite _today;
	[SerializeField]
	private UISprite _infoBtn;
	[SerializeField]
	private UIWidget[] _changeColorList;

	[SerializeField]
	private UISprite raritySprite;
	private const string RaritySpriteStringFormat = "Icon_Sim_Dlg_NumberRarity{0}";
	
	private DinosaurLib.DailyBonusInfoDetail _detail;
	private bool _isTodayDone;
	private bool _isEgg;
	private bool _isDone;
	private int _index;
	
	private const string BONUS_ICON_SPRITE_NAME = "Icon_Sim_Dyl_LoginBonusIcon{0}";
	
	private void Awake(){
		_check.gameObject.SetActive(false);
		_today.gameObject.SetActive(false);
		_infoBtn.gameObject.SetActive(false);
		_bonusIcon.gameObject.SetActive(false);
		_bonusEggIcon.gameObject.SetActive(false);
		_bonusValue.gameObject.SetActive(false);
	}
	
	///<summary>
	/// 初期化
	/// </summary>
	/// param[in] detail ログインボーナスの詳細データ
	/// param[in] index 並び順
	/// param[in] todayCount 配列の何番目が今日のボーナスかを示す値
	/// param[in] isTodayDone 今日の2つめのボーナスが受け取られているかどうか
	///<summary>
	public void Initialize(DinosaurLib.DailyBonusInfoDetail detail, int index, int todayCount, bool isTodayDone) {
		_detail = detail;
		_isTodayDone = isTodayDone;
		_index = index;
		// Attribute 4 marks an egg. Attributes 1 to 3 are used directly as the icon number; any
		// other value is reduced by 7, so 8 gives icon 1.
		_isEgg = _detail.attribute == 4 ? true : false;
		_day.text = (index+1).ToString();
		
		if (!_isEgg) {
			int bonusType;
			if (1 <= _detail.attribute && _detail.attribute <= 3) {
				bonusType = _detail.attribute;
			} else { // 7~9
				bonusType = _detail.attribute - 7; // 0:Loginic 1:Game 2:Adv
			}
			_bonusIcon.gameObject.SetActive(true);
			_bonusIcon.spriteName = string.Format(BONUS_ICON_SPRITE_NAME, bonusType);
			_bonusValue.gameObject.SetActive(true);
			_bonusValue.text = string.Format("x{0:#,0}", detail.count);
			// Item cards hide the card sprite and disable its collider, so they do not take taps.
			_card.enabled = false;
			_card.gameObject.GetComponent<Collider>().enabled = false;
		} else { // isEgg
			_bonusEggIcon.gameObject.SetActive(true);
			_bonusEggIcon.spriteName = Dinosaur.GetEggName(_detail.count);

			raritySprite.gameObject.SetActive(true);
			raritySprite.spriteName = string.Format(RaritySpriteStringFormat, (int) Dinosaur.GetMasterData(_detail.count).rarity);
		}
		
		// With todayCount 3 and today's bonus taken, todayCount becomes 2. Cards 0 and 1 are then
		// checked, and card 2 shows both the today mark and a check.
		if (_isTodayDone) { // 今日のボーナスは受け取っている場合は、配列の数を一つ戻して分岐させる
			todayCount -= 1;
		}
		
		if (index < todayCount) { // 1個目のボーナスが過去のボーナス
			_card.enabled = false;
			_check.gameObject.SetActive(true);
			_isDone = true;
		} else if (index == todayCount) { // 1個目のボーナス
			_today.gameObject.SetActive(true);
			if (_isTodayDone) { // 2個目のボーナスが受け取り済みの場合は、1個目のボーナスにチェックをいれて分岐
				_check.gameObject.SetActive(true);
				_isDone = true;
			}
		} else if (index > todayCount && !_isEgg) {
		}
		
		if (_isEgg) {
			_infoBtn.gameObject.SetActive(true);
			// A collected egg card keeps its info button but stops taking taps.
			if (_isDone) {
				_card.gameObject.GetComponent<Collider>().enabled = false;
			}
		 }
	}
	
	///<summary>
	/// 色を半分にする
	///<summary>
	public void ChangeColor() {
		// Multiplies each widget's color and leaves alpha unchanged; calling it twice darkens
		// white to 0.16.
		Vector4 changeColorValue = new Vector4(0.4f, 0.4f, 0.4f, 1.0f);
		foreach (UIWidget widget in _changeColorList) {
			widget.color *= changeColorValue;
		}
	}
	
	
	private void ButtonMessageReceiver(string val) {
		if (Dialog.BusyDialog()) return;
		switch (val) {
		case "card":
			// Passes the egg id taken from the detail's count, along with the 1-based day number.
			MainGUI.GetMainGUI().SetDailyBonusEggInfo(_detail.count, _index+1);
			break;
		}
	}
}
