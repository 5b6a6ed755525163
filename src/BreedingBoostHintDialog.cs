/*
 * Builds and shows a scrollable list of breeding boost hint cards filtered by dinosaur attribute.
 * Initalize must run first: it copies master hint rows into _hintData, along with the player's
 * boost level and view state, then hands changeSortCallback to the sort control. Each sort change
 * stops any card-building coroutines and replaces the grid. It then filters _hintData and creates
 * the card for the target dragon first, followed by the cards above and below it, one per frame.
 * Boost purchases, shop links and the help dialog are routed to the main screen or the breed cave,
 * depending on _pageKind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// ブリードブーストヒントダイアログ
/// </summary>
public class BreedingBoostHintDialog : Dialog
{
	public const string PB_PATH = "Prefab/Dialog/BreedingBoostHintDialog";

	public SortUI sort;
	public GameObject gridParent;
	public UIGrid grid;
	public UILabel title;
	public UIScrollView scrollView;
	/// <summary>
	/// Filled by InitalizeMain in master order; the sort routine reads it to choose which cards to
	/// build.
	/// </summary>
	private BreedingBoostHintCard.HintData[] _hintData;

	private List<BreedingBoostHintCard> hintCards;

	bool dialogOpend;

	/// <summary>
	/// _dragonId is the dragon whose card the list should start at, 0 for none. _countIndex counts
	/// matches while filtering, and _scrollIndex is that dragon's position in the filtered list.
	/// All three are reset after each sort pass, so only the first pass after Initalize targets the
	/// dragon.
	/// </summary>
	private int _dragonId;
	private int _countIndex;
	private int _scrollIndex;
	private const int SCROLL_VIEW_CLIP = 658;
	/// <summary>
	/// Used to clamp the anchor index so that this many cards, counting the anchor, run from it to
	/// the end of the list when the list is long enough.
	/// </summary>
	private const int SCROLL_VIEW_CARD_COUNT = 4;
	/// <summary>
	/// A hint whose first parent id equals this value is listed even without a special-breed ratio.
	/// </summary>
	private const int SHOP_LINK = 2001;

	/// <summary>
	/// Handles of the running coroutines, kept so a new sort can stop them before rebuilding.
	/// </summary>
	IEnumerator _setCardsCorrespondingToSortRoutine;
	IEnumerator _createCardsLaterRoutine;
	IEnumerator _createCardsBeforeRoutine;

	/// <summary>
	/// False until the first sort callback, so that first call plays no select sound.
	/// </summary>
	bool changeSortFlag;

	void Awake()
	{
		dialogOpend = false;
	}


	/// <summary>
	/// dragonId picks the card the list starts at. _scrollIndex starts at -1, so if that dragon is
	/// filtered out the later clamp moves the list to the top.
	/// </summary>
	public void Initalize(SortUI.DINOSAUR_ATTRIBUTE sortKind, Page_Kind pageKind = Page_Kind.MAIN, int dragonId = 0)
	{
		_pageKind = pageKind;
		_dragonId = dragonId;
		_scrollIndex = -1;
		InitalizeMain(sortKind);
	}


	void InitalizeMain(SortUI.DINOSAUR_ATTRIBUTE sortKind)
	{
		// Each master row becomes one HintData. The player's boost level and view state are read
		// at result id - 1, so the player arrays must be ordered by dragon id starting at 1.
		MasterBreedingBoostHint[] masterData = DinosaurLib.DApiReceiverData.masterBreedingBoostHints;
		this._hintData = new BreedingBoostHintCard.HintData[masterData.Length];
		for (int i = 0; i < masterData.Length; i++)
		{
			BreedingBoostHintCard.HintData data = new BreedingBoostHintCard.HintData();
			data.id = masterData[i].resultDragonId;
            data.enable = masterData[i].enable;
			data.unitDragonId = new int[2] { masterData[i].unitDragonIdA, masterData[i].unitDragonIdB };
			data.nesJewel = masterData[i].jewel;
			data.kind = (BreedingBoostHintCard.HintKind)masterData[i].kind;
			data.boostRemainTime = masterData[i].boostRemainTime;
			data.boostUpRate = masterData[i].boostUpRate;
			data.maxBoostUp = masterData[i].maxBoostUp;
			data.boostUpgradeRate = masterData[i].boostUpgradeRate;
			data.boostUp = DApiReceiverData.playerData.breedHintBoosts[data.id - 1].boostUp;
			// -1 means no special-breed ratio; the sort routine hides such hints unless they are
			// shop links.
			data.ratio = -1;
			data.viewCount = DApiReceiverData.playerData.breedHintBoostViewManages[data.id - 1];
			
			// Every special entry for this dragon is scanned. Within one entry, the first item
			// with creationFlag 1 supplies the ratio, and a later matching entry overwrites an
			// earlier one.
			foreach(var item in DApiReceiverData.masterExBreedSpecials) {
				if(item.resultDinosaurMasId == data.id) {
					ExBreedSpecialItem[] masExBreedSpecialItem = item.exBreedSpecialItems;
					if(masExBreedSpecialItem != null && 0 < masExBreedSpecialItem.Length){
						for(int k = 0; k < masExBreedSpecialItem.Length; k++) {
							if(masExBreedSpecialItem[k].creationFlag == 1) {
								data.ratio = masExBreedSpecialItem[k].ratio;
								break;
							}
						}
					}
				}
			}

			this._hintData[i] = data;
		}

		// カメラ、タップオブジェクトの割り当て
		SetAnchorCamera(_pageKind, EndPopUp, false);

		// ラベルの代入
		title.text = Localization.Get("BreedingHint");

		// The sort control is given changeSortCallback, which builds the cards for the chosen
		// attribute.
		sort.Initalize(sortKind, changeSortCallback, SortUI.IMAGE_TYPE.BREED);
	}


	void changeSortCallback()
	{
		if (changeSortFlag) {
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		changeSortFlag = true;
		setCardsCorrespondingToSort();
	}


	/// <summary>
	/// All three coroutines are stopped before starting over. Otherwise cards from an older pass
	/// would keep being added into the new grid, since CreateCard always parents to the current
	/// grid field.
	/// </summary>
	void setCardsCorrespondingToSort()
	{
		if (_setCardsCorrespondingToSortRoutine != null) {
			StopCoroutine(_setCardsCorrespondingToSortRoutine);
		}
		if (_createCardsLaterRoutine != null) {
			StopCoroutine(_createCardsLaterRoutine);
		}
		if (_createCardsBeforeRoutine != null) {
			StopCoroutine(_createCardsBeforeRoutine);
		}
		_setCardsCorrespondingToSortRoutine = setCardsCorrespondingToSortRoutine();
		StartCoroutine(_setCardsCorrespondingToSortRoutine);
	}


	IEnumerator setCardsCorrespondingToSortRoutine()
	{
		yield return 0;

		// Copies the grid's layout, then destroys the grid object with all its cards and rebuilds
		// an empty one with the same settings, clearing the previous list in one step.
		Vector3 localpos = grid.transform.localPosition;
		float width = grid.cellWidth;
		float cellHeight = grid.cellHeight;
		int line = grid.maxPerLine;
		UIGrid.Arrangement arrangment = grid.arrangement;
		Destroy (grid.gameObject);

		grid = new GameObject ("Grid").AddComponent<UIGrid>();
		grid.transform.parent = gridParent.transform;
		grid.transform.localScale = Vector3.one;
		grid.transform.localRotation = Quaternion.identity;
		grid.transform.localPosition = localpos;
		grid.arrangement = arrangment;
		grid.cellWidth = width;
		grid.cellHeight = cellHeight;
		grid.maxPerLine = line;

		List<BreedingBoostHintCard.HintData> hintDataList = new List<BreedingBoostHintCard.HintData> ();
		for (int i = 0; i < _hintData.Length; i++) {
            if (!_hintData[i].enable)
                continue;

			// Hides hints without a ratio unless their first parent is SHOP_LINK.
			if (_hintData [i].unitDragonId [0] != SHOP_LINK && _hintData [i].ratio < 0) {
				continue;
			}

			// Attributes come from the dinosaur master at id - 1, normalised by
			// GetDinosaurAttributeFixRange. A hint matches if either attribute equals the selected
			// sort, or if the sort is NO.
			SortUI.DINOSAUR_ATTRIBUTE attributeId = (SortUI.DINOSAUR_ATTRIBUTE)DinosaurLib.DApiReceiverData.dinosaurMasters[_hintData [i].id - 1].dinosaurAttributeId;
            SortUI.DINOSAUR_ATTRIBUTE attributeId2nd = (SortUI.DINOSAUR_ATTRIBUTE)DinosaurLib.DApiReceiverData.dinosaurMasters[_hintData [i].id - 1].dinosaurAttributeId2nd;
            attributeId = Dinosaur.GetDinosaurAttributeFixRange(attributeId);
			attributeId2nd = Dinosaur.GetDinosaurAttributeFixRange(attributeId2nd);

			if (attributeId == sort.GetDinosaurSort () || attributeId2nd == sort.GetDinosaurSort () || sort.GetDinosaurSort () == SortUI.DINOSAUR_ATTRIBUTE.NO) {
				hintDataList.Add (_hintData [i]);
				// _countIndex is the 1-based position of the latest match, so the target's 0-based
				// index is _countIndex - 1. It relies on being 0 on entry, which both exits of
				// this routine restore.
				_countIndex++;
				if (_dragonId == _hintData [i].id) {
					_scrollIndex = _countIndex - 1;
				}
			}
		}

		// Empty result: resets the targeting state and the scroll position and builds no cards.
		if (hintDataList.Count == 0) {
			_countIndex = 0;
			_scrollIndex = 0;
			_dragonId = 0;
			scrollView.ResetPosition ();
			yield break;
		}

		// Clamps the anchor so enough cards follow it. With 10 matches and the target at index 8,
		// the range is 0..6, so the anchor becomes 6; with 3 matches it is 0. A target that was
		// not found stays -1 or 0 and clamps to 0.
		if (hintDataList.Count - SCROLL_VIEW_CARD_COUNT >= 0) {
			_scrollIndex = Mathf.Clamp (_scrollIndex, 0, hintDataList.Count - SCROLL_VIEW_CARD_COUNT);
		} else {
			_scrollIndex = 0;
		}

		// The anchor card sits at the grid origin, and every other card is placed relative to it.
		CreateCard (hintDataList[_scrollIndex], Vector3.zero);

		yield return 0;

		// Resets the scroll one frame after the anchor card exists, so the view starts at it.
		scrollView.ResetPosition ();

		// Both directions are built side by side, one card per frame each.
		_createCardsBeforeRoutine = CreateCardsBeforeRoutine (hintDataList, _scrollIndex, cellHeight);
		_createCardsLaterRoutine = CreateCardsLaterRoutine (hintDataList, _scrollIndex, cellHeight);
		StartCoroutine (_createCardsBeforeRoutine);
		StartCoroutine (_createCardsLaterRoutine);

		// Clears targeting so later sort changes list from the top instead of jumping to the
		// dragon again.
		_countIndex = 0;
		_scrollIndex = 0;
		_dragonId = 0;
	}


	/// <summary>
	/// Places card i at cellHeight * (i - index) below the anchor; with cellHeight 200 and index 6,
	/// card 8 goes to y = -400.
	/// </summary>
	IEnumerator CreateCardsLaterRoutine (List<BreedingBoostHintCard.HintData> hintList, int index, float cellHeight)
	{
		for (int i = index + 1; i < hintList.Count; i++) {
			yield return 0;
			CreateCard (hintList[i], Vector3.down * cellHeight * (i - index));
		}
	}


	/// <summary>
	/// Mirror of CreateCardsLaterRoutine going upward: with index 6, card 4 goes 2 * cellHeight
	/// above the anchor.
	/// </summary>
	IEnumerator CreateCardsBeforeRoutine (List<BreedingBoostHintCard.HintData> hintList, int index, float cellHeight)
	{
		for (int i = index - 1; i >= 0; i--) {
			yield return 0;
			CreateCard (hintList[i], Vector3.up * cellHeight * (index - i));
		}
	}

	/// <summary>
	/// Instantiates a card under the current grid with this dialog's GameObject as its root. It
	/// also writes 1 into the player's view state at id - 1, so building a card counts as viewing
	/// it.
	/// </summary>
	void CreateCard(BreedingBoostHintCard.HintData hintCard, Vector3 localPosition)
	{
		GameObject card = (GameObject)Instantiate(Resources.Load("Prefab/Dialog/BreedingBoostHintCard"));
		card.transform.parent = grid.transform;
		card.transform.localPosition = localPosition;
		card.transform.localRotation = Quaternion.identity;
		card.transform.localScale = new Vector3(1f, 1f, 1f);
		
		BreedingBoostHintCard _card = card.gameObject.GetComponent<BreedingBoostHintCard>();
		_card.Initialize(this.gameObject, hintCard);

		hintCard.viewCount = 1;
		DApiReceiverData.playerData.breedHintBoostViewManages[hintCard.id - 1] = hintCard.viewCount;
	}


	/// <summary>
	/// Waits one frame, then resets the scroll position.
	/// </summary>
	IEnumerator scrollReset()
	{
		yield return 0;
		scrollView.ResetPosition ();
	}

	/// <summary>
	/// Passed to SetAnchorCamera as its callback; sets dialogOpend.
	/// </summary>
	void EndPopUp(){
		dialogOpend = true;
	}
	
	// 説明ダイアログの呼び出し
	void InfoDialog(){
		// Page kinds other than MAIN and BreedCave do nothing.
		if(this._pageKind == Page_Kind.MAIN){
			// 「ブリードヒント」説明
			MainGUI.GetMainGUI().SetBreedingBoostHintInfoDialog();
		} else if(_pageKind == Page_Kind.BreedCave) {
			BreedingCave.GetBreedCave().SetBreedingBoostHintInfoDialog();
		}
	}
	// ブースト購入ダイアログの呼び出し
	void OnBoostBtn(BreedingBoostHintCard bhcard){
		if(this._pageKind == Page_Kind.MAIN){
			// CallBackBoost is handed on so the purchase result is applied to player data here.
			MainGUI.GetMainGUI().SetBuyBreedingBoostHintDialog(bhcard, CallBackBoost);
		} else if(_pageKind == Page_Kind.BreedCave) {
			BreedingCave.GetBreedCave().SetBuyBreedingBoostHintDialog(bhcard, CallBackBoost);
		}
	}

	/// <summary>
	/// Opens the shop page for the hint's result dragon and closes this dialog; other page kinds do
	/// neither.
	/// </summary>
	void OnShopLinkBtn(BreedingBoostHintCard bhcard)
	{
		int id = bhcard._hintData.id;
		if (_pageKind == Page_Kind.MAIN) {
			MainGUI.GetMainGUI ().GoShopPageEggDetail (id, true);
			CloseDialog (true, true);
		} else if (_pageKind == Page_Kind.BreedCave) {
			BreedingCave.GetBreedCave ().GoShopPageEggDetail (id, true);
			CloseDialog (true, true);
		}
	}

	/// <summary>
	/// Applies a finished boost purchase locally: deducts jewelNum from the player's jewels and
	/// stores the new boost level and start time at dragonId - 1. It then records the spend with
	/// EffectMeasureManager.
	/// </summary>
	void CallBackBoost(int dragonId, int boostUp, int jewelNum)
	{
		DinosaurLib.DApiReceiverData.playerData.statusInfo.jewels -= jewelNum;
		DinosaurLib.DApiReceiverData.playerData.breedHintBoosts [dragonId - 1].boostUp = boostUp;
		DinosaurLib.DApiReceiverData.playerData.breedHintBoosts [dragonId - 1].boostBeginDateTime = DinoDateTime.GetDinosaurPstTime(false);
		EffectMeasureManager.AddUsedValueData (
			DinosaurLib.EnumEffectMeasureCategory1.BREED_HINT_BOOST,
			DinosaurLib.EnumEffectMeasureCategory2.BUY,
			DinosaurLib.EnumMasterDataParam.DINO_KIND_MEAT,
			dragonId,
			jewelNum,
			0);
	}
	
	//ボタン処理
	void ButtonMessageReceiver(string val)
	{
		// Buttons are ignored while BusyDialog reports busy; names other than Close and InfoBtn
		// are ignored.
		if (BusyDialog())
		{
			return;	
		}
		
		switch (val)
		{
		case "Close":
			CloseDialog ();
			break;				
		case "InfoBtn":
			InfoDialog();
			break;
		}
	}

	protected override void AndroidBackButton()
	{
		// Closes on Escape on Android and on Backspace in the Windows or macOS editor.
		if ((Input.GetKeyDown (KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
			(Input.GetKeyDown (KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) ||
			(Input.GetKeyDown (KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)) {
			CloseDialog ();
		}
	}
}
