/*
 * Shows the terms of contract with an agree checkbox. Start rebuilds the scroll table from a
 * Japanese or English text asset split at '&', turning each ExecMethod piece into a privacy policy
 * link. Button messages toggle the checkbox, accept, decline or open the privacy dialog. Accept
 * and decline go by SendMessage to the NewGameRegist given to Initialize, or to TipsGUI when none
 * was given.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TextDialog : Dialog
{
	public static string PB_PATH = "Prefab/Dialog/TextDialog";

	private bool _isChecked;

	[SerializeField]
	private GameObject _checkmark;
	[SerializeField]
	private GameObject _warningLabel;
	[SerializeField]
	private UISprite _acceptButtonSprite;

	private NewGameRegist _registerRef;

	[SerializeField]
	private UITable _table;
	[SerializeField]
	private GameObject _labelPrefab;
	[SerializeField]
	private GameObject _labelButtonPrefab;
	[SerializeField]
	private UIScrollView _scrollView;

	void Start()
	{
		base.Start();

		_warningLabel.SetActive(false);
		TextAsset tAsset = null;

		// Old rows are removed first so the table holds only the pieces built below.
		NGUITools.DestroyChildren(_table.transform);
		_scrollView.ResetPosition();

		if(PlatformManager.GetLocalLanguageCode() == "JA")
		{
			tAsset = Resources.Load<TextAsset>("Files/TermsOfContractJPAndroid");
			TextUtil.AddLabelObjectToUITable(
				_table, 
				BuildLabelWithExecString(tAsset, '&')
			);
		}
		else
		{
			tAsset = Resources.Load<TextAsset>("Files/TermsOfContractENAndroid");
			TextUtil.AddLabelObjectToUITable(
				_table, 
				BuildLabelWithExecString(tAsset, '&')
			);
		}
		_scrollView.ResetPosition();
	}

	public void Initialize(NewGameRegist reference)
	{
		SetAnchorCamera(Page_Kind.TIPS);

		_registerRef = reference;
	}

	/// <summary>
	/// split関数で区切った後に、区切り文字を復元した文章を生成する
	/// </summary>
	/// <returns>The label objects.</returns>
	/// <param name="tAsset">Text asset.</param>
	/// <param name="delimiter">Delimiter.</param>
	private GameObject[] BuildLabelWithExecString(TextAsset tAsset, char delimiter)
	{
		// Adjacent delimiters produce empty pieces, which become empty labels.
		string[] splitStrings = tAsset.ToString().Split(delimiter);
		List<GameObject> sList = new List<GameObject>();

		for(int i = 0; i < splitStrings.Length; i++)
		{
			GameObject tempObj = null;
			if(splitStrings[i] == "ExecMethod")
			{
				tempObj = Instantiate<GameObject>(_labelButtonPrefab);
				tempObj.GetComponent<ButtonBase>()._root = gameObject;
				tempObj.name = "PrivacyTextButton";
				tempObj.GetComponent<UILabel>().color = Color.blue;
				tempObj.GetComponent<UILabel>().text = Localization.Get("ContractPrivacyPolicyLink");
			}
			else
			{
				tempObj = Instantiate<GameObject>(_labelPrefab);
				tempObj.name = "";
				tempObj.GetComponent<UILabel>().text = splitStrings[i];
			}
			// Names get a 1-based three-digit prefix, so the first piece is named 001 and a link
			// at the fifth piece becomes 005PrivacyTextButton.
			tempObj.name = string.Format("{0:D3}", i + 1) + tempObj.name;
			sList.Add(tempObj);
		}

		return sList.ToArray();
	}

	void  ButtonMessageReceiver( string name)
	{
		char[] delimit = {'0','1','2','3','4','5','6','7','8','9'};

		// Digits are trimmed from both ends so the numbered link names built above reach the
		// PrivacyTextButton case.
		switch ( name.Trim(delimit))
		{
		case "CheckContainer":
			if(_checkmark != null && _warningLabel != null)
			{
				// Checking hides the warning and shows the green accept sprite, while unchecking
				// does not show the warning again.
				if(!_isChecked)
				{
					_isChecked = true;
					_checkmark.SetActive(true);

					_warningLabel.SetActive(false);
					_acceptButtonSprite.spriteName = "Btn_Sim_Dlg_AgreementGreen";
				}
				else
				{
					_isChecked = false;
					_checkmark.SetActive(false);

					_acceptButtonSprite.spriteName = "Btn_Sim_Dlg_AgreementGray";
				}
			}
			break;
		case "Accept":
			// Accept only proceeds once the box is checked; otherwise the warning is shown and the
			// dialog stays open.
			if(_isChecked)
			{
				if(_registerRef != null)
					_registerRef.SendMessage("AcceptContract");
				else
					TipsGUI.GetTipsGUI().RegistContractFromDialog();
				
				CloseDialog();
			}
			else
			{
				if(_warningLabel != null)
					_warningLabel.SetActive(true);
			}
			break;
		case "Decline":
			// Decline leaves the dialog open and reports only when the warning label exists.
			if(_warningLabel != null)
			{
				if( _registerRef != null)
					_registerRef.SendMessage("DeclineContract");
				else
					TipsGUI.GetTipsGUI().SetContractDeclineDialog();
			}
			break;
		case "PrivacyTextButton":
			TipsGUI.GetTipsGUI().ShowPrivacyDialog();
			break;
		}
	}
}
