/*
 * Dialog that shows a shrine's upgrade terms and a preview model, and triggers the upgrade.
 * Initalize looks up the next-grade master. SetParam then computes whether the upgrade is possible
 * and fills every label and the progress bar, and MakeObject spawns the shrine prefab under the
 * spawn point. The Close and UpgradeBtn messages then close the dialog, open a coin shortage
 * dialog, send Upgrade to the selected object, or show an error dialog, based on _canPress and the
 * player's coins.
 */
using UnityEngine;
using DinosaurLib;

///<summary>
///神殿アップグレードダイアログ
///</summary>
public class ShrineUpgradeDialog : Dialog {

	#region プレハブ
	public	const string	PB_PATH	= "Prefab/AlertDialog/ShrineUpgradeDialog";
	#endregion

	#region テキスト関連
	public const string SPRITE_NAME_DRAGON_ICON_ELEMENT	= "Card_IconElement{0}";
	public const string SPRITE_NAME_CAP_DRAGON_LV		= "Icon_Sim_Dlg_ShrineUpgrade{0}";
	public const string SPRITE_NAME_UPGRADE_BTN_ON		= "Btn_Cmm_Slice_Green1";			//アップグレードボタンの色（できる）
	public const string SPRITE_NAME_UPGRADE_BTN_OFF		= "Btn_Cmm_Slice_Gray1";			//アップグレードボタンの色（できない）
	#endregion	

	#region インスペクタ関連
	[SerializeField] private	UILabel	_title;
	[SerializeField] private	UILabel	_message;
	[SerializeField] private	UILabel	_info;
	[SerializeField] private	UILabel _upgradeCondInfo;
	[SerializeField] private	UILabel _upgradeCount;
	[SerializeField] private	UILabel _coinLabel;
	[SerializeField] private	UISprite _attribute;
	[SerializeField] private	UISprite _capDragonLv;
	[SerializeField] private	UISprite _upgradeBtn;
	[SerializeField]		private	UIProgressBar _progressBar;
	[SerializeField] private	Transform _spownPoint;
	#endregion

	#region プライベート変数
	private	GameObject				_selectObject;
	private MasterMagicTemple 		_master;			//選択神殿のマスター。
	private MasterMagicTemple 		_masterUpgrade;		//選択神殿の次のグレードのマスター。
	private bool 					_canPress;			//ボタン選択が可能かどうか。
	private	int	_dragonCount;															//同属性の持っているドラゴンの数。
	#endregion	

	/// <summary>
	/// ShrineUpgradeDialogを初期化
	/// </summary>
	public void Initalize(MasterMagicTemple master,GameObject selectObject, Page_Kind pageType) {
		SetAnchorCamera (pageType);
		_master = master;
		// master.upgrade is read as a 1-based id of the next grade, so 4 gives
		// masterMagicTemples[3]; SetParam and the button handler both use this record.
		_masterUpgrade = DApiReceiverData.masterMagicTemples [master.upgrade - 1];
		_selectObject = selectObject;

		//パラメータのセット
		SetParam ();

		//ダミードラゴン出力
		MakeObject ();
	}

	/// <summary>
	/// パラメータのセット
	/// </summary>
	private void SetParam () {
		//ボタン選択の可不可。
		int count = 0;
		// CheckUpgradeShrine fills count through ref with the qualifying dragons and returns
		// whether the upgrade is allowed; count is kept for the error text.
		_canPress = Dinosaur.CheckUpgradeShrine (_master, ref count, false);
		_dragonCount = count;

		//タイトルのセット
		_title.text = Localization.Get("ShrineUpgradeTitle");
		//メッセージのセット
		_message.text = string.Format(Localization.Get("ShrineUpgradeMessage"), _master.name,_masterUpgrade.grade);
		//属性アイコンの変更
		_attribute.spriteName = string.Format(SPRITE_NAME_DRAGON_ICON_ELEMENT, _master.dinosaurAttributeId);
		//説明文のセット
		_info.text = string.Format(Localization.Get("ShrineUpgradeInfo"),_master.name,_masterUpgrade.grade);
		//ドラゴンレベルのアイコン
		_capDragonLv.spriteName = string.Format(SPRITE_NAME_CAP_DRAGON_LV, _master.grade);
		//アップグレード条件説明文のセット
		string element = DApiReceiverData.masterDinosaurAttributes [_master.upgradeAttributeId - 1].name;
		// The condition text gets the required level, the element name (found with
		// upgradeAttributeId as a 1-based index) and the required count. The bar and counter below
		// show count against upgradeCount, so 3 of 5 gives 0.6 and "3/5".
		_upgradeCondInfo.text = string.Format(Localization.Get("ShrineUpgradeConditionInfo"), _master.upgradeLv, element, _master.upgradeCount);
		//プログレスバーの更新
		_progressBar.value = (float)count / (float)_master.upgradeCount;
		//テキストの更新
		_upgradeCount.text = count + "/" + _master.upgradeCount;
		//コインの値
		_coinLabel.text = string.Format ("{0:#,0}", _masterUpgrade.coinsToBuy);
		//ボタンのスプライト名変更
		_upgradeBtn.spriteName = _canPress ? SPRITE_NAME_UPGRADE_BTN_ON : SPRITE_NAME_UPGRADE_BTN_OFF;
	}

