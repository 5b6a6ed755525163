/*
 * Dialog for an egg in a nest, offering to place it or sell it, with tutorial gating. Initalize
 * records the egg index and the nest. Button messages pass through CheckTutorial, then either
 * start moving the egg or open a SellDialog that later calls back SellDinosaur on this object.
 */
using UnityEngine;
using DinosaurLib;

public class PlaceDialog : Dialog {

	//テキスト類
	[SerializeField]
	private UILabel 	_dinosaurName;
	//卵アイコン
	[SerializeField]
	private UISprite 	_dinosaurIcon;
	
	//プライベート変数
	//マスター卵
	private MasterDinosaur _eggs;
	//使用する巣
	private Nest _nest;
	//卵ID
	public int eggsID;
	
	//定数
	//ガイド用の値
	private const int PLACE_TUTORIAL_COUNT = 3;

	public void Initalize(int id, Nest nest) {
		eggsID = id;
		// dinosaurMasId is 1-based, so an id of 5 reads dinosaurMasters[4].
		int dinoId = nest.cEggs[id].cData.dinosaurMasId;
		_eggs = DApiReceiverData.dinosaurMasters[dinoId - 1];
		_nest = nest;
		
		_dinosaurName.text = _eggs.name;
		_dinosaurIcon.MakePixelPerfect ();
		
		//カメラの指定
		SetAnchorCamera (Page_Kind.MAIN);
	}
	
	//メッセージレシーバー
	void ButtonMessageReceiver (string buttonName) {

		if (BusyDialog())return;

		switch (buttonName) {
			//配置ボタン
		case "place":
			//チュートリアル
			if(!CheckTutorial(Button_Kind.PLACE))return;
			
			//配置
			PlaceButtonAction();

			//ダイアログを閉じる
			CloseDialog();

			break;
			//売却ボタン
		case "sell":
			//チュートリアル
			if(!CheckTutorial(Button_Kind.SELL))return;
			
			//子供ダイアログの生成
			SellButtonAction();
			break;
		default :
			DebugPlayMode.LogError("No Reciever!");
			break;
		}
		
	}
	
	/// <summary>
	/// 売却用
	/// </summary>
	private void SellButtonAction() {
		// The sell price is half the buy cost by integer division, so 301 coins gives 150. Passing
		// this.gameObject lets SellDialog send SellDinosaur back here.
		int valueCoin = _nest.cEggs [eggsID].cMaster.coinsToBuy / 2;
		MainGUI.GetMainGUI().SetSellDialog(SellDialog.SellType.Egg,valueCoin,this.gameObject);
	}

	/// <summary>
	/// 配置ボタンアクション
	/// </summary>
	private void PlaceButtonAction() {
		_nest.MStartMoveDragon(eggsID);
	}

	/// <summary>
	/// 卵の売却
	/// </summary>
	public void SellDinosaur() {
		_nest.MSellEgg((uint)eggsID);
		_nest.MSleepObject (true);
		CloseDialog ();
	}

	/// <summary>
	/// チュートリアルの判断
	/// </summary>
	/// <returns>false = 押下不可</returns>
	/// <param name="kind">Kind.</param>
	private bool CheckTutorial(Dialog.Button_Kind kind) {
		// During the tutorial only PLACE passes; it advances the step from PLACE_TUTORIAL_COUNT to
		// the next one and hides the guide arrow.
		if (TutorialController.InTutorialNow()) {
			switch (kind) {
			case Dialog.Button_Kind.SELL:
			case Dialog.Button_Kind.CLOSE:
				return false;
			case Dialog.Button_Kind.PLACE:
				if (TutorialController.tutorialCount == PLACE_TUTORIAL_COUNT) {
					TutorialController.tutorialCount++;
				}
				//矢印の消去
				MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(false);
				return true;
		    default :
				return false;
			}
		} else {
			return true;
		}
	}

	/// <summary>
	/// ダイアログを閉じます
	/// </summary>
	private void CloseDialog () {
		// Blocks closing only while the tutorial sits on step 3. A place press during the tutorial
		// first raises the count from 3 to 4, so the CloseDialog that follows it goes through.
		if (CheckTutorial (Button_Kind.CLOSE) == false && TutorialController.tutorialCount == PLACE_TUTORIAL_COUNT)return;
		
		this.CloseDialog (true, true);
	}
}
