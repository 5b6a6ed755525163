/*
 * Lists the three jewel pack offers as cards and opens the detail dialog for the card that is
 * tapped. Start fills each card from the master pack with the same grade and marks a card sold out
 * when the player's jewelPackStatus slot for that grade is 1. After a purchase, JewelPackDialog
 * calls DeactivateCard and Close. The remaining offer time is redrawn every physics step.
 */
using UnityEngine;
using DinosaurLib;

/// <summary>
/// ジュエルパック購入画面.
/// </summary>
public class JewelPackSelectionDialog : Dialog
{
	/// <summary>
	/// 自身のプレハブパス.
	/// </summary>
	public const string PrefabPath = "Prefab/Dialog/JewelPackSelectionDialog";
	
	/// <summary>
	/// 白の卵パック.
	/// </summary>
	[SerializeField]
	private JewelPackCard grade1Pack;
	/// <summary>
	/// 緑の卵パック.
	/// </summary>
	[SerializeField]
	private JewelPackCard grade2Pack;
	/// <summary>
	/// 虹の卵パック.
	/// </summary>
	[SerializeField]
	private JewelPackCard grade3Pack;
	/// <summary>
	/// ジュエルパック終了の表示ラベル
	/// </summary>
	[SerializeField]
	private UILabel offerEndLabel;
	/// <summary>
	/// ジュエルパック終了までの表示ラベル
	/// </summary>
	[SerializeField]
	private UILabel remainingTimeLabel;
	
	// 日付表示修正
	private bool offerOffsetInit = false;
	
	void Awake()
	{
		
	}
	
	/// <summary>
	/// ジュエルパック画面ダイアログ生成用メソッド
	/// </summary>
	public void Initialize()
	{
		// 自身のページの基準カメラを使用できるようにする
		SetAnchorCamera(Page_Kind.MAIN, null, false);
	}
	
	void Start()
	{
		// The cards are filled in Start, so they reflect jewelPackStatus at the moment the dialog
		// appears. Grades other than 1 to 3 are ignored, and a grade that appears twice overwrites
		// its card.
		base.Start();
		foreach(MasterJewelPack pack in DApiReceiverData.masterJewelPacks)
		{
			switch(pack.grade)
			{
			case 1:
				grade1Pack.Initialize(pack);
				// Grade 1 reads slot 1, grade 2 slot 0 and grade 3 slot 2, the same mapping
				// JewelPackDialog.SaveJewelPackStatus writes.
				if(DApiReceiverData.playerData.jewelPackStatus[1] == 1)
				{
					grade1Pack.Deactivate();
				}
				break;
			case 2:
				grade2Pack.Initialize(pack);
				Debug.LogWarning(DApiReceiverData.playerData.jewelPackStatus[0]);
				if(DApiReceiverData.playerData.jewelPackStatus[0] == 1)
				{
					grade2Pack.Deactivate();
				}
				break;
			case 3:
				grade3Pack.Initialize(pack);
				if(DApiReceiverData.playerData.jewelPackStatus[2] == 1)
				{
					grade3Pack.Deactivate();
				}
				break;
			}
		}
	}
	
    /// <summary>
    /// ダイアログ上部にあるボタン関連のメッセージレシーバ.
    /// </summary>
    /// <param name="name">Name.</param>
    private void ButtonMessageReceiver(string name)
	{
		switch (name)
		{
		case "Close":
			// 閉じる
			CloseDialog(true, true);
			
			break;
		case "CardBackPlat":
			// The button names map to grades like this: CardBackPlat is grade 1, CardBackGold
			// grade 2 and CardBackSilver grade 3. This dialog is passed along so the purchase can
			// update it.
			MainGUI.GetMainGUI().SetJewelPackDialog(grade1Pack.Data, this);
			break;
		case "CardBackGold":
			MainGUI.GetMainGUI().SetJewelPackDialog(grade2Pack.Data, this);
			break;
		case "CardBackSilver":
			MainGUI.GetMainGUI().SetJewelPackDialog(grade3Pack.Data, this);
			break;
		}
	}
	
	void Update()
	{
		// 日付表示修正
		if (!offerOffsetInit)
		{
			// Done once, in the first Update after layout. The time label sits 6 units past the
			// end of the "offer ends" text.
			remainingTimeLabel.transform.localPosition = new Vector3(offerEndLabel.width + 6, 0, 0);
			offerOffsetInit = true;
		}
	}

	/// <summary>
	/// Called by JewelPackDialog after a purchase so the card shows sold out without reopening the
	/// screen. Grades outside 1 to 3 do nothing.
	/// </summary>
	public void DeactivateCard(int cardGrade)
	{
		switch(cardGrade)
		{
		case 1:
			grade1Pack.Deactivate();
			break;
		case 2:
			grade2Pack.Deactivate();
			break;
		case 3:
			grade3Pack.Deactivate();
			break;
		}
	}
	
	private void FixedUpdate()
	{
		// Runs every fixed timestep and reads the time of the first master pack, the same source
		// JewelPackDialog uses.
		remainingTimeLabel.text = Util.StrRemainingTime(LimitedTimeManager.GetJewelPackRemainingTimeLeft(DApiReceiverData.masterJewelPacks[0]));
	}

	public void Close()
	{
		CloseDialog(true, true);
	}
}