	/// <summary>
	/// 神殿ドラゴンの生成
	/// </summary>
	/// <returns>The object.</returns>
	private GameObject MakeObject () {
		// The dialog's own panel queue is read first so that the model's panels can be drawn above
		// it.
		int currentQueue = base.gameObject.GetComponent<UIPanel>().startingRenderQueue;
		GameObject dummy = Instantiate(Resources.Load(_master.prefabPath)) as GameObject;
		dummy.transform.parent = _spownPoint.transform;
		dummy.transform.localRotation = new Quaternion (0, 0, 0, 0);
		dummy.transform.localPosition = new Vector3 (0, -18, 0);
		// Scale shrinks with footprint: a squareSize of 2 gives 1/2 - 0.245 = 0.255.
		float scale = 1f / _master.squareSize - 0.245f;
		dummy.transform.localScale = new Vector3 (scale, scale, scale);

		GameObject[] children = dummy.GetChildren ();
		foreach (GameObject child in children) {
			UIPanel panel = child.GetComponent<UIPanel>();
			if (panel != null) {
				panel.renderQueue = UIPanel.RenderQueue.Explicit;
				// Each child panel gets an explicit queue 100 above the dialog's starting queue,
				// so it renders after the dialog's panel.
				panel.startingRenderQueue = currentQueue + 100;
			}
		}

		return dummy;
	}

	/// <summary>
	/// The message receiver.
	/// </summary>
	/// <param name="val">Value.</param>
	private void ButtonMessageReceiver(string val) {
		if (BusyDialog())return;

		switch(val){
		case "Close":
			CloseDialog(true, true);
			break;

		case "UpgradeBtn":
			// _canPress comes from SetParam; when it is false, the error dialog reports the
			// missing number of dragons as upgradeCount - _dragonCount, so 5 - 3 = 2.
			if(_canPress){
				// Coins are checked only once the dragon condition is met; the shortage dialog
				// opens only on the MAIN page, so on other pages this press does nothing.
				if(DApiReceiverData.playerData.statusInfo.coins < _masterUpgrade.coinsToBuy){
					if(_pageKind == Page_Kind.MAIN)MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.coin, _masterUpgrade.coinsToBuy, base.gameObject);
				}else {
					//アップグレードメソッド呼び出し。
					_selectObject.SendMessage("Upgrade");
					// Closes only after Upgrade has been sent to the selected object.
					CloseDialog(true, true);
				}
			}else {
				//アップグレードができないことを通達。
				MainGUI.GetMainGUI().SetOKDinalog(
					Dialog.ICON_TYPE.Cancel, 
					Localization.Get("ShrineUpgradeErrorTitle"), 
					string.Format(Localization.Get("ShrineUpgradeErrorWord"), _master.upgradeCount - _dragonCount, _master.upgradeLv, DApiReceiverData.masterDinosaurAttributes [_master.upgradeAttributeId - 1].name));
			}
			break;
		}
	}

	protected override void AndroidBackButton () {
		// Closes on Escape on Android, or on Backspace in the Windows and macOS editors.
		if ((Input.GetKeyDown (KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
		    (Input.GetKeyDown (KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) ||
		    (Input.GetKeyDown (KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)) {
			CloseDialog (true, true);
		}
	}	
}
