/*
 * Offers one reward video per day and grants one jewel after it is watched and its Tapjoy currency
 * is spent. OK shows the Tapjoy movie placement, and the end event records movieEndTime, waits,
 * then asks for the currency balance. If any balance is there, one unit is spent, and the spend
 * callback adds the jewel, closes the dialog and reports true. Handlers are attached in Start and
 * detached in OnDisable, and movieEndEventBusy keeps one end event in flight at a time.
 */
using UnityEngine;
using DinosaurLib;
using System;
using System.Collections;

public class MovieDialog : Dialog
{
	public const string PFB_PATH = "Prefab/Dialog/MovieDialog";

	[SerializeField]
	private UISprite _oKbutton;

	[SerializeField]
	private UISprite _closeButton;

	[SerializeField]
	private UILabel _notMovie;

	[SerializeField]
	private UILabel _info;

	private Action<bool> _callBack;

	private bool movieEndEventBusy;

	private void Start()
	{
		TapjoyPlacementManager._movieEndEvent += MovieEndEvent;
		TapjoyPlacementManager._callbackCurrencyBalance += CurrencyBalance;
		TapjoyPlacementManager._callbackSpendCurrency += SpendCurrency;
	}

	private void OnDisable()
	{
		TapjoyPlacementManager._movieEndEvent -= MovieEndEvent;
		TapjoyPlacementManager._callbackCurrencyBalance -= CurrencyBalance;
		TapjoyPlacementManager._callbackSpendCurrency -= SpendCurrency;
	}

	public void Initalize(Action<bool> callBack)
	{
		_callBack = callBack;
		SetAnchorCamera(Dialog.Page_Kind.MAIN);
		_info.text = Localization.Get("MovieDialogInfo");
		_notMovie.text = Localization.Get("MovieDialogNotMovie");
		ChackMovie();
	}

	/// <summary>
	/// OK is shown only when a movie is available today; otherwise the not-available label takes
	/// its place.
	/// </summary>
	private void ChackMovie()
	{
		if (StChackMovie())
		{
			_oKbutton.gameObject.SetActive(true);
			_notMovie.gameObject.SetActive(false);
		}
		else
		{
			_oKbutton.gameObject.SetActive(false);
			_notMovie.gameObject.SetActive(true);
		}
	}

	public static bool StChackMovie()
	{
		bool result = false;
		// A movieEndTime whose binary form is 0, the default DateTime, means no movie was ever
		// watched. Otherwise a movie is available once the day has changed since the last one.
		if (DApiReceiverData.playerData.movieEndTime.ToBinary() == 0L || DinoDateTime.DayChange(DApiReceiverData.playerData.movieEndTime, DinoDateTime.GetDinosaurPstTime(false)))
		{
			result = true;
		}
		return result;
	}

	private void ButtonMessageReceiver(string val)
	{
		if (!Dialog.BusyDialog())
		{
			switch (val)
			{
			case "CloseButton":
				// Close reports false to the caller before closing.
				_callBack(false);
				CloseDialog(true);
				break;
			case "OKButton":
				TapjoyPlacementManager.ShowContent(TapjoyPlacementManager.PlacementTag.Movie);
				break;
			}
		}
	}

	private IEnumerator DisableNowLoading()
	{
		yield return StartCoroutine(NowLoading.DisableNowLoading(0f));
	}

	/// <summary>
	/// The busy flag blocks duplicate end events until SpendCurrency or a failed end clears it.
	/// </summary>
	private void MovieEndEvent(bool yes)
	{
		if (!movieEndEventBusy)
		{
			StartCoroutine(MovieEndEventMain(yes));
			// The coroutine's first step waits a frame, so this flag is set before its failure
			// branch can clear it.
			movieEndEventBusy = true;
		}
	}

	private IEnumerator MovieEndEventMain(bool yes)
	{
		yield return null;
		DebugPlayMode.Log(string.Format("MovieEndEvent yes:{0}", yes));
		if (yes)
		{
			_oKbutton.gameObject.SetActive(false);
			_notMovie.gameObject.SetActive(true);
			// Records the watch time first so the dialog stops offering a movie today, then waits
			// 2.5 s before asking for the balance.
			DApiReceiverData.playerData.movieEndTime = DinoDateTime.GetDinosaurPstTime(false);
			yield return new WaitForSeconds(2.5f);
			TapjoyUnity.Tapjoy.GetCurrencyBalance();
		}
		else
		{
			DebugPlayMode.LogError("MovieEndEvent error");
			movieEndEventBusy = false;
		}
	}

	private void CurrencyBalance(string currencyName, int balance)
	{
		DebugPlayMode.Log(string.Format("CurrencyBalance currencyName:{0} balance:{1}", currencyName, balance));
		// Spends one unit only when the balance is positive; a zero balance grants nothing and
		// leaves movieEndEventBusy set.
		if (balance > 0)
		{
			TapjoyUnity.Tapjoy.SpendCurrency(1);
		}
	}

	private void SpendCurrency(string currencyName, int balance)
	{
		movieEndEventBusy = false;
		DebugPlayMode.Log(string.Format("SpendCurrency currencyName:{0} balance:{1}", currencyName, balance));
		// A balance of -1 grants nothing and keeps the dialog open; any other value adds one jewel
		// to the local player data.
		if (balance != -1)
		{
			DApiReceiverData.playerData.statusInfo.jewels++;
			CloseDialog(false);
			_callBack(true);
		}
	}
}
