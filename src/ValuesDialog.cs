/*
 * Dialog anchored to the main page whose OK button closes it and opens the shop's values page
 * sorted by the jewel attribute.
 */
using DinosaurLib;
using UnityEngine;

public class ValuesDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/ValuesDialog";
	
	public void Initalize()
	{
		SetAnchorCamera(Page_Kind.MAIN);
	}
	
	private void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}

		switch(val)
		{
			case "OKButton":
				CloseDialog(true);
				MainGUI.GetMainGUI().GoShopValuesPage(SortUI.VALUE_ATTRIBUTE.JEWEL);
				break;
		}
	}
}
