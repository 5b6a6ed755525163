/*
 * Shows the details of one jewel pack and handles buying it with jewels. Initalize fills the
 * labels and dragon from a MasterJewelPack and remembers the selection dialog that opened it. A
 * coroutine started in OnEnable refreshes the remaining offer time every half second. On purchase,
 * Payment checks the jewel balance, applies the trade to the player data and records the grade as
 * bought. It then opens an egg dialog whose close callback marks the card sold in the selection
 * dialog and closes both dialogs.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// ジュエルパックの詳細表示ダイアログ.
/// </summary>
public class JewelPackDialog : Dialog
{
	/// <summary>
	/// 自身のプレハブパス.
	/// </summary>
	public const string PrefabPath = "Prefab/Dialog/JewelPackDialog";
	
	/// <summary>
	/// ダイアログのタイトル文字列.
	/// </summary>
	[SerializeField]
	private UILabel dialogTitle;
	
	/// <summary>
	/// ジュエルパックのデータ.
	/// </summary>
	private MasterJewelPack _masterJewelPack;
	
	/// <summary>
	/// ジュエルパック終了の表示ラベル
	/// </summary>
	[SerializeField]
	private UILabel offerEndLabel;
	
	/// <summary>
	/// ジュエルパック購入ボタンのゲームオブジェクト.
	/// </summary>
	[SerializeField]
	private GameObject buyButton;
	
	/// <summary>
	/// ジュエルパック終了までの表示ラベル
	/// </summary>
	[SerializeField]
	private UILabel remainingTimeLabel;
	/// <summary>
	/// 開始時間取得.
	/// </summary>
	private DateTime openTime;
	
	/// <summary>
	/// ドラゴン名のテキスト.
	/// </summary>
	[SerializeField]
	private UILabel dragonNameLabel;
	/// <summary>
	/// コインのテキスト.
	/// </summary>
	[SerializeField]
	private UILabel coinLabel;
	/// <summary>
	/// ジュエルのテキスト.
	/// </summary>
	[SerializeField]
	private UILabel jewelLabel;
	/// <summary>
	/// フードのテキスト.
	/// </summary>
	[SerializeField]
	private UILabel foodLabel;
	
	/// <summary>
	/// ドラゴンSsSprite.
	/// </summary>
	[SerializeField]
	private SsSprite ssDragon;
	/// <summary>
	/// ドラゴンの卵のスプライト.
	/// </summary>
	[SerializeField]
	private UISprite dragonEgg;
	/// <summary>
	/// 属性レアイメージのスプライト.
	/// </summary>
	[SerializeField]
	private UISprite rareImage;
	/// <summary>
	/// The panel that draws rareImage. Update raises its render queue so the badge draws on top of
	/// the dragon's materials.
	/// </summary>
	[SerializeField]
	private UIPanel rarePanel;
	
	/// <summary>
	/// 入手可能卵.
	/// </summary>
	private int _availableEgg;
	/// <summary>
	/// Stored by Initalize only; nothing shown here invokes it.
	/// </summary>
	private Action<int> _callback;
	
	/// <summary>
	/// アドレス属性名パーツ.
	/// </summary>
	const string RareFormat = "Icon_Sim_Lmt_Element{0}Reality{1}";
	
	/// <summary>
	/// ジュエルパック選択ダイアログ参照用.
	/// </summary>
	private JewelPackSelectionDialog selection;
	
	/// <summary>
	/// 価値倍数表示ラベル.
	/// </summary>
	[SerializeField]
	private UILabel valueMultLabel;

	// 日付表示修正
	private bool offerOffsetInit = false;
	
	/// <summary>
	/// Makes sure the render-queue adjustment in Update happens just once.
	/// </summary>
	bool fixRareRenderQueue = false;
	
	/// <summary>
	/// Loop runs for as long as this component stays enabled. Unity stops a MonoBehaviour's
	/// coroutines when it is disabled, and enabling it again starts a fresh loop.
	/// </summary>
	void OnEnable()
	{
		StartCoroutine(Loop());
	}
	void OnDisable()
	{
	}
	
	/// <summary>
	/// ジュエルパック画面のイニシャライズ処理.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Initalize(MasterJewelPack data, JewelPackSelectionDialog select = null, Action<int> callback = null)
	{
		// CountDown is called at once so the remaining-time label has text before Loop's first 0.5
		// s tick.
		this.openTime = DinoDateTime.GetDinosaurPstTime(false);
		CountDown();

		// The title key is built from the grade, so grade 2 looks up "JewelPackGrade2".
		dialogTitle.text = Localization.Get(string.Format("JewelPackGrade{0}",data.grade));
		coinLabel.text = string.Format("{0}", data.coinAmount);
		jewelLabel.text = string.Format("{0}", data.jewelCost);
		foodLabel.text = string.Format("{0}", data.foodAmount);
		
		dragonEgg.spriteName = string.Format("Egg{0:D3}", data.dragonId);
		// Stores the dragon id, which is also the egg that is granted on purchase.
		_availableEgg = data.dragonId;
		
		SetMotionData(data.dragonId);
		
		// 自身のページの基準カメラを使用できるようにする
		SetAnchorCamera(Page_Kind.MAIN, null, false);
		
		// Clears the billing busy flag when the dialog opens, so a busy state left over from
		// earlier does not stay set.
		BillingManager.SetBillingBusy(false);
		
		selection = select;
		_callback = callback;
		
		// Payment and the close callback read the pack from this field, so Initalize must run
		// before any button is handled.
		_masterJewelPack = data;
		
		valueMultLabel.text = string.Format("x{0}",data.packValue);
	}
	
	void Update()
	{
		if (!offerOffsetInit)
		{
			// Done in the first frame, after the label has been laid out, so its width is known.
			// The time label starts 12 units past the end of the "offer ends" text; a width of 100
			// puts it at x = 112.
			remainingTimeLabel.transform.localPosition = new Vector3(offerEndLabel.width + 12, 0, 0);
			offerOffsetInit = true;
		}

		if (!fixRareRenderQueue)
		{
			// Takes the highest queue of all the dragon's materials and adds 50. Materials at 3000
			// and 3010 give the rare panel 3060, so the badge draws over the dragon.
			Material[] materials = ssDragon.GetComponent<Renderer>().materials;
			int maxRenderQueue = 0;
			foreach (Material material in materials)
			{
				if (material.renderQueue > maxRenderQueue)
				{
					maxRenderQueue = material.renderQueue;
				}
			}
			this.rarePanel.startingRenderQueue = maxRenderQueue + 50;
			fixRareRenderQueue = true;
		}
	}
	
	/// <summary>
	/// 入手ドラゴンのモーションデータセット.
	/// </summary>
	/// <param name="dragonID">Dragon ID.</param>
	private void SetMotionData(int dragonID)
	{		
		ssDragon.Pause();
		ssDragon.Animation = DinosaurLib.Util.MakeCharaSsAnimation(DinosaurLib.Util.SSFileKind.DragonRGBA, dragonID, Dinosaur.Generation.GENERATION_2ND);
		ssDragon.AnimFrame = 0f;
		ssDragon._startAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.startFlame[4];
		ssDragon._endAnimeFrame   = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.endFlame[4];
		ssDragon.ResetAnimationStatus();
		ssDragon.Play();
		
		// The master name is used as the label text after the words "Dragon", "Monster" and their
		// Japanese equivalents are removed. Replace is case-sensitive, and TrimEnd removes only
		// the trailing space this leaves, so "Fire Dragon" becomes "Fire".
		string dragonName = DApiReceiverData.dinosaurMasters[dragonID - 1].name; ;
		dragonName = dragonName.Replace("Dragon",string.Empty);
		dragonName = dragonName.Replace("Monster",string.Empty);
		dragonName = dragonName.Replace("ドラゴン",string.Empty);
		dragonName = dragonName.Replace("モンスター",string.Empty);
		dragonName = dragonName.TrimEnd();
		dragonNameLabel.text = dragonName;
		
		this.rareImage.spriteName = string.Format(RareFormat,
			DApiReceiverData.dinosaurMasters[dragonID - 1].dinosaurAttributeId, (int)DApiReceiverData.dinosaurMasters[dragonID - 1].rarity);
		
		// MakePixelPerfect resizes the widget to the native size of the new sprite, since badges
		// can differ in size.
		this.rareImage.MakePixelPerfect();
	}
	
	
	/// <summary>
	/// ダイアログ下部にあるボタン関連メッセージレシーバ.
	/// </summary>
	/// <param name="name">Name.</param>
	public void ButtonMessageReceiver(string name)
	{
		// Purchase and close are both blocked while another dialog is busy, which also prevents a
		// second purchase during a transition.
		if (BusyDialog()) { return; }
		
		switch (name)
		{
		case "PurchaseButton":
			Payment();
			break;
		case "Close":
			this.CloseDialog(true, true);
			break;
		}
	}

	private IEnumerator Loop()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.5f);
			CountDown();
		}
	}

	private void CountDown()
	{
		// The remaining time is always taken from the first entry of masterJewelPacks, whichever
		// pack this dialog is showing.
		var remaintime = LimitedTimeManager.GetJewelPackRemainingTimeLeft(DApiReceiverData.masterJewelPacks[0]);
		remainingTimeLabel.text = Util.StrRemainingTime(remaintime);
	}
	
	private void Payment()
	{
			DebugPlayMode.Log("JewelPackDialog PaymentFinishCallBack");
			
			// The purchase goes ahead when the cost equals the balance, which leaves 0 jewels.
			// With a cost of 50 and 40 jewels, a shortage dialog asking for 50 opens and nothing
			// changes.
			if (_masterJewelPack.jewelCost > DApiReceiverData.playerData.statusInfo.jewels)
			{
				CreateShortageDialog(ShortageDialog.Value.jewel, _masterJewelPack.jewelCost);
				return;
			}
			
			// The whole trade is applied to the local player data first: jewels go down, and
			// coins, food and one storage egg go up. The main GUI's egg counter is refreshed after
			// this.
			DApiReceiverData.playerData.statusInfo.jewels -= _masterJewelPack.jewelCost;
			DApiReceiverData.playerData.statusInfo.coins += _masterJewelPack.coinAmount;
			DApiReceiverData.playerData.statusInfo.foods += _masterJewelPack.foodAmount;
			
			Util.AddHavingStorageEggs(_masterJewelPack.dragonId);
			MainGUI mainGUI = MainGUI.GetMainGUI();
			mainGUI.SetEggStorageNumber();
			
			GameObject limitedPackEggDialog;
			// The egg dialog is made a child of this dialog with zero scale and z = 10. Its close
			// callback is what finally closes this dialog and the selection dialog.
			limitedPackEggDialog = Instantiate(Resources.Load("Prefab/Dialog/LimitedPackEggDialog")) as GameObject;
			limitedPackEggDialog.transform.parent = gameObject.transform;
			limitedPackEggDialog.transform.localScale = new Vector3(0, 0, 0);
			limitedPackEggDialog.transform.localRotation = new Quaternion(0, 0, 0, 0);
			limitedPackEggDialog.transform.localPosition = new Vector3(0, 0, 10);
			           
			LimitedPackEggDialog eggDialog = limitedPackEggDialog.GetComponent<LimitedPackEggDialog>();
			eggDialog.Initialize(_masterJewelPack.dragonId, CloseJewelPackDialogCallback);
			
				// 効果測定ログ
				EffectMeasureManager.AddUsedValueData(
							EnumEffectMeasureCategory1.TRADE_JEWEL_PACK,
							EnumEffectMeasureCategory2.BUY,
							EnumMasterDataParam.DINO_KIND_MEAT,
							_masterJewelPack.id,
							_masterJewelPack.jewelCost,
							0
							);

			// Sends the changed player data after the local values have been updated.
			AccountManager.SendPlayerData (null, AccountManager.PlayerDataSaveMode.Normal);
			
			// Records the grade as bought right away, so the pack stays sold out even if the egg
			// dialog's callback never runs. The callback records it again.
			SaveJewelPackStatus(_masterJewelPack.grade);
	}
	
	/// <summary>
	/// 不足ダイアログ生成.
	/// </summary>
	/// <param name="type">Type.</param>
	public void CreateShortageDialog(ShortageDialog.Value type, int needValue)
	{
		
		GameObject shortageDialog;
		shortageDialog = Instantiate
			(	Resources.Load
			(	"Prefab/AlertDialog/ShortageDialog"))
			as GameObject;
		shortageDialog.transform.parent = gameObject.transform;
		shortageDialog.transform.localScale = new Vector3(0, 0, 0);
		shortageDialog.transform.localRotation = new Quaternion(0, 0, 0, 0);
		shortageDialog.transform.localPosition = new Vector3(0, 0, 10);
		shortageDialog.GetComponent<ShortageDialog>().Initalize
		(	type,
			needValue,
			gameObject,
			Page_Kind.MAIN,
			null);
		ShortageDialog shortage = shortageDialog.GetComponent<ShortageDialog>();
		
		UIPanel panel = shortage.GetComponent<UIPanel>();
		panel.renderQueue = UIPanel.RenderQueue.StartAt;
		// The shortage dialog's panel starts 200 render-queue steps above the dragon's material,
		// so it draws over the dragon sprite even though it is a child of this dialog.
		panel.startingRenderQueue = ssDragon.GetComponent<Renderer>().material.renderQueue + 200;
	}
	
	/// <summary>
	/// 画面を閉じる処理.
	/// </summary>
	private void CloseJewelPackDialogCallback()
	{
	
		// Marks the grade as bought, then sets that card to sold out and closes the selection
		// screen, and finally closes this dialog. selection is null when no selection dialog was
		// passed to Initalize, and then only this dialog closes.
		SaveJewelPackStatus(_masterJewelPack.grade);

		if (selection != null)
		{
			selection.DeactivateCard(_masterJewelPack.grade);
			selection.Close();
		}
		
		CloseDialog(true, true);
	}

	/// <summary>
	/// アイテムBOX購入のステータスをセーブする.
	/// </summary>
	/// <param name="grade">Grade.</param>
	private void SaveJewelPackStatus(int grade)
	{
		// The grade-to-slot mapping is 1→1, 2→0, 3→2. JewelPackSelectionDialog.Start reads the
		// same slots, so both places must change together. Any other grade is not recorded.
		switch(grade)
		{
		case 1:
			DApiReceiverData.playerData.jewelPackStatus[1] = 1;
			break;
		case 2:
			DApiReceiverData.playerData.jewelPackStatus[0] = 1;
			break;
		case 3:
			DApiReceiverData.playerData.jewelPackStatus[2] = 1;
			break;
		}
	}
}
