/*
 * Shows one area cell on the adventure map and reports taps on it. MassItem carries an area's
 * number, position and its master and per-player area records. Initalize fills the number labels
 * and then takes the boss or non-boss path, which picks a Status. That status's ordinal indexes
 * StatusData to choose the cell sprite. Initalize then decides whether the tutorial arrow
 * survives. A tap sends the MassItem to the root object as OnMassUnit.
 */
using UnityEngine;

/// <summary>
/// Input record for one map cell: the area number shown, a local position, and the master and
/// player data for the area.
/// </summary>
public class MassItem
{
    public int no { get; set; }
    public Vector3 localpos { get; set; }
    public DinosaurLib.BattleAreaInfo    masterBattleAreaInfo    { get; set; } //マスタエリア情報
    public DinosaurLib.BattleAreaInfoData battleAreaInfoData { get; set; } //データエリア情報
}

public class MassUnit : MonoBehaviour
{
	/// <summary>
	/// Indexed by the Status ordinal, so its order and count must match the enum's eight members.
	/// </summary>
	public static string[] StatusData = new string[]
	{
		"Icon_Battle_Adv_AreaPosition1",
		"Icon_Battle_Adv_AreaPosition3",
		"Icon_Battle_Adv_AreaPosition2",
		"Icon_Battle_Adv_AreaPosition4",
		"Icon_Battle_Adv_AreaPosition5",
		"Icon_Battle_Adv_AreaPosition6",
		"Icon_Battle_Adv_AreaPosition7",
		"Icon_Battle_Adv_AreaPosition8",
	};

    public UILabel no;
	public UILabel challengeAreaNo;    
	public UISprite image;
	
    MassItem     massItem;
    GameObject   _root;
	Status 		_status;

    public GameObject _arrow;
	
	#region Boss機能関連 05/16
	
	[SerializeField]
	public enum Status
	{
		/// <summary>
		/// Area未クリア、KEY未所持
		/// </summary>
		NoClearKey,
	
		/// <summary>
		///  Area クリア済み
		/// </summary>
		AreaClear,
	
		/// <summary>
		/// 次のエリア、KEY所持
		/// </summary>
		NextArea,
	
		/// <summary>
		/// Area未クリア、KEY所持
		/// </summary>
		NoClearNoKey,

		/// <summary>
		/// 次のエリア、KEY未所持
		/// </summary>
		NextAreaKey,
		
		/// <summary>
		/// Boss戦未クリア
		/// </summary>
		bossNoClear,

		/// <summary>
		/// Boss戦 再戦可能
		/// </summary>
		bossPlay,

		/// <summary>
		/// Boss戦 クリア済み
		/// </summary>
		bossClear,
	}
	
	#endregion
	
	private void Awake()
	{
	}
	
	/// <summary>
	/// Initial...   
	/// </summary>
	/// <param name="itemInfo">Item info.</param>
	/// <param name="root">Root.</param>
	public void Initalize( MassItem itemInfo, GameObject root )
    {
        // Both fields must be set before the setting methods and ButtonMessageReceiver run, since
        // they dereference them.
        massItem   = itemInfo;
        _root                = root;
        
        no.text= massItem.no.ToString();
        challengeAreaNo.text= massItem.no.ToString();
		
		// Starts by showing challengeAreaNo; the setting methods switch to no for cleared and next
		// areas.
		no.enabled = false;
		challengeAreaNo.enabled = true;
		
		// ボスエリアの場合のみ特殊処理
		if( itemInfo.masterBattleAreaInfo.bossDragonId > 0 )
		{
			BossMassSetting();
		}
		else
		{
			NoBossMassSetting();
		}
		
		CheckTutorial();
    }
	
	private void BossMassSetting ()
	{
		// Cleared bosses use bossClear. Otherwise, a boss area directly after the player's last
		// cleared area uses bossPlay: cleared area 11 and boss area id 12 give bossPlay. Anything
		// else stays bossNoClear.
		Status _massStatus = Status.bossNoClear;
				
		if (massItem.battleAreaInfoData.clearCnt > 0)
		{
			_massStatus = Status.bossClear;
		}
		else if (DinosaurLib.DApiReceiverData.playerData.clearAreaId + 1 == massItem.masterBattleAreaInfo.id)
		{
			_massStatus = Status.bossPlay;
		}
		
		image.spriteName = StatusData[(int)_massStatus];
        image.MakePixelPerfect();
		
		// The same cleared-or-next test as above picks the no label.
		if (massItem.battleAreaInfoData.clearCnt > 0 || DinosaurLib.DApiReceiverData.playerData.clearAreaId + 1 == massItem.masterBattleAreaInfo.id)
		{
			no.enabled = true;
			challengeAreaNo.enabled = false;	
		}
		
		// Boss cells move both labels and enlarge the tap collider to fit the boss sprite.
		no.gameObject.transform.localPosition = new Vector3(71, -98, 0);
		challengeAreaNo.gameObject.transform.localPosition = new Vector3(71, -98, 0);
		
		// タッチボタンの大きさを調整
		BoxCollider _con = image.gameObject.GetComponent<BoxCollider>();
		_con.center = new Vector3(70f, -49.0f, 0f);
		_con.size   = new Vector3(145f, 105.0f, 0f);
	}

