/*
 * Confirmation dialog for using a stored ticket: Initalize fills icon and text from the ticket's
 * kind, starts a delayed effect and immediately hands the ticket to the callback, and the OK
 * button then closes it once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

public class TicketUseDialog : Dialog
{
	public const string PFB_PATH = "Prefab/Dialog/TicketUseDialog";
	public UISprite img;
	public UILabel title;
	public UILabel info;

	private MastermTicket _master;
	private TicketStorageItem _item;
	private Action<MastermTicket, TicketStorageItem> _callback;
	
	private const string SPRITE_NAME_ENERGY_UP = "Icon_Sim_Str_Image1";
	private const string SPRITE_NAME_ORB_UP = "Icon_Sim_Str_Image2";

	private const string ITEM_EFFECT = "Prefab/Item/TicketDialog";

	//多重呼ばれ対策 
	private bool isOKButton;
 
	/// <summary>
	/// The callback runs here, when the dialog is shown, not when OK is pressed.
	/// </summary>
	public void Initalize(Page_Kind kind, MastermTicket master, TicketStorageItem item, Action<MastermTicket, TicketStorageItem> callback)
	{
		_master = master;
		_item = item;
		_callback = callback;

		SetAnchorCamera(kind);
		
		SetInfo();

		StartCoroutine(EffectOn());

		if(_callback != null)
		{
			_callback.Invoke(_master, _item);
		}
	}

	private void SetInfo()
	{
		// Only ENERGY_UP and ORB_RECOVERY set content, formatting aValue into the localized info
		// text; other kinds keep the prefab's sprite and labels.
		switch((EnumPickData.Ticket)_master.kind)
		{
			case EnumPickData.Ticket.ENERGY_UP:
				img.spriteName = SPRITE_NAME_ENERGY_UP;
				title.text = Localization.Get("StorageEnergyUseDialogTitle");
				info.text = String.Format(Localization.Get("StorageEnergyUseDialogInfo"), _master.aValue);
				break;
			case EnumPickData.Ticket.ORB_RECOVERY:
				img.spriteName = SPRITE_NAME_ORB_UP;
				title.text = Localization.Get("StorageOrbUseDialogTitle");
				info.text = String.Format(Localization.Get("StorageOrbUseDialogInfo"), _master.aValue);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Receives the pressed button's name; ignored while another dialog is busy, and isOKButton
	/// blocks a second close from repeated presses.
	/// </summary>
	private void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog())
		{
			return;
		}
		
		switch (val)
		{
			case "OKButton":
				if (this.isOKButton) {
					return;
				}
				this.isOKButton = true;
				Close();
				break;
		}
	}
	
	private void Close()
	{
		CloseDialog(true);
	}

	private IEnumerator EffectOn()
	{
		// After a quarter second, parents the effect prefab under this dialog with zero local
		// position, no rotation and unit scale.
		yield return new WaitForSeconds(0.25f);

		var splash = Instantiate(Resources.Load(ITEM_EFFECT)) as GameObject;
		splash.transform.parent = gameObject.transform;
		splash.transform.localPosition = new Vector3(0f, 0f, 0f);
		splash.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		splash.transform.localScale = new Vector3(1f, 1f, 1f);
		
	}
}
