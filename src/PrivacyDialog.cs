/*
 * Fills a scrolling table with the Japanese or English privacy policy, split into labels at each
 * '&', then resets the scroll view; the Close button message closes the dialog.
 */
using UnityEngine;

using System;


public class PrivacyDialog : Dialog
{
	public static string PB_PATH = "Prefab/Dialog/PrivacyDialog";

	[SerializeField]
	private UITable _table;
	[SerializeField]
	private GameObject _labelPrefab;
	[SerializeField]
	private UIScrollView _scrollView;

	void Start()
	{
		base.Start();

		if(PlatformManager.GetLocalLanguageCode() == "JA")
		{
			TextUtil.LoadTextToUITable(
				_table, 
				_labelPrefab,
				Resources.Load<TextAsset>("Files/PrivacyPolicyJP"),
				'&');
		}
		else
		{
			TextUtil.LoadTextToUITable(
				_table, 
				_labelPrefab,
				Resources.Load<TextAsset>("Files/PrivacyPolicyEN"),
				'&');
		}
		_scrollView.ResetPosition();

	}

	


	public void Initialize ()
	{
		SetAnchorCamera(Page_Kind.TIPS);
	}

	void  ButtonMessageReceiver( string name)
	{
		char[] delimit = {'0','1','2','3','4','5','6','7','8','9'};

		// Trim strips digits only from both ends, so names such as 001Close or Close2 still match
		// Close.
		switch ( name.Trim(delimit))
		{
		case "Close":
			CloseDialog ();
			break;
		}
	}
}