	private void NoBossMassSetting ()
	{
		// The default when the area is neither cleared nor next and no key is needed.
		_status = Status.NoClearNoKey;
		
		// イベントの時はKeyがいらない
		bool needKey = false;
		// エリアに必要なドラゴン種類
		if (CheckNecessityDragonKindCount () && !AdventureGUI.eventFlag)
		{
			needKey = true;
		}
	
		// Cleared wins over next. The next area then splits on needKey, and any other area uses
		// NoClearKey only when needKey is set.
		if (massItem.battleAreaInfoData.clearCnt > 0)
		{
			_status = Status.AreaClear;
			no.enabled = true;
			challengeAreaNo.enabled = false;
		}
		else if (DinosaurLib.DApiReceiverData.playerData.clearAreaId + 1 == massItem.masterBattleAreaInfo.id)
		{
			if (needKey)
			{
				_status = Status.NextAreaKey;
			}
			else
			{
				_status = Status.NextArea;
			}
		
			no.enabled = true;
			challengeAreaNo.enabled = false;
		}
		else if (needKey)
		{
			_status = Status.NoClearKey;
		}
		
		image.spriteName = StatusData[(int)_status];
        image.MakePixelPerfect();
	}
	
	/// <summary>
	/// Checks the necessity dragon kind count.
	/// </summary>
	/// <returns><c>true</c>, if necessity dragon kind count was checked, <c>false</c> otherwise.</returns>
	private bool CheckNecessityDragonKindCount ()
	{
		// Returns true only when the area needs a positive number of dragon kinds and the
		// collection count is below it. Needing 10 with 7 collected gives true; needing 0 gives
		// false.
		bool enoughDragonKind = false;
	
		// 必要なドラゴン種数
		int necessaryDragonNum = DinosaurLib.DApiAccess.GetAreaNecessityDragonKindCount (massItem.battleAreaInfoData.areaId);
	
		if (necessaryDragonNum > 0)
		{
			// 図鑑に登録しているドラゴン種数
			int collectNumber = 0;
	
			collectNumber = CountDragonCollection ();
	
			if (necessaryDragonNum > collectNumber)
			{
				enoughDragonKind = true;
			}
		}
	
		return enoughDragonKind;
	}
	
	/// <summary>
	/// Counts the dragon collection.
	/// </summary>
	/// <returns>The dragon collection.</returns>
	private int CountDragonCollection ()
	{
		return Dinosaur.CountDragonCollection();
	}
	
    public void ButtonMessageReceiver( string buttonName )
    {
        switch(buttonName)
        {
            case "MassCollider":
            case "massImg":

	            // The arrow is removed before the root is notified of the tap.
	            TutorialAction();
				
                _root.SendMessage( "OnMassUnit", massItem);		

				// Boss cells reapply the enlarged collider bounds on every tap.
				if( massItem.masterBattleAreaInfo.bossDragonId > 0 )
				{
					// タッチボタンの大きさを調整
					BoxCollider _con = image.gameObject.GetComponent<BoxCollider>();
					_con.center = new Vector3(70f, -49.0f, 0f);
					_con.size   = new Vector3(145f, 105.0f, 0f);
				}			

                break;
            default:
                // Any button name other than the two handled above is logged as an error and
                // otherwise ignored.
                DebugPlayMode.LogError("ERROR: MassUnit.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                break;
        }
    }

   	/// <summary>
	/// チュートリアルチェック
	/// </summary>
 	private void CheckTutorial()
 	{
		// Cells numbered above 5 never keep the arrow.
		if (massItem.no > 5)
		{
			Destroy(_arrow.gameObject);
			return;
		}
		
		if(TutorialController.InTutorialNow())
		{
			int tutorialEvent = TutorialController.GetCurrentTutorialEvent();
			
			switch(tutorialEvent)
			{
				case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1:
					// In the first attack-area tutorial step, only cell 1 keeps its arrow. At
					// later counts of that step, cells 1 to 5 keep theirs, and any other tutorial
					// event removes them.
					if (TutorialController.tutorialCount == 1)
					{
						// 1回目の矢印マークは1番マスのみに表示
						if (massItem.no == 1)
						{
							//nop
						}
						else
						{
							Destroy(_arrow.gameObject);
						}
					}
					break;
				default:
					Destroy(_arrow.gameObject);
					break;
			}
		}
		else
		{
			Destroy(_arrow.gameObject);
		}
 	}

   	/// <summary>
	/// チュートリアル次スクリプトに自動で移るために矢印を消したり
	/// </summary>
	private void TutorialAction()
	{
		// The null check matters because CheckTutorial may have destroyed the arrow already, and
		// Unity compares destroyed objects equal to null.
		if(TutorialController.InTutorialNow() && _arrow != null)
		{
			// チュートリアル実行時のみ矢印を消す
			Destroy(_arrow.gameObject);
		}
	}    
}
