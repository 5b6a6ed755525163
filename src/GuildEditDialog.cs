/*
 * Edits an existing guild's settings through a dialog. Initalize asks the server for the player's
 * guild, and the reply reaches GuildlistsReceiver by message. That method keeps the returned
 * GuildBaseInfo and writes it into the labels. After that, the labels and selectedJoinType hold
 * the edited state: arrow buttons change them in place, and separate badge and country dialogs
 * call back into CallbackMarkSelectView and ChangeLocationLabel. The edit button checks the
 * description, builds the request from those labels, and sends it. When the server accepts it, the
 * root dialog is told to refresh and this dialog closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildEditDialog : Dialog
{
	public const string PREFAB_PATH 			= "Prefab/Guild/GuildEditDialog";
	
	[SerializeField]private UILabel _guildNameValueLabel;
	[SerializeField]private UILabel _typeValueLabel;
	[SerializeField]private UILabel _nectrophyValueLabel;
	[SerializeField]private UILabel _locationValueLabel;
	[SerializeField]private UILabel _descriptionValueLabel;
	[SerializeField]private UIInput _descriptionInputForMobile;
	[SerializeField]private GameObject editSaveInfo;
	[SerializeField]private GameObject _markIcon;
	
	/// <summary>
	/// Read from storage in Initalize and used for both the guild fetch and the edit request.
	/// </summary>
	private int _playerId;
	
	/// <summary>
	/// The root dialog.
	/// </summary>
	private GameObject _rootDialog;
	
	/// <summary>
	/// The guild base info.
	/// </summary>
	private DinosaurLib.GuildBaseInfo guildBaseInfo;
	
	/// <summary>
	/// Codes passed to InFoChangeGuildDialog to choose which field to step and in which direction.
	/// </summary>
	public const int MARK_ICON_SELECT_BTN 			= 1;
	public const int TYPE_LEFT_BTN 					= 2;
	public const int TYPE_RIGHT_BTN 				= 3;
	public const int NECTROPHY_LEFT_BTN 			= 4;
	public const int NECTROPHY_RIGHT_BTN 			= 5;
	
	/// <summary>
	/// Compared against the description after newlines are removed, and also inserted into the
	/// length error message.
	/// </summary>
	private const int DESCRIPTION_MAX_LENGTH		= 150;
	
	/// <summary>
	/// The remaining time in second.
	/// </summary>
	private int remainingTime;
	
	/// <summary>
	/// The selected type of the join.
	/// </summary>
	private DinosaurLib.GuildSettingParam.JoinType selectedJoinType;
	
	static Dictionary<string, int> eus;
	
	private void Awake()
	{
		// Submitting the description field on mobile runs OnDescriptionSubmit; OnDestroy removes
		// the same callback.
		EventDelegate.Add(_descriptionInputForMobile.onSubmit ,new EventDelegate.Callback(OnDescriptionSubmit));
	}
	
	private void OnDestroy()
	{
		EventDelegate.Remove(_descriptionInputForMobile.onSubmit ,new EventDelegate.Callback(OnDescriptionSubmit));
		base.OnDestroy();
	}

	// =========================================================
	// ダイアログ初期化
	public void Initalize(GameObject _root,Dialog.Page_Kind kind)
	{
		guildBaseInfo = new DinosaurLib.GuildBaseInfo();
		
		_rootDialog = _root;
		remainingTime = this.remainingTime;
		_playerId = AccountManager.GetStoragePlayerId();
		
		// The fetch is asynchronous, so the labels stay unfilled until GuildlistsReceiver runs.
		GetGuildInfo();
		
		//	アンカー位置初期化
		SetAnchorCamera(kind,null,false);
	}
	
	public void ButtonMessageReceiver(string val)
	{
		// Button presses are ignored while BusyDialog reports true.
		if(BusyDialog())
			return;
		switch (val)
		{
			case "Close":
				CloseDialog(true,true);
				break;
			case "TypeLeftEditBtn":
				InFoChangeGuildDialog(TYPE_LEFT_BTN);
				break;
			case "TypeRightEditBtn":
				InFoChangeGuildDialog(TYPE_RIGHT_BTN);
				break;
			case "NecTrophyLeftEditBtn":
				InFoChangeGuildDialog(NECTROPHY_LEFT_BTN);
				break;
			case "NecTroPhyRightEditBtn":
				InFoChangeGuildDialog(NECTROPHY_RIGHT_BTN);
				break;
			case "EditBtnGuild":
				EditBtnGuildDialog();
				break;
			case "MarkIconSelectBtnGuildEdit":
				// The coat-of-arms dialog reports the chosen badge number back through
				// CallbackMarkSelectView.
				GuildRoom.GetGUI().SetGuildCoatArmsDialog(gameObject,CallbackMarkSelectView);
				break;
			case "LocationEditSelectBtn":
				// The edit screen kind tells the country picker to write the chosen name back through
				// this dialog's ChangeLocationLabel.
				GuildRoom.GetGUI().SetGuildInfoCardsCountryDialog(gameObject,(int)DinosaurLib.GuildSettingParam.ScreenCountryCodeChoosean.Guild_Edit_Dialog);
				break;	
		}
	}
	
	/// <summary>
	/// Callbacks the mark select view.
	/// </summary>
	/// <param name="no">No.</param>
	private void CallbackMarkSelectView(int no)
	{
		guildBaseInfo.coatArms = no;
		// The badge number is zero-padded to three digits, so 7 becomes "Icon_Clan_Clan_Badge007",
		// the same format getInforEditGuild uses.
		changeMakeIcon(string.Format("Icon_Clan_Clan_Badge{0:d3}",no));
	}
	
	/// <summary>
	/// Clicks the edit button.
	/// </summary>
	public void EditBtnGuildDialog()
	{
		// When a check fails, InputCheck has already shown an error dialog, so nothing is sent.
		if(!InputCheck()) return;
		
		this.RequestEditGuildAPI(_playerId,this.sendInforDataGuild());
	}
	
	private bool InputCheck()
	{
		bool result = true;
		// The character check runs first and the length check only runs if it passes, so at most
		// one error dialog appears. Both errors refocus the input through
		// CallbackDescriptionError.
		if(!DinosaurLib.Util.UserInputErrorcheck(_descriptionInputForMobile.value)){
			GuildRoom.GetGUI().SetOKDialog(ICON_TYPE.ClanDefault,
				  Localization.Get("UserErrorInputTitle"),
				  Localization.Get("UserErrorInputInfo"), CallbackDescriptionError);
			result = false;
		}else if(!DinosaurLib.Util.UserInputMaxLengthCheck(DinosaurLib.Util.UserInputDeleteNewLine(_descriptionInputForMobile.value),DESCRIPTION_MAX_LENGTH)){
			GuildRoom.GetGUI().SetOKDialog(ICON_TYPE.ClanDefault,
				  Localization.Get("UserDescriptionMaxLengthErrorTitle"),
				  string.Format(Localization.Get("UserDescriptionMaxLengthErrorInfo"),DESCRIPTION_MAX_LENGTH), CallbackDescriptionError);
			result = false;
		}
		return result;
	}

	// ===========================================================================
	/// <summary>
	/// Sends the infor data guild.
	/// </summary>
	/// <returns>The infor data guild.</returns>
	public DinosaurLib.GuildBaseInfo sendInforDataGuild()
	{
		
		// Starts from the fetched info so that fields not edited here, such as name and badge, are
		// sent back unchanged.
		DinosaurLib.GuildBaseInfo guildEdit = guildBaseInfo;
		guildEdit.type = (int)selectedJoinType;
		// int.Parse relies on the label holding a plain number, which holds as long as only
		// getInforEditGuild and InFoChangeGuildDialog write it.
		guildEdit.necTrophy     = int.Parse(_nectrophyValueLabel.text.Trim().ToString());
		// The label shows a country name, so GuildManager converts it back to a code;
		// getInforEditGuild does the reverse.
		guildEdit.localCountryCode = GuildManager.GetCountryCodeByName(_locationValueLabel.text.Trim().ToString());
		guildEdit.Introduction = DinosaurLib.Util.UserInputDeleteNewLine(_descriptionInputForMobile.value);
				
		return guildEdit;
	}
	
	/// <summary>
	/// Requests the edit guild API.
	/// </summary>
	/// <param name="uid">User ID</param>
	/// <param name="info">Guild Info</param>
	private void RequestEditGuildAPI(int uid, DinosaurLib.GuildBaseInfo info)
	{
		// Each request adds a fresh DApiAccess component, which sends its result to
		// EditGuildReceiver by method name.
		var access =  gameObject.AddComponent<DinosaurLib.DApiAccess>();
		access.SetSendMsg(gameObject,"EditGuildReceiver");
		StartCoroutine(access.editGuild(uid,info));
	}

	// =========================================================================
	private void EditGuildReceiver(DinosaurLib.DApiAccessResult p)
	{
		var result = string.Format("EditGuildReceiver code:{0} p:{1}",p.code,p.msg);
		// Only RECEV_OK closes the dialog; any other code leaves it open with the edits still
		// shown.
		if(p.code == DinosaurLib.DApiAccessResult.EnumResult.RECEV_OK){
			
			// The root refreshes its display before this dialog closes.
			_rootDialog.SendMessage("UpdateGuildDispInfo",GuildInfoDialog.GetGuildInfo_Kind.EDIT);

			CloseDialog(true,true);
		}
	}
	
	
	/// <summary>
	/// Gets the infor edit guild.
	/// </summary>
	/// <param name="guild">Guild.</param>
	public void getInforEditGuild(DinosaurLib.GuildBaseInfo guild)
	{
		string typeValue = null;
		_markIcon.GetComponent<UISprite>().spriteName = string.Format("Icon_Clan_Clan_Badge{0:d3}",guild.coatArms);
		_guildNameValueLabel.text = guild.name.ToString();
		
		// Any stored type other than the first two values is shown as GuildSelectType_3.
		selectedJoinType = (DinosaurLib.GuildSettingParam.JoinType)guild.type;
		if(selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne)
		{
			_typeValueLabel.text = Localization.Get("GuildSelectType_1");
		}else if(selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildApplicationRequired){
			_typeValueLabel.text = Localization.Get("GuildSelectType_2");
		}else{
			_typeValueLabel.text = Localization.Get("GuildSelectType_3");
		}
		
		_nectrophyValueLabel.text   = guild.necTrophy.ToString();
		// Stores a name rather than the raw code; sendInforDataGuild converts it back when
		// sending.
		_locationValueLabel.text = GuildManager.GetCountryNameByCode(guild.localCountryCode.ToString());
		_descriptionInputForMobile.value = guild.Introduction.ToString();
	}

	/// <summary>
	/// Gets the guild info.
	/// </summary>
	private void GetGuildInfo()
	{
		var access =  gameObject.AddComponent<DinosaurLib.DApiAccess>();
		access.SetSendMsg(gameObject,"GuildlistsReceiver");
		StartCoroutine(access.GetGuildInfo(_playerId));
	}
	
	// ========================================================
	/// <summary>
	/// Guildlistses the receiver.
	/// </summary>
	/// <param name="p">P.</param>
	private void GuildlistsReceiver(DinosaurLib.DApiAccessResult p)
	{
		var result = string.Format("GuildlistsReceiver code:{0} p:{1}",p.code,p.msg);
		DebugPlayMode.Log(result);
		// If no data comes back, the labels stay empty and guildBaseInfo keeps the blank object
		// created in Initalize.
		if(p.apiObjData != null)
		{
			var guildbase = (DinosaurLib.GuildBaseInfo)p.apiObjData;
			guildBaseInfo = guildbase;
			
			if(guildbase!=null)
			{
				getInforEditGuild(guildbase);
			}
		}
	}
		
	/// <summary>
	/// Ins the fo change guild dialog.
	/// </summary>
	/// <param name="choosean">Choosean.</param>
	public void InFoChangeGuildDialog(int choosean)
	{
		string typeValue = _typeValueLabel.text.Trim();
		// The current trophy value is read back from the label, because the label is where the
		// stepping state is kept.
		int nec 	= int.Parse(_nectrophyValueLabel.text.Trim().ToString());
		
		string local_name 	= _locationValueLabel.text.Trim().ToString();

		if(choosean == MARK_ICON_SELECT_BTN)
		{
		}else if(choosean == TYPE_LEFT_BTN)
		{
			
			// The left arrow cycles AnyOne → NotParticipation → ApplicationRequired → AnyOne. The
			// right arrow below runs the same cycle in the opposite direction.
			if(selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildApplicationRequired)
			{
				selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne;
				_typeValueLabel.text  = Localization.Get("GuildSelectType_1");
			}
			else if(selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildNotParticipation)
			{
				selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildApplicationRequired;
				_typeValueLabel.text  = Localization.Get("GuildSelectType_2");
			}
			else if(selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne)
			{
				selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildNotParticipation;
				_typeValueLabel.text  = Localization.Get("GuildSelectType_3");
			}
		}else if(choosean == TYPE_RIGHT_BTN){
			if(selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne)
			{
				selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildApplicationRequired;
				_typeValueLabel.text  = Localization.Get("GuildSelectType_2");
			}
			else if(selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildApplicationRequired)
			{
				selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildNotParticipation;
				_typeValueLabel.text  = Localization.Get("GuildSelectType_3");
			}
			else if(selectedJoinType == DinosaurLib.GuildSettingParam.JoinType.GuildNotParticipation)
			{
				selectedJoinType = DinosaurLib.GuildSettingParam.JoinType.GuildAnyOne;
				_typeValueLabel.text  = Localization.Get("GuildSelectType_1");
			}

		}else if(choosean == NECTROPHY_LEFT_BTN){
			// Steps of 200 with wrap-around: 200 → 0, then 0 → 4600. A value that is not a
			// multiple of 200 keeps its offset, so 100 → -100 and then -100 → 4600.
			if(nec <= 0){
				nec = 4600;
			}else{
				nec -= 200;
			}
			_nectrophyValueLabel.text  = nec.ToString();
			
		}else if(choosean == NECTROPHY_RIGHT_BTN){
			// Going up wraps at the top: 4400 → 4600 → 0. A value of 4500 first becomes 4700, and
			// the next press resets it to 0.
			if(4600 <= nec){
				nec = 0;
			}else{
				nec +=200;
			}
			_nectrophyValueLabel.text  = nec.ToString();
		}
	}

	/// <summary>
	/// Changes the make icon.
	/// </summary>
	/// <param name="nameMakeIcon">Name make icon.</param>
	public void changeMakeIcon(string nameMakeIcon)
	{
		
		_markIcon.GetComponent<UISprite>().spriteName = nameMakeIcon;
		
	}
	
	/// <summary>
	/// Changes the location label.
	/// </summary>
	/// <param name="nameCountryCard">Name country card.</param>
	public void ChangeLocationLabel(string nameCountryCard)
	{
		// Called by the country picker with the display name of the country chosen there.
		_locationValueLabel.text = nameCountryCard;
	}
	
	private void OnDescriptionSubmit()
	{
		DebugPlayMode.Log("[Debug]説明Submit");
		// On submit, only the character check runs and it only warns. The length check is left to
		// InputCheck.
		if(!DinosaurLib.Util.UserInputErrorcheck(_descriptionInputForMobile.value)){
			GuildRoom.GetGUI().SetOKDialog(ICON_TYPE.ClanDefault,
				  Localization.Get("UserErrorInputTitle"),
				  Localization.Get("UserErrorInputInfo"), CallbackDescriptionError);
		}
		// Newlines are stripped whether or not the warning appeared, so the field matches what
		// will be sent.
		_descriptionInputForMobile.value = DinosaurLib.Util.UserInputDeleteNewLine(_descriptionInputForMobile.value);
	}
	
	private void CallbackDescriptionError()
	{
		// Puts focus back in the description field once the error dialog is dismissed.
		_descriptionInputForMobile.isSelected = true;
	}
}
