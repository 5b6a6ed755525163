/*
 * Season-off notice dialog: Initalize fills it and stores an optional callback, and the OK button
 * runs that callback before the dialog closes.
 */
using UnityEngine;
using System;

public class ArenaBattleSeasonOff : Dialog
{
	public const string PB_PATH = "Prefab/Arena/ArenaBattleSeasonOff";

	[SerializeField]
	private UILabel _title = null;

	[SerializeField]
	private UILabel _word = null;

	protected Action _oKButton = null;

	private GameObject _rootGame = null;

	private GameObject _rootArena = null;

	public void Initalize(GameObject rootGame, GameObject rootArena, string title, string word, Page_Kind pageType, Action oKButton = null)
	{
		this.SetAnchorCamera(pageType, null, false);

		// Null or destroyed root objects leave the stored references as they were.
		if (rootGame) {
			this._rootGame = rootGame;
		}
		if (rootArena) {
			this._rootArena = rootArena;
		}
		// An empty title or word keeps the label's existing text; a null string throws here.
		if (title.Length > 0) {
			this._title.text = title;
		}
		if (word.Length > 0) {
			this._word.text = word;
		}
		// The callback is always replaced, even by null.
		this._oKButton = oKButton;
	}

	private void ButtonMessageReceiver(string val)
	{
		if (Dialog.BusyDialog()) {
			return;
		}

		switch (val) {
		// Clicks are ignored while a dialog is busy; otherwise the callback runs before the dialog
		// closes.
		case "OKButton":
			if (this._oKButton != null) {
				this._oKButton();
			}

			this.CloseDialog(true, true);
			break;
		}
	}
}
