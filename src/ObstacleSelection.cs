/*
 * Builds the sub-menu for a selected obstacle and handles its taps. Initalize must run first: it
 * stores the obstacle, sets the title and makes one button. When cData.canceling is 1 that button
 * is an eliminate button showing the coin cost; otherwise it is a speed-up button with a
 * countdown. ButtonMessageReceiver dispatches on the button's object name.
 */
using UnityEngine;
using DinosaurLib;

//--------------------------------
// 障害物のサブメニュー
//
public class ObstacleSelection : MainSelection
{
	/// <summary>
	/// Set only by Initalize; every other method reads it without a null check.
	/// </summary>
	Obstacle	_obstacle;

	public ObstacleSelection()
	{
	}

	public void Initalize(Obstacle obstacle)
	{
		_obstacle = obstacle;
		this.SetTitle(_obstacle.cMaster.name);
		this.MakeButton();
	}

	//------------------------
	// create Button
	// ButtonPanelより前に............おっと(=、=)＜
	private void MakeButton()
	{
		GameObject prefab 	= Resources.Load( buttonPrefabPath ) as GameObject;
		GameObject	temp;

		if (_obstacle.cData.canceling == 1)
		{
			// 妨害物消去
			temp = GameObject.Instantiate( prefab ) as GameObject;
			SetButtonImage(temp, _prefab, "Icon_Sim_Main_ObjectEliminate", false, false);
			temp.name = "eliminate";
			this.SetButtonName( temp, Localization.Get("MainPageEliminateButton") );
			MainSelectButton	button = temp.GetComponent<MainSelectButton>();
			button._upLabel.enabled	= true;
			button._upLabel.text 	= "-$" + Util.ChangeUnit(_obstacle.cMaster.coinsToBuy, false);
			SetButtonPostion(temp, _buttonNo);
		}
		else
		{
			// スピードアップ
			temp = GameObject.Instantiate( prefab ) as GameObject;
			SetButtonImage( temp, _prefab, "Icon_Sim_Main_ObjectSpeedUP", false, false );
			temp.name = "finish";
			this.SetButtonName( temp, Localization.Get("MainPageFinishButton") );
			this.SetButtonPostion( temp, _buttonNo );
			// The countdown receives the total removal time, truncated to whole seconds, and the
			// time removal began.
			this.SetUpFinishButton( temp, (int)_obstacle.fEliminateTime, _obstacle.cData.cancelingBeginDateTime, 0 );
		}
	}

	//------------------------
	// Button Receiver
	//
	private void ButtonMessageReceiver(string buttonName)
	{
		//ダイアログが開いていたら無反応
		if( Dialog.BusyDialog() ) return;
		// CheckTutorial always returns true here, so only an open dialog can block a tap.
		if( !CheckTutorial() ) return;
		
		switch(buttonName)
		{
		// 妨害物消去
		case "eliminate":
            // Level and area are checked before cost. If both fail, the area message is shown,
            // because the inner check tests area first.
            if (CalcPlayerLv.CalcLv() >= _obstacle.cMaster.level && DApiReceiverData.playerData.clearAreaId >= _obstacle.cMaster.releaseArea )
            {
                // With enough coins removal starts and MainGUI reselects the obstacle; otherwise a
                // coin shortage dialog opens with the required amount.
                if ( _obstacle.cMaster.coinsToBuy <= DApiReceiverData.playerData.statusInfo.coins)
                {
                    _obstacle.MEliminateObstacle();
                    MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SelectObstacleObject(_obstacle));
                }
                else
                {
                    MainGUI.GetMainGUI().SetShortageDialog(ShortageDialog.Value.coin, _obstacle.cMaster.coinsToBuy, null);
                }
            }
            else
            {
                if (DApiReceiverData.playerData.clearAreaId < _obstacle.cMaster.releaseArea)
                {
                    MainGUI.GetMainGUI().SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"),
                        string.Format(Localization.Get("NoAreaObstacleText"), _obstacle.cMaster.releaseArea), false);
                }
                else
                {
                    MainGUI.GetMainGUI().SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"),
                        string.Format(Localization.Get("NoLevelObstacleText"), _obstacle.cMaster.level), false);
                }
            }
			break;

		// スピードアップ
		case "finish":
			int 	secTemp		= (int)(DinoDateTime.GetDinosaurPstTime(false) - _obstacle.cData.cancelingBeginDateTime).TotalSeconds;
			int 	remainTime	= (int)_obstacle.fEliminateTime - secTemp;
			// The finish dialog gets the total time and the start time rather than a remaining
			// value.
			MainGUI.GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Eliminate, (int)_obstacle.fEliminateTime, _obstacle.cData.cancelingBeginDateTime, _obstacle.gameObject, 0);
			break;
		}
	}

	//------------------------
	// チュートリアル中の制限チェック
	//
	private bool	CheckTutorial()
	{
		return true;
	}
}
