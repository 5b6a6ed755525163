/*
 * Runs a guild-creation form. Start resets the labels and inputs to defaults, and
 * ButtonMessageReceiver routes named button presses to handlers that cycle the join type, step the
 * nec-trophy value, open the badge and country pickers, or start creation. The labels hold the
 * chosen values and are read back by InputButton and GetMakeGuildInfo, so the nec-trophy label
 * must always contain an integer. Creation runs in order: MakeGuild validates and asks for
 * confirmation, CallBackMakeGuild deducts coins and sends the create request, CreateGuildReceiver
 * requests the player's guild info on success, and CreateGuildAfterReceiver stores it and
 * refreshes the guild dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildMake : MonoBehaviour {
	[SerializeField]
	private UILabel _makeBtnValue;
	[SerializeField]
	private UILabel _guildNameValue;
	[SerializeField]
	private UILabel _descriptionValue;
	[SerializeField]
	private UILabel _typeValue;
	[SerializeField]
	private UILabel _nectrophyValue;
	[SerializeField]
	private UILabel _locationValue;
	[SerializeField]
	private UISprite _badgeIcon;
	[SerializeField]
	private UIInput _guildNameInput;
	[SerializeField]
	private UIInput _descriptionInput;
	[SerializeField]
	private Collider _makeBtnCollider;
	[SerializeField]
	private ButtonBase _makeBtnButtonBase;
	/// <summary>
	/// Badge number, formatted as three digits into the sprite name (7 becomes
	/// "Icon_Clan_Clan_Badge007") and sent as coatArms.
	/// </summary>
	private int _selectBadgeNo;
	/// <summary>
	/// Cycled among three join types by InputButton; its int value is sent as the guild type.
	/// </summary>
	private DinosaurLib.GuildSettingParam.JoinType _selectedJoinType;
	
	//矢印ボタンの判定
	public const int TYPE_LEFT_BTN = 1;
	public const int TYPE_RIGHT_BTN = 2;
	public const int NECTROPHY_LEFT_BTN = 3;
	public const int NECTROPHY_RIGHT_BTN = 4;
	
	//ギルドを作るの値段
	public const int MAKE_GUILD_COIN = 1000;

	//入力できるネクトロフィーの値
	public const int NECTROPHY_CHANGE_NUM = 200;
	/// <summary>
	/// 4600 is 23 steps of 200, so stepping up from 0 lands exactly on the maximum before wrapping.
	/// </summary>
	public const int NECTROPHY_MAX_NUM = 4600;

	//ギルド名と説明文の長さゲーム上の最小値と最大値
	private const int CHECK_GUILD_NAME_LENGTH = 2;
	/// <summary>
	/// The description limit is checked after line breaks are removed; the name minimum applies to
	/// the trimmed name in OnGuildNameChange.
	/// </summary>
	private const int DESCRIPTION_MAX_LENGTH = 150;

    /// <summary>
    /// Resetting here makes the form open with defaults and the Make button disabled.
    /// </summary>
    private void Start() {
		ResetAllData();
	}

	/// <summary>
	/// Presses are ignored while a dialog is busy, so a second dialog cannot be stacked; unknown
	/// names match no case and do nothing.
	/// </summary>
	private void ButtonMessageReceiver( string val ) {
		DebugPlayMode.Log("ButtonMessageReceiver val:" + val);
		if(Dialog.BusyDialog()) {
			return;
		}
		switch(val) {

			case "TypeLeftBtn":
				InputButton(TYPE_LEFT_BTN);
				break;
				
			case "TypeRightBtn":
				InputButton(TYPE_RIGHT_BTN);
				break;

			case "NecTrophyLeftBtn":
				InputButton(NECTROPHY_LEFT_BTN);
				break;

			case "NecTrophyRightBtn":
				InputButton(NECTROPHY_RIGHT_BTN);
				break;
			
			case "BadgeBrowseBtn":
				SetBadgeBrowseDialog();
				break;

			case "LocationBrowseBtn":
				SetLocationBrowseDialog();
				break;

			case "MakeBtn":
				MakeGuild();
				break;			
		}
	}

	/// <summary>
	/// Restores every field to its default. The nec-trophy label is set to "0" because later code
	/// parses it as an integer, and the location comes from the device country code.
	/// </summary>
	public void ResetAllData() {
		_guildNameValue.text = string.Empty;
		_guildNameInput.value = string.Empty;
		_selectBadgeNo = 1;
		ChangeBadgeIcon(string.Format("Icon_Clan_Clan_Badge{0:d3}", _selectBadgeNo));
		_descriptionValue.text = string.Empty;
		_descriptionInput.value = string.Empty;
		_selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne;
		_typeValue.text = Localization.Get ("GuildSelectType_1");
		_nectrophyValue.text = 0.ToString ();
		if (PlatformManager.GetLocalCountryCode () == "JP") {
			_locationValue.text = guildLocalCode.Get("JP");
		}else{
			_locationValue.text = guildLocalCode.Get("INTERNATIONAL");
		}
		_makeBtnValue.text = MAKE_GUILD_COIN.ToString();
		
		// Disables Make until OnGuildNameChange sees a long enough name; it has no effect if the
		// collider is already disabled.
		SetMakeBtnActive ( false );
	}

	//ギルド作成ボタンの入力確認から作成確認受付まで
	//***************************************************************
	public void MakeGuild() {
		// InputCheck has already shown its own error dialog when it fails.
		if(!InputCheck()) {
			return;
		}
		// The Yes/No answer arrives as the bool in CallBackMakeGuild.
		GuildRoom.GetGUI().SetYesNoDialog(Dialog.ICON_TYPE.ClanDefault,
		                                  Localization.Get("GuildCreateQuestionTitle"),
		                                  Localization.Get("GuildCreateQuestionInfo"),
		                                  CallBackMakeGuild);
	}

	//入力チェック
	//***************************************************************
	private bool InputCheck() {
		// Checks run in order (name content, description content, description length) and stop at
		// the first failure, so only one dialog appears. Name length is not checked here; the
		// disabled Make button enforces it.
		bool resultB = true;
		if(!DinosaurLib.Util.UserInputErrorcheck(_guildNameInput.value)) {
			GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanDefault,
			                               Localization.Get("UserErrorInputTitle"),
			                               Localization.Get("UserErrorInputInfo"),
			                               CallbackGuildNameError);
			resultB = false;
		}else if(!DinosaurLib.Util.UserInputErrorcheck(_descriptionInput.value)) {
			GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanDefault,
			                               Localization.Get("UserErrorInputTitle"),
			                               Localization.Get("UserErrorInputInfo"),
			                               CallbackDescriptionError);
			resultB = false;
		}else if(!DinosaurLib.Util.UserInputMaxLengthCheck(DinosaurLib.Util.UserInputDeleteNewLine(_descriptionInput.value),
		                                                   DESCRIPTION_MAX_LENGTH)) {
			// Line breaks are stripped before counting, matching what GetMakeGuildInfo sends.
			GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanDefault,
			                               Localization.Get("UserDescriptionMaxLengthErrorTitle"),
			                               string.Format(Localization.Get("UserDescriptionMaxLengthErrorInfo"), DESCRIPTION_MAX_LENGTH),
			                               CallbackDescriptionError);
			resultB = false;
		}
		return resultB;
	}

	//メイクギルドの成否判定
	//***************************************************************
	private void CallBackMakeGuild(bool result) {
		if(result) {
			// The balance is checked against the locally held player data and reduced there before
			// the request is sent.
			if(DinosaurLib.DApiReceiverData.playerData.statusInfo.coins >= MAKE_GUILD_COIN) {
				DinosaurLib.DApiReceiverData.playerData.statusInfo.coins -= MAKE_GUILD_COIN;
				StartCoroutine(RequestCreateGuildAPI(AccountManager.GetStoragePlayerId(), 
				                                     GetMakeGuildInfo()));
			}else {
				// The shortage dialog is given the required amount, 1000 coins.
				GuildRoom.GetGUI().SetShortageDialog(ShortageDialog.Value.coin, 
				                                     MAKE_GUILD_COIN);
			}
		}
	}
	
	//ギルド作成リクエスト（第１段階）
	//***************************************************************
	private IEnumerator RequestCreateGuildAPI(int uid, 
	                                          DinosaurLib.GuildBaseInfo info) {
		// Shows the loading overlay; this component hides it only on the failure paths of the two
		// receivers.
		NowLoading.SetLoadingDragon(true, true);
		// Waits one frame before starting the request.
		yield return null;

		// Each request adds a new DApiAccess component, which reports its result by method name to
		// CreateGuildReceiver on this object.
		DinosaurLib.DApiAccess act = this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
		act.SetSendMsg(this.gameObject, "CreateGuildReceiver");
		yield return StartCoroutine(act.createGuild(uid, info));
	}

	//ギルド作成レスポンス（第１段階）
	//***************************************************************
	private void CreateGuildReceiver(DinosaurLib.DApiAccessResult p) {
		// Proceeds only when the transport succeeded and the server's result equals OK; both other
		// cases show the same generic error.
		if(p.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK) {
			DinosaurLib.GuildCreateRequest info = (DinosaurLib.GuildCreateRequest)p.apiObjData;
			if(info.result == (int)DinosaurLib.GuildSettingParam.CreateRequestReturnKind.OK) {
				// Second stage: fetches the player's guild info, which is routed to
				// CreateGuildAfterReceiver. The analytics events below fire before that stage
				// completes.
				DinosaurLib.DApiAccess act2 = this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
				act2.SetSendMsg(this.gameObject, "CreateGuildAfterReceiver");
				StartCoroutine(act2.GetGuildInfo(AccountManager.GetStoragePlayerId()));
				AppsFlyerManager.TrackEvent ("clan_join",  "2", 1);
				FirebaseManager.LogEvent("clan_join");
				TapjoyUnity.Tapjoy.TrackEvent ("Clan", "ClanJoin", "Create Clan", null, 0L);
			}else {
				NowLoading.SetLoadingDragon(false, true);
				GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanDefault,
				                               Localization.Get("GuildCreateErrorTitle"),
				                               Localization.Get("GuildCreateErrorInfo"),
				                               null);
			}
		}else {
			NowLoading.SetLoadingDragon(false, true);
			GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanDefault,
			                               Localization.Get("GuildCreateErrorTitle"),
			                               Localization.Get("GuildCreateErrorInfo"),
			                               null);
		}
	}

	//ギルド作成リクエスト（第２段階）
	//***************************************************************
	private void CreateGuildAfterReceiver(DinosaurLib.DApiAccessResult p) {
		string resultS = string.Format("CreateGuildAfterReceiver code:{0} p:{1}", p.code, p.msg);
		DebugPlayMode.Log(resultS);
		
		// Null data clears the stored guild. The player counts as joined only when the guild id is
		// positive and the manager reports the player's join status.
		if(p.apiObjData != null) {
			DinosaurLib.GuildBaseInfo info = (DinosaurLib.GuildBaseInfo)p.apiObjData;
			GuildManager.SetGuildBaseInfo(info);
			GuildManager.CheckGoalJoin();
			if(info.id > 0 && GuildManager.IsStatusJoin(AccountManager.GetStoragePlayerId())) {
				GuildManager.SetIsJoinGuild(true);
				GuildManager.SetOldGuildId(info.id);
				UpdateGuildDispInfo(GuildDialog.UpdateGuildInfo_Kind.CREATE);
			}else{
				GuildManager.SetIsJoinGuild(false);
				NowLoading.SetLoadingDragon(false, true);
			}
		}else {
			GuildManager.SetGuildBaseInfo(null);
			GuildManager.SetIsJoinGuild(false);
			NowLoading.SetLoadingDragon(false, true);
		}
	}

	//ギルド情報表示の更新
	//***************************************************************
	private void UpdateGuildDispInfo(GuildDialog.UpdateGuildInfo_Kind kind) {
		GuildDialog.GetGuildDialog().UpdateGuildDispInfo(kind);
	}


	//メイクギルドの入力値
	//***************************************************************
	public DinosaurLib.GuildBaseInfo GetMakeGuildInfo() {
		// Built from the labels, not the input fields. The nec-trophy label is parsed as an int,
		// and the location name is mapped back to a country code.
		return new DinosaurLib.GuildBaseInfo() {
			name = DinosaurLib.Util.UserInputDeleteNewLine(_guildNameValue.text.Trim()),
			coatArms = _selectBadgeNo,
			Introduction = DinosaurLib.Util.UserInputDeleteNewLine(_descriptionValue.text),
			type = (int)_selectedJoinType,
			necTrophy = int.Parse(_nectrophyValue.text.Trim()),
			localCountryCode = GuildManager.GetCountryCodeByName(_locationValue.text.Trim())
		};
	}

	//入力ボタンによる値の切り替え
	//***************************************************************
	public void InputButton(int choosean) {
		// Parsed on every call so all four branches start from the displayed value.
		int nectrophy = int.Parse (_nectrophyValue.text.Trim ().ToString ());

		// Left cycles AnyOne to NotParticipation to ApplicationRequired and back to AnyOne; right
		// runs the reverse. Label keys 1 to 3 match these types in the same order.
		if (choosean == TYPE_LEFT_BTN) {
			if (_selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildApplicationRequired) {
				_selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne;
				_typeValue.text = Localization.Get ("GuildSelectType_1");
			} else if (_selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildNotParticipation) {
				_selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildApplicationRequired;
				_typeValue.text = Localization.Get ("GuildSelectType_2");
			} else if (_selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne) {
				_selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildNotParticipation;
				_typeValue.text = Localization.Get ("GuildSelectType_3");
			}
		} else if (choosean == TYPE_RIGHT_BTN) {
			if (_selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne) {
				_selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildApplicationRequired;
				_typeValue.text = Localization.Get ("GuildSelectType_2");
			} else if (_selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildApplicationRequired) {
				_selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildNotParticipation;
				_typeValue.text = Localization.Get ("GuildSelectType_3");
			} else if (_selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildNotParticipation) {
				_selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne;
				_typeValue.text = Localization.Get ("GuildSelectType_1");
			}
		} else if (choosean == NECTROPHY_LEFT_BTN) {
			//0の場合は4600に
			if (nectrophy <= 0) {
				nectrophy = NECTROPHY_MAX_NUM;
			} else {
				// Steps down by 200, for example 400 to 200 and 200 to 0; starting from 0, values
				// stay on multiples of 200 within 0 to 4600.
				nectrophy -= NECTROPHY_CHANGE_NUM;
			}
			_nectrophyValue.text = nectrophy.ToString ();
		} else if (choosean == NECTROPHY_RIGHT_BTN) {
			//4600の場合は0に
			if (nectrophy >= NECTROPHY_MAX_NUM) {
				nectrophy = 0;
			} else {
				// For example, 4400 becomes 4600, and the next press wraps to 0.
				nectrophy += NECTROPHY_CHANGE_NUM;
			}
			_nectrophyValue.text = nectrophy.ToString ();
		}
	}

	//エンブレム選択画面の表示
	//***************************************************************
    public void SetBadgeBrowseDialog() {
		// The picker returns the chosen badge number through CallbackBadgeBrowse.
		GuildRoom.GetGUI().SetGuildCoatArmsDialog(gameObject, CallbackBadgeBrowse);
    }

	//エンブレム選択コールバック
	//***************************************************************
	private void CallbackBadgeBrowse(int no) {
		// Stored so that GetMakeGuildInfo sends the same number the icon shows.
		_selectBadgeNo = no;
		ChangeBadgeIcon(string.Format("Icon_Clan_Clan_Badge{0:d3}", no));
	}

	private void ChangeBadgeIcon(string badgeIconName) {
		_badgeIcon.spriteName = badgeIconName;
	}
	
	//所属国選択パネルの表示
	public void SetLocationBrowseDialog() {
		// Passes this object and the make-screen kind to the picker; the chosen country name is
		// expected back through the public ChangeLocationLabel.
		GuildRoom.GetGUI().SetGuildInfoCardsCountryDialog(gameObject, (int)DinosaurLib.GuildSettingParam.ScreenCountryCodeChoosean.Guild_Make_View);
	}

	//所属国を変更して表示するための文字型変数の受け答え
	//***************************************************************
	public void ChangeLocationLabel(string nameCountry) {
		// Holds the country name, not its code; GetMakeGuildInfo converts it back.
		_locationValue.text = nameCountry.ToString();
	}
		
	//ギルド名の入力終了
	public void OnGuildNameSubmit() {
		DebugPlayMode.Log("[Debug]ギルド名Submit");

		//スペースとかテキストが空だったら処理を飛ばして送信
		_guildNameInput.value = DinosaurLib.Util.UserInputDeleteNewLine(_guildNameInput.value);
		// Line breaks are removed and written back to the field before the content check runs.
		if(!DinosaurLib.Util.UserInputErrorcheck(_guildNameInput.value)) {
			GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanDefault,
			                               Localization.Get("UserErrorInputTitle"),
			                               Localization.Get("UserErrorInputInfo"),
			                               CallbackGuildNameError);
		}
	}

	private void CallbackGuildNameError() {
		// Reselects the field after the OK dialog so the user can correct the name.
		_guildNameInput.isSelected = true;
	}
	
	//説明文の入力終了
	//***************************************************************
	public void OnDescriptionSubmit() {
		DebugPlayMode.Log("[Debug]説明Submit");
		
		//スペースとかテキストが空だったら処理を飛ばして送信
		if(!DinosaurLib.Util.UserInputErrorcheck(_descriptionInput.value)) {
			GuildRoom.GetGUI().SetOKDialog(Dialog.ICON_TYPE.ClanDefault,
			                               Localization.Get("UserErrorInputTitle"),
			                               Localization.Get("UserErrorInputInfo"),
			                               CallbackDescriptionError);
		}
		// Unlike the name handler, the content check runs on the raw value and line breaks are
		// stripped afterwards.
		_descriptionInput.value = DinosaurLib.Util.UserInputDeleteNewLine(_descriptionInput.value);
	}

	private void CallbackDescriptionError() {
		_descriptionInput.isSelected = true;
	}

	//ギルド作成ボタンの処理	
	//***************************************************************
	public void OnGuildNameChange() {
		bool initMakeBtn = false;
		// Uses the trimmed length, so "A " (length 1 after trimming) keeps the button disabled and
		// "AB" enables it.
		if ( CHECK_GUILD_NAME_LENGTH <= _guildNameInput.value.Trim().Length) {
			initMakeBtn = true;
		}
		SetMakeBtnActive (initMakeBtn);
	}

	//ギルド作成ボタンの表示	
	//***************************************************************
	private void SetMakeBtnActive ( bool active ) {
		// Acts only when the state changes, so repeated calls on each keystroke do not reset the
		// button colour; ChangeColor receives the inverse of the enabled flag.
		if ( _makeBtnCollider.enabled != active ) {
			_makeBtnCollider.enabled = active;
			_makeBtnButtonBase.InitColorRegister(Color.white);
			_makeBtnButtonBase.ChangeColor(!active);
		}
	}
}
