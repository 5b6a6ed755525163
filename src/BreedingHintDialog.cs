/*
 * Shows a scrollable list of breeding hint cards built from the master breeding-hint table,
 * filtered by the attribute selected in a SortUI. Initalize stores the page kind and calls
 * InitalizeMain. InitalizeMain copies each master row into a HintData array, sets up the dialog
 * camera and hands changeSortCallback to the sort control. Each sort change rebuilds the card grid
 * from that array. Button messages and card callbacks go to MainGUI or EvolutionTempleGUI,
 * depending on the stored page kind.
 */
using UnityEngine;
using System.Collections;

public class BreedingHintDialog : Dialog 
{
	public const string PB_PATH = "Prefab/Dialog/BreedingHintDialog";					//プレハブのパス

	public SortUI				sort;
	public GameObject 			gridParent;
	public UIGrid 				grid;

	public UILabel title;
	
	/// <summary>
	/// One entry per master hint row, in master order, including disabled rows; the enable flag is
	/// only checked when cards are built.
	/// </summary>
	BreedingHintCard.HintData[]	_hintData;
	System.Collections.Generic.List<BreedingHintCard> hintCards;

	/// <summary>
	/// Set true by EndPopUp once the popup has finished.
	/// </summary>
	bool			dialogOpend;
	/// <summary>
	/// Stays false until the first sort callback, so only later sort changes play the selection
	/// sound.
	/// </summary>
	bool			changeSortFlag;
	
	// ====================================
	
	void Awake()
	{
		dialogOpend = false;
	}

	//	初期化(大本：ここは『エボリューション共通〜メイン』のルート)
	void InitalizeMain( SortUI.DINOSAUR_ATTRIBUTE sortKind ) 
	{
		DinosaurLib.MasterBreedingHint[] masterBreedingHints = DinosaurLib.DApiReceiverData.masterBreedingHints;

		_hintData = new BreedingHintCard.HintData[masterBreedingHints.Length];

		for( int q = 0; q < masterBreedingHints.Length; q++ ) {
			BreedingHintCard.HintData l_hint     = new BreedingHintCard.HintData();
			l_hint.id           = masterBreedingHints[q].resultDragonId;
			l_hint.enable       = masterBreedingHints[q].enable;

			l_hint.unitDragonId = new int[2];
			l_hint.unitDragonId[0] = masterBreedingHints[q].unitDragonIdA;
			l_hint.unitDragonId[1] = masterBreedingHints[q].unitDragonIdB;

			l_hint.kind         = ( BreedingHintCard.HintKind )masterBreedingHints[q].kind;
			l_hint.buy          = ( BreedingHintCard.HintBuy )masterBreedingHints[q].buy;
			l_hint.nesJewel     = masterBreedingHints[q].jewel;
			// Hint ids are 1-based and the purchase array is 0-based, so id 3 reads element 2; any
			// nonzero value counts as bought.
			l_hint.isBought     = DinosaurLib.DApiReceiverData.playerData.breedHintPurchase[l_hint.id-1] == 0 ? false : true;
			
			_hintData[q] = l_hint;
		}

		// EndPopUp is passed as the callback for the end of the popup.
		SetAnchorCamera( _pageKind, new System.Action(EndPopUp), false );
						
		title.text = Localization.Get("EvolvingHintTitle");

		// Cards are only created through changeSortCallback, so the grid is not filled until the
		// sort control invokes it.
		sort.Initalize( sortKind, new System.Action(changeSortCallback), SortUI.IMAGE_TYPE.BREED );

	}

	void changeSortCallback()
	{
		if (changeSortFlag)
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		changeSortFlag = true;

		setCardsCorrespondingToSort();
	}

	//リードカード
	void ReadCards(){
		
		for( int i=0; i<5; i++ ) {
			SortUI.DINOSAUR_ATTRIBUTE attribute = (SortUI.DINOSAUR_ATTRIBUTE)DinosaurLib.DApiReceiverData.dinosaurMasters[(_hintData[i].id-1)].dinosaurAttributeId;
			attribute = Dinosaur.GetDinosaurAttributeFixRange(attribute);
			
			if( attribute == sort.GetDinosaurSort() || sort.GetDinosaurSort() == 0 ) {
				hintCards[i].gameObject.SetActive( true );
				hintCards[i].SetHintData( _hintData[i] );
			}
		}
	}

