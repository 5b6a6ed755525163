using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildInfoCardsCountryDialog : Dialog
{
	/// <summary>
	/// The root.
	/// </summary>
	[SerializeField] private GameObject _root;
	
	/// <summary>
	/// The contry code grid.
	/// </summary>
	[SerializeField] private UIGrid _contryCodeGrid;
	
	public const string PB_PATH					= "Prefab/Guild/GuildCountryCodeDialog";

	/// <summary>
	/// The screen choosean.
	/// </summary>
	public static int _screenChoosean;
	
	public void Initalize(GameObject root, Dialog.Page_Kind kind, int screenChoosean)
	{
		_root = root;
		_screenChoosean = screenChoosean;
		
		//	アンカー位置初期化
		SetAnchorCamera(kind,null,false);

		getNameContry(this.gameObject);
	}
	
	/// <summary>
	/// ボタン処理メッセージレシーバー
	/// </summary>
	/// <param name='val'>
	/// button受信内容
	/// </param>
	public void ButtonMessageReceiver(string val)
	{
		getCodeContryClick(val);
		
		if(BusyDialog())
			return;
		
		switch (val)
		{
			case "Close":
				CloseDialog(true,true);
				break;
		}
	}
	
	
	/// <summary>
	/// Gets the name of the code contry.
	/// </summary>
	/// <returns>
	/// The code contry.
	/// </returns>
	public List<DinosaurLib.ContryCodeInfos> getCodeContry()
	{
		#if DEBUG
		DebugPlayMode.Log("Init Data to mDictionary :"+guildLocalCode.Get("INTERNATIONAL"));
		#endif
		
		var contryCodeLists = new List<DinosaurLib.ContryCodeInfos>();
		contryCodeLists = guildLocalCode.GetAllDataContryCode();

		return contryCodeLists;
	}
	
	
	/// <summary>
	/// Gets the name contry.
	/// </summary>
	/// <param name='_root'>
	/// _root.
	/// </param>
	public void getNameContry(GameObject _root)
	{		 
		var contryCodeLists = new List<DinosaurLib.ContryCodeInfos>();
		contryCodeLists = this.getCodeContry();
		
		if(_screenChoosean == (int)DinosaurLib.GuildSettingParam.ScreenCountryCodeChoosean.Guild_Search_View){
			var contryAll = new DinosaurLib.ContryCodeInfos();
			contryAll.Code = "all";
			contryAll.Name = Localization.Get("GuildAllContryCode");
			contryCodeLists.Insert(0,contryAll);
		}
		
		for(int i=0; i < contryCodeLists.Count; i++)
		{
 			var go  	  = NGUITools.AddChild(_contryCodeGrid.gameObject, 
						Resources.Load("Prefab/Guild/ContryCardCode") as GameObject);

			var _contryCard 	= go.GetComponent<CountryItem>();
			var _buttonCode 	= go.GetComponent<ButtonBase>();
			
			_buttonCode._root	= _root;
			
			_contryCard.Initalize(i,_contryCodeGrid.gameObject, contryCodeLists[i].Code);
			
			_contryCard.setData(contryCodeLists[i].Name);
		}
		
		StartCoroutine("RepositionGridContryCard");
	}
	
	private IEnumerator RepositionGridContryCard()
	{
		yield return new WaitForSeconds(0.1f);
		_contryCodeGrid.Reposition();
	}
	
	public string getCodeContryClick(string codeCountry)
	{	
		var contryCodeLists = new List<DinosaurLib.ContryCodeInfos>();
		contryCodeLists = this.getCodeContry();
		
		if(_screenChoosean == (int)DinosaurLib.GuildSettingParam.ScreenCountryCodeChoosean.Guild_Search_View){
			var contryAll = new DinosaurLib.ContryCodeInfos();
			contryAll.Code = "all";
			contryAll.Name = Localization.Get("GuildAllContryCode");
			contryCodeLists.Insert(0,contryAll);
		}
			
		for(int i=0; i < contryCodeLists.Count; i++)
		{			
			if(contryCodeLists[i].Code.Equals(codeCountry.ToString().Trim()))
			{				
				if(_screenChoosean == (int)DinosaurLib.GuildSettingParam.ScreenCountryCodeChoosean.Guild_Make_View){
					var _guildMake = _root.GetComponent<GuildMake>();
					_guildMake.ChangeLocationLabel(contryCodeLists[i].Name.ToString());
				}else if(_screenChoosean == (int)DinosaurLib.GuildSettingParam.ScreenCountryCodeChoosean.Guild_Search_View){
					var _guildSearch = _root.GetComponent<GuildSearch>();
					_guildSearch.ChangeLocationLabel(contryCodeLists[i].Name.ToString());
				}else if(_screenChoosean == (int)DinosaurLib.GuildSettingParam.ScreenCountryCodeChoosean.Guild_Edit_Dialog){
					var _guildEdit = _root.GetComponent<GuildEditDialog>();
					_guildEdit.ChangeLocationLabel(contryCodeLists[i].Name.ToString());
				}
				
				CloseDialog(true,true);
			}
		}
		return null;
	}
}