	void setCardsCorrespondingToSort()
	{		
		Vector3 saveGridPosition = grid.transform.localPosition;
		float saveGridCellWigth = grid.cellWidth;
		float saveGridCellHeight = grid.cellHeight;
		int saveGridMaxPerLine = grid.maxPerLine;
		UIGrid.Arrangement saveGridarrangement = grid.arrangement;

		// The whole grid is destroyed and rebuilt instead of clearing its children, which also
		// drops every card from the previous filter; the layout settings saved above make the new
		// grid match the old one.
		Destroy( grid.gameObject );

		grid = ( new GameObject( "Grid" ) ).AddComponent<UIGrid>();
		grid.transform.parent = gridParent.transform;
		grid.transform.localScale = Vector3.one;
		grid.transform.localRotation = Quaternion.identity;
		grid.transform.localPosition = saveGridPosition;

		grid.arrangement = saveGridarrangement;
		grid.cellWidth = saveGridCellWigth;
		grid.cellHeight = saveGridCellHeight;
		grid.maxPerLine = saveGridMaxPerLine;

		// Disabled hints are skipped. A card is shown when either attribute, after range fixing,
		// equals the sort, or when the sort is 0, which shows every enabled hint. For example, a
		// hint whose second attribute matches appears even if its first attribute does not.
		for( int n = 0; n < _hintData.Length; n++ ) {
			if ( !_hintData[n].enable ) continue;
			SortUI.DINOSAUR_ATTRIBUTE attribute = (SortUI.DINOSAUR_ATTRIBUTE)DinosaurLib.DApiReceiverData.dinosaurMasters[(_hintData[n].id-1)].dinosaurAttributeId;
			SortUI.DINOSAUR_ATTRIBUTE attribute2 = (SortUI.DINOSAUR_ATTRIBUTE)DinosaurLib.DApiReceiverData.dinosaurMasters[(_hintData[n].id-1)].dinosaurAttributeId2nd;
			attribute = Dinosaur.GetDinosaurAttributeFixRange(attribute);
			attribute2 = Dinosaur.GetDinosaurAttributeFixRange(attribute2);

			if( attribute == sort.GetDinosaurSort() || attribute2 == sort.GetDinosaurSort() || sort.GetDinosaurSort() == 0 ) {
				// Each card is a fresh prefab instance parented to the new grid with an identity
				// local transform; the grid arranges the cards later.
				GameObject gCard = Instantiate( Resources.Load( "Prefab/Dialog/BreedingHintCard" ) ) as GameObject;
				gCard.transform.parent = grid.transform;
				gCard.transform.localPosition = new Vector3( 0f, 0f, 0f );
				gCard.transform.localRotation = Quaternion.identity;
				gCard.transform.localScale = new Vector3( 1f, 1f, 1f );
				BreedingHintCard card = gCard.gameObject.GetComponent<BreedingHintCard>();
				
				card.Initialize( this.gameObject, _hintData[n] );
			}
		}
		
		// Layout is deferred to the coroutine rather than done in this frame.
		StartCoroutine(scrollReset());
	}

	IEnumerator scrollReset()
	{
		// Waits one frame so that Unity has finished the deferred Destroy of the old grid before
		// the new cards are repositioned and the scroll view returns to its start.
		yield return null;
		//グリッドを再編成
		grid.Reposition();
		//UIScrollViewを最初にリセット
		gridParent.GetComponent<UIScrollView>().ResetPosition();
	}

	//public
	//外部から
	public void Initalize( SortUI.DINOSAUR_ATTRIBUTE sortKind, Dialog.Page_Kind pageKind = Dialog.Page_Kind.MAIN )
	{
		_pageKind = pageKind;
		InitalizeMain( sortKind );
	}

	//ポップアップした終わったところから
	void EndPopUp()
	{
		dialogOpend = true;
	}

	void InfoDialog()
	{
		// Page kinds other than MAIN and Evolution do nothing.
		if( _pageKind == Dialog.Page_Kind.MAIN) {
			MainGUI.GetMainGUI().SetBreedingHintInfoDialog();
		}
		else if(_pageKind == Dialog.Page_Kind.Evolution){
			EvolutionTempleGUI.GetEvolutionTempleGUI().SetBreedingHintInfoDialog();
		}
	}

	void SetBreedingHint()
	{

	}

	/// <summary>
	/// Receives the card whose jewel button was pressed; the purchase dialog that opens depends on
	/// the page this list was opened from.
	/// </summary>
	void OnJewelBtn( BreedingHintCard bhcard ) {
		if(_pageKind == Dialog.Page_Kind.MAIN) {
			MainGUI.GetMainGUI().SetBreedingHintDialog( bhcard );
		}
		else if(_pageKind == Dialog.Page_Kind.Evolution) {
			EvolutionTempleGUI.GetEvolutionTempleGUI().SetBuyBreedingHintDialog( bhcard );
		}
	}

	void OnAdventureMap()
	{
		// The lab is put to sleep only if it exists; then the adventure page opens and this dialog
		// closes.
		if(GameObjectList.lab != null) {
			Lab l = GameObjectList.lab.GetComponentInChildren<Lab>();
			l.MSleepObject(true);
		}
		
		MainGUI.GetMainGUI().OpenAdventurePage();
		
		CloseDialog( false, true );
	}

	// ====================================

	void ButtonMessageReceiver(string val)
	{

		// Every button message is ignored while the dialog is busy.
		if( BusyDialog() ) {
			return;
		}

		switch(val){
		case "Close":
			CloseDialog( true, true );
			break;
		case "InfoBtn":
			this.InfoDialog();
			break;
		default:
			break;
		}
	}

	protected override void AndroidBackButton()
	{
		// Escape closes the dialog on Android, and Backspace does the same in the Windows and
		// macOS editors.
		if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
			(Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) ||
			(Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor))
		{
			CloseDialog( true, true );
		}
	}
}
