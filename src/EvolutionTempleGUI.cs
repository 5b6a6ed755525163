/*
 * Runs the evolution screen. Two side-by-side scroll lists are built from the same exp-sorted
 * evolvable dinosaurs, so index i in the left and right lists is the same dinosaur. Picking a card
 * on one side locks its twin on the other side and re-filters the other list through
 * DinosaurCombination. When both picks stay STATE_SELECTED, the evolution button opens a
 * confirmation dialog; confirming closes the screen and starts MainGUI.Evolution. The first six
 * cards per list get icons at once, and the rest load in a coroutine that waits while either list
 * scrolls or a card is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using DinosaurLib;

public class EvolutionTempleGUI : MonoBehaviour {
	public const string PREFAB_PATH= "Prefab/Evolution/EvolutionTemple";

	public enum Button_Kind{
		CLOSE,
		LEFT,
		RIGHT,
		EVOLUTION,
	}

	public enum SelectListPosition {
		LEFT,
		RIGHT,
	}

	private const string GRID1_PATH = "Camera/ListInner1/Scroll/ScrollView/Anchor/GridParent/Grid";
	private const string GRID2_PATH = "Camera/ListInner2/Scroll/ScrollView/Anchor/GridParent/Grid";
	private const string STATUS_BAR_PATH = "Camera/StatusBg";

	/// <summary>
	/// BusyScroll compares each scroll view's change in local y since its previous call against
	/// this value.
	/// </summary>
	private const float BusyScrollDecision = 10.0f;	//慣性を判定するスクロールバー移動量

	private UIGrid	_grid1;
	private UIGrid	_grid2;

	private GameObject	_rootObject;

	private EvolutionTemple				_evolutionObject;

	private	List<EvolutionCard>			evolutionCardListLeft;
	private	List<EvolutionCard>			evolutionCardListRight;

	public	UILabel	underAnnounce;			// 説明

	public enum DinosaurState{
		STATE_ACTIVE,	//有効
		STATE_DEACTIVE,	//無効（10レベル未満）
		STATE_BUSY,		//無効（不適合種）
		STATE_SELECTED,	//選択済	
		STATE_SELECTED_THE_OTHER,	//選択された能力１の復活ドラゴンの能力２
		STATE_BATTLE_MEMBER,	//使役中
		STATE_LEADER,		//リーダーキャラ
		STATE_DEACTIVE_COMBINATION, //無効（合成ドラゴンではない）
		STATE_DEACTIVE_LEAGUE_CLASS, //無効（リーグチケットの制限）
        STATE_DEACTIVE_SELECTED, //選択できないドラゴンが選ばれている
    };

	public	UISprite	evolutionBtn;

	private	EvolutionCard	evolutionCardLeftSelected;
	private	EvolutionCard	evolutionCardRightSelected;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GetEvolutionTempleGUI returns null whenever no
	/// temple screen exists.
	/// </summary>
	public static EvolutionTempleGUI	instance;

	public GameObject _arrow;

	/// <summary>
	/// Counts the cards ReadDragon has built. Only while it is below InitReadingCount does a card
	/// load its icon immediately.
	/// </summary>
	private int readed = 0;
	/// <summary>
	/// BackReadDragon starts loading at this index, so the two loaders split the lists exactly
	/// here.
	/// </summary>
	private const int InitReadingCount = 6;
	private List<DinosaurData> dinoReadingList = new List<DinosaurData>();
	private UnityEngine.Object cardPrb;

	private	bool		cardPressStatus;		// カード操作してるか
	private	AlertBt1Dialog		_alertBt1Dialog;		// NotAvverableダイアログ
	/// <summary>
	/// Filled by OpenEvolutionConfirmationDialog and read by Close(true) for the result id and
	/// whether this is a first evolution.
	/// </summary>
	private	DinosaurCombination.ResultBreeding	resultEvolutionDragonId;		// 合成成功したID情報

	/// <summary>
	/// The grids are found by fixed hierarchy paths, and cardPrb is loaded here because ReadDragon,
	/// called later from Init, instantiates it for every card.
	/// </summary>
	void Awake () {
		// Gridにpositionを登録
		GameObject g = base.gameObject.transform.Find( GRID1_PATH).gameObject;
		_grid1 = g.GetComponent<UIGrid>();		// リストグリッド
		g = base.gameObject.transform.Find( GRID2_PATH).gameObject;
		_grid2 = g.GetComponent<UIGrid>();		// リストグリッド
		instance = this;
		_arrow.gameObject.SetActive (false);
	    cardPrb = Resources.Load ("Prefab/Evolution/EvolutionCard");
	}

	void Update() {
		AndroidBackButton ();
	}

	void OnDestroy () {
		instance = null;
	}

	public static EvolutionTempleGUI GetEvolutionTempleGUI () {
		return instance;
	}

	[SerializeField]
	private UILabel underButton;

	public	UIAnchor[]		_anchor;

	/// <summary>
	/// Hides the loading overlay only after Reposition has waited two frames and laid out both
	/// lists.
	/// </summary>
	private IEnumerator DisableNowLoading() {
		yield return StartCoroutine(Reposition());
		yield return StartCoroutine(NowLoading.DisableNowLoading(0));
	}

	public	UIPanel	_panelLeft;
	public	UIPanel	_panelRight;

	// エボリューション用の表示初期化
	public void Init(GameObject root, EvolutionTemple tmpL) {
		CameraRevise.Revise(GetComponent<UIRoot>());
		_rootObject = root;
		_evolutionObject = tmpL;

		_evolutionObject.isOpend = true;

		ReadDragon ();
		_rootObject.SetActive(false);
		AddStatusPanel();
		
		underAnnounce.text = Localization.Get ("EvolutionTempleUnderDescription");

		StartCoroutine(DisableNowLoading());

		StartCoroutine( BackReadDragon());
		underButton.text = Localization.Get ("EvolutionTempleUnderButtonNoSelect");
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.EvolutionTemple, true, null);
		StartCoroutine(AnchorOn());
	}
	
	/// <summary>
	/// From each Grid, three parents up is the ScrollView in the GRID paths. The scroll is reset
	/// before the grids are laid out again.
	/// </summary>
	private IEnumerator Reposition() {
		yield return null;
		yield return null;
		_grid1.transform.parent.parent.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
		_grid2.transform.parent.parent.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
		_grid1.Reposition ();
		_grid2.Reposition ();
    }

	private void AddStatusPanel () {
		GameObject root = base.gameObject.transform.Find(STATUS_BAR_PATH).gameObject;

		GameObject g = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
		g.layer = base.gameObject.layer;
		g.transform.parent = root.transform;
		g.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		g.transform.localRotation = Quaternion.identity;
		g.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		StatusPanel _StatusPanel = g.GetComponent<StatusPanel>();
		_StatusPanel.Initalize( _rootObject, CallBackShop );
	}


	void ReadDragon() {
		evolutionCardListLeft = new List<EvolutionCard>();
		evolutionCardListRight = new List<EvolutionCard>();
		dinoReadingList = new List<DinosaurData>();
		// Sorts by exp, highest first, through a zero-padded string so that text order matches
		// number order: 1200 becomes "0000001200" and sorts above 95 as "0000000095".
		var sorted = DinosaurLib.DApiReceiverData.dinosaurDatas.OrderByDescending( p => string.Format("{0:D10}", p.exp) );
		foreach (DinosaurData dinosaur in sorted) {
			dinoReadingList.Add(dinosaur);
		}
		int i=0;
		readed = 0;
		// Dinosaurs that cannot evolve are skipped but i still advances, so card names such as
		// chara3 can skip numbers. Each kept dinosaur gets one card in both lists, which keeps the
		// lists the same length and index-aligned; SetSelectedDinosaur depends on this.
		for( i = 0; i < dinoReadingList.Count; i++) {
			DinosaurData dD = dinoReadingList[i];
			if ( !DinosaurCombination.IsDinosaurEvolution(dD.dinosaurMasId) ) {
				continue;
			}
			// LeftList
			GameObject o = Instantiate(cardPrb) as GameObject;
			o.name = string.Format("chara{0}", i + 1);
			o.transform.parent = _grid1.transform;
			o.transform.localPosition = new Vector3(0f, 0f, 0f);
			o.transform.localRotation = Quaternion.identity;
			o.transform.localScale = new Vector3(1f, 1f, 1f);
			EvolutionCard ec = o.gameObject.GetComponent<EvolutionCard>();
			evolutionCardListLeft.Add( ec);
			ec.Initalize(this.gameObject, dD, SelectListPosition.LEFT,_panelLeft);
			if ( readed < InitReadingCount ){
					ec.SetIcon();
			}
			// RightList
			o = Instantiate(cardPrb) as GameObject;
			o.name = string.Format("chara{0}", i + 1);
			o.transform.parent = _grid2.transform;
			o.transform.localPosition = new Vector3(0f, 0f, 0f);
			o.transform.localRotation = Quaternion.identity;
			o.transform.localScale = new Vector3(1f, 1f, 1f);
			ec = o.gameObject.GetComponent<EvolutionCard>();
			evolutionCardListRight.Add( ec);
			ec.Initalize(this.gameObject, dD, SelectListPosition.RIGHT,_panelRight);
			if ( readed < InitReadingCount ){
				ec.SetIcon();	//最初の６体を先に読み込み
			}
			// readed counts only kept dinosaurs, so the first six evolvable dinosaurs get icons,
			// not the first six in the sorted list.
			readed ++;
		}
		_grid1.gameObject.transform.parent.gameObject.GetComponent<UIWidget>().enabled = false;
		_grid2.gameObject.transform.parent.gameObject.GetComponent<UIWidget>().enabled = false;
		_grid1.Reposition ();
		_grid2.Reposition ();
	}

	/// <summary>
	/// Loads the remaining icons one per frame, alternating left then right. With 10 cards, indices
	/// 6 to 9 take at least eight frames. Before each load it waits for scrolling to stop and for
	/// no card to be pressed.
	/// </summary>
	private IEnumerator BackReadDragon() {
		int i=0;
		for( i = InitReadingCount; i<evolutionCardListLeft.Count; i++) {
			while(BusyScroll() || cardPressStatus){		yield return null;	}		// 慣性終わった？
			evolutionCardListLeft[i].SetIcon();
			yield return null;
			while(BusyScroll() || cardPressStatus){		yield return null;	}		// 慣性終わった？
			evolutionCardListRight[i].SetIcon();
			yield return null;
		}
	}
	
	private float oldScrollYG1 = 0.0f;
    private float oldScrollYG2 = 0.0f;

	/// <summary>
	/// Each call also stores the current y values, so the result means movement since the last
	/// call. A move from y 100 to 115 gives 15, above 10, so it is busy. The first call measures
	/// from 0.
	/// </summary>
	private bool BusyScroll()
	{
		bool ret = false;
		float sclA = Math.Abs(_grid1.transform.parent.parent.parent.gameObject.transform.localPosition.y - oldScrollYG1);
		if(sclA > BusyScrollDecision) {
			ret = true;
		}
		oldScrollYG1 = _grid1.transform.parent.parent.parent.gameObject.transform.localPosition.y;
		float sclB = Math.Abs(_grid2.transform.parent.parent.parent.gameObject.transform.localPosition.y - oldScrollYG2);
		if(sclB > BusyScrollDecision) {
			ret = true;
		}
		oldScrollYG2 = _grid2.transform.parent.parent.parent.gameObject.transform.localPosition.y;

		return ret;
	}

	/// <summary>
	/// Any value other than LEFT returns the right list.
	/// </summary>
	public	List<EvolutionCard>	GetEvolutionCardLists(SelectListPosition pos)
	{
		if (pos == SelectListPosition.LEFT) return evolutionCardListLeft; 
		else return evolutionCardListRight; 
	}

	/// <summary>
	/// Does nothing unless both sides have a card and both cards are still STATE_SELECTED, the same
	/// test renewEvolutionBtnPicture uses to turn the button blue.
	/// </summary>
	public	void	Evolution()
	{
		if(evolutionCardLeftSelected != null && evolutionCardRightSelected != null) {
			if (evolutionCardLeftSelected.GetState () == DinosaurState.STATE_SELECTED
				&& evolutionCardRightSelected.GetState () == DinosaurState.STATE_SELECTED) {
				OpenEvolutionConfirmationDialog ();
			}
			return;
		}
	}

	/// <summary>
	/// The result is computed before the dialog opens, so the dialog can show the result dragon and
	/// Close can later read its kind.
	/// </summary>
	private void OpenEvolutionConfirmationDialog() {
		DinosaurLib.DinosaurCombination.ResultBreeding ret = DinosaurLib.DinosaurCombination.DinosaurEvolution(evolutionCardLeftSelected._dinosaurData, evolutionCardRightSelected._dinosaurData);
		resultEvolutionDragonId = ret;
		GameObject windowObj = Instantiate(Resources.Load("Prefab/Evolution/EvolutionConfirmationDialog")) as GameObject;
		windowObj.layer = base.gameObject.layer;
		SetDialogPostion( windowObj );
        windowObj.GetComponent<EvolutionConfirmationDialog>().Initalize(CallbackEvolutionConfirmationDialog, evolutionCardLeftSelected._dinosaurData.dinosaurMasId, evolutionCardRightSelected._dinosaurData.dinosaurMasId, resultEvolutionDragonId.resultDragonId);
	}

	/// <summary>
	/// Only a confirm leads to Close(true); any other answer leaves the screen as it is.
	/// </summary>
	private void CallbackEvolutionConfirmationDialog(bool btn) {
		if (btn) {
			StartCoroutine(Close(true));
		}		
	}

	//ボタンが押された時、ここにメッセージが来る
	public void ButtonMessageReceiver(string buttonName)
	{
		switch(buttonName)
		{
			case "close":
				StartCoroutine(Close(false));
				break;
			case "EvolutionBtn":
				Evolution () ;
				break;
		    // Ignored during the tutorial. Otherwise it opens the hint dialog with FIRE as the
		    // starting attribute.
		    case "EvolvingHintBtn":
		        if (TutorialController.InTutorialNow())
		        {
		            return;
		        }
		        SetBreedingHintDialog(SortUI.DINOSAUR_ATTRIBUTE.FIRE);
			    break;
			default:
				DebugPlayMode.LogError("ERROR: EvolutionTempleGUI.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
				break;
		}
	}

	/// <summary>
	/// If this side already had a pick, that card and its twin return to ACTIVE. The new pick
	/// becomes SELECTED and its twin at the same index becomes SELECTED_THE_OTHER, so one dinosaur
	/// cannot fill both sides. Picking left index 3 locks right[3]. The other list is then filtered
	/// against the new pick.
	/// </summary>
	public	void	SetSelectedDinosaur( EvolutionCard ec)
	{
		Debug.Log (ec);
		if(ec._selectPos == SelectListPosition.RIGHT)
		{
			//右の処理
			if(evolutionCardRightSelected ) {
				evolutionCardRightSelected.SetState(DinosaurState.STATE_ACTIVE);
				// 1を有効に戻す
				int index = evolutionCardListRight.IndexOf(evolutionCardRightSelected);
				EvolutionCard ecAnother = evolutionCardListLeft[index];
				ecAnother.SetState(DinosaurState.STATE_ACTIVE);
			}
			// 2を有効にする
			evolutionCardRightSelected = ec;
			evolutionCardRightSelected.SetState(DinosaurState.STATE_SELECTED);
			// 1を操作不能にする
			int index2 = evolutionCardListRight.IndexOf(ec);
			EvolutionCard ecAnother2 = evolutionCardListLeft[index2];
			ecAnother2.SetState(DinosaurState.STATE_SELECTED_THE_OTHER);
			// さらに1を操作できる恐竜だけ絞り込む
			EvolutionDragonsAction(ec, evolutionCardListRight, evolutionCardListLeft);
		}else if(ec._selectPos == SelectListPosition.LEFT){
			//左の処理
			if(evolutionCardLeftSelected) {
				evolutionCardLeftSelected.SetState(DinosaurState.STATE_ACTIVE);
				// 2を有効に戻す
				int index = evolutionCardListLeft.IndexOf(evolutionCardLeftSelected);
				EvolutionCard ecAnother = evolutionCardListRight[index];
				ecAnother.SetState(DinosaurState.STATE_ACTIVE);
			}
			// 1を有効にする
			evolutionCardLeftSelected = ec;
			evolutionCardLeftSelected.SetState(DinosaurState.STATE_SELECTED);
			// 2を操作不能にする
			int index2 = evolutionCardListLeft.IndexOf(ec);
			EvolutionCard ecAnother2 = evolutionCardListRight[index2];
			ecAnother2.SetState(DinosaurState.STATE_SELECTED_THE_OTHER);
			// さらに2を操作できる恐竜だけ絞り込む
			EvolutionDragonsAction(ec, evolutionCardListLeft, evolutionCardListRight);
		}
	}

	// カードが再選択された時のリアクション
	public	void	SetUnSelectedDinosaur( EvolutionCard ec)
	{
		if(ec._selectPos == SelectListPosition.RIGHT) {
			// 2を解除した場合
			if (ec == evolutionCardRightSelected) {
				evolutionCardRightSelected.SetState(DinosaurState.STATE_ACTIVE);
				for (int i = 0; i < evolutionCardListRight.Count; i++) {
					evolutionCardListRight[i].InitState();
				}
				for (int i = 0; i < evolutionCardListLeft.Count; i++) {
					evolutionCardListLeft[i].InitState();
				}
				evolutionCardRightSelected = null;
				// 1が選択されていれば
				if(evolutionCardLeftSelected ) {
					// 1を操作不能にする
					int index2 = evolutionCardListLeft.IndexOf(evolutionCardLeftSelected);
					EvolutionCard ecAnother2 = evolutionCardListRight[index2];
					ecAnother2.SetState(DinosaurState.STATE_SELECTED_THE_OTHER);
					// さらに1を操作できる恐竜だけ絞り込む
					EvolutionDragonsAction(evolutionCardLeftSelected, evolutionCardListLeft, evolutionCardListRight);				
				}
			}
		}else if(ec._selectPos == SelectListPosition.LEFT) {
			// 1を解除した場合
			if (ec == evolutionCardLeftSelected) {
				evolutionCardLeftSelected.SetState(DinosaurState.STATE_ACTIVE);
				for (int i = 0; i < evolutionCardListRight.Count; i++) {
					evolutionCardListRight[i].InitState();
				}
				for (int i = 0; i < evolutionCardListLeft.Count; i++) {
					evolutionCardListLeft[i].InitState();
				}
				evolutionCardLeftSelected = null;
				// 2が選択されていれば
				if(evolutionCardRightSelected ) {
					// 2を操作不能にする
					int index2 = evolutionCardListRight.IndexOf(evolutionCardRightSelected);
					EvolutionCard ecAnother2 = evolutionCardListLeft[index2];
					ecAnother2.SetState(DinosaurState.STATE_SELECTED_THE_OTHER);
					// さらに2を操作できる恐竜だけ絞り込む
					EvolutionDragonsAction(evolutionCardRightSelected, evolutionCardListRight, evolutionCardListLeft);				
				}
			}
		}
	}

	// 合成術を使って機能する恐竜のみアクティブにアクションする
	private void EvolutionDragonsAction(EvolutionCard ec, List<EvolutionCard> selectedEvolutionCards, List<EvolutionCard> otherEvolutionCards)
	{
		// 未選択＋合成の可能性が残っている恐竜を絞り込む
		foreach (EvolutionCard evoCard in otherEvolutionCards) {
				if (evoCard._dinosaurState == DinosaurState.STATE_ACTIVE ||
					evoCard._dinosaurState == DinosaurState.STATE_DEACTIVE_COMBINATION ||
					evoCard._dinosaurState == DinosaurState.STATE_DEACTIVE_LEAGUE_CLASS) {
					int[] ret = DinosaurCombination.DinosaurEvolutionCandidate(ec._dinosaurData, evoCard._dinosaurData);
					if (ret[0] == 1) {
						// 成功可能ドラゴン
						evoCard.SetState(DinosaurState.STATE_ACTIVE);
					} else if (ret[0] == 2) {
						// リーグチケットの色を変更
						int leagueClassId = ret[1];
						evoCard.SetState(DinosaurState.STATE_DEACTIVE_LEAGUE_CLASS, leagueClassId);
					} else {
						evoCard.SetState(DinosaurState.STATE_DEACTIVE_COMBINATION);
					}
				}
		}
		
		// 選択済みカードの場合
		int cnt = 0;
		foreach (EvolutionCard selectCard in otherEvolutionCards) {
			if (selectCard._dinosaurState == DinosaurState.STATE_ACTIVE) {
				cnt++;
			}
		}
		if (cnt > 0 || (evolutionCardLeftSelected != null && evolutionCardRightSelected != null)) {
			foreach (EvolutionCard evoCard in selectedEvolutionCards) {
				if (evoCard._dinosaurState == DinosaurState.STATE_ACTIVE) {
					evoCard.SetState(DinosaurState.STATE_DEACTIVE_SELECTED);
				}
			}
		}
	}
	
	/// <summary>
	/// 絵の更新
	/// </summary>
	public	void	renewEvolutionBtnPicture()
	{
		if(evolutionCardLeftSelected != null && evolutionCardRightSelected != null) {
			if (evolutionCardLeftSelected.GetState () == DinosaurState.STATE_SELECTED
			    && evolutionCardRightSelected.GetState () == DinosaurState.STATE_SELECTED) {
				underButton.text = Localization.Get ("EvolutionTempleUnderButtonSelected");
				evolutionBtn.spriteName = "Btn_Cmm_Slice_Blue3";
			} else {
				underButton.text = Localization.Get ("EvolutionTempleUnderButtonNoSelect");
				evolutionBtn.spriteName = "Btn_Cmm_Slice_Gray1";
			}
		} else {
			underButton.text = Localization.Get ("EvolutionTempleUnderButtonNoSelect");
			evolutionBtn.spriteName = "Btn_Cmm_Slice_Gray1";
		}
	}

	/// <summary>
	/// Runs behind the loading overlay and shows the root again. On an evolution, the result id is
	/// added to the first-evolution history, creating the list when it is null, if the kind is
	/// FirstBreedingList. MainGUI.Evolution then runs on MainGUI, so it is not tied to this object,
	/// which is destroyed next. The dinosaurs are passed by their no values, not their master ids.
	/// </summary>
	private IEnumerator Close(bool evolution = false)
	{
		yield return	StartCoroutine(NowLoading.EnableNowLoading(false,0f));
		_rootObject.SetActive(true);
		// 閉じる前実行
		if(evolution) {
			// 初合成の場合、合成履歴に追加する
			if (resultEvolutionDragonId.kind == DinosaurCombination.BreedResultKind.FirstBreedingList) {
				if (DApiReceiverData.playerData.firstEvolutionListHistories == null) {
					DApiReceiverData.playerData.firstEvolutionListHistories = new List<int>();
				}
				DApiReceiverData.playerData.firstEvolutionListHistories.Add(resultEvolutionDragonId.resultDragonId);
			}
			MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().Evolution(_evolutionObject, evolutionCardLeftSelected._dinosaurData.no, evolutionCardRightSelected._dinosaurData.no, resultEvolutionDragonId.resultDragonId));
		}
		// Temple 削除
		Destroy(gameObject);
		
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();	// 必要ないアセットを削除
		
	}

	// 各ボタンプレハブにダイアログを出すときの位置を指定
	private void SetDialogPostion( GameObject setObject ) {
		setObject.transform.parent = this.gameObject.transform;
		setObject.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		setObject.transform.localRotation = new Quaternion(0,0,0,0);
		setObject.transform.localPosition = new Vector3(0,0,0);
	}

	/// <summary>
	// 選択不能の際に発生するダイアログ表示
	/// </summary>
	public void MakeAlertDialog(DinosaurState state, int leagueClassId = 0) {
		GameObject windowObj = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
        windowObj.layer = base.gameObject.layer;
		SetDialogPostion( windowObj );
        var panel = windowObj.GetComponent<UIPanel>();
        panel.renderQueue = UIPanel.RenderQueue.Explicit;
        panel.startingRenderQueue = 4500;
        string text = string.Empty;
        switch (state) {
            case DinosaurState.STATE_BUSY:
                text = Localization.Get("DinosaurIncompatibleText");
                break;
            case DinosaurState.STATE_DEACTIVE:
                text = Localization.Get("LessLevel10Text");
                break;
            case DinosaurState.STATE_SELECTED_THE_OTHER:
                text = Localization.Get("DinosaurEvolutionSelectedErrorText");
                break;
            case DinosaurState.STATE_BATTLE_MEMBER:
                text = Localization.Get("DinosaurEvolutionBattleMemberErrorText");
                break;
            case DinosaurState.STATE_LEADER:
                text = Localization.Get("DinosaurEvolutionLeaderErrorText");
                break;
            case DinosaurState.STATE_DEACTIVE_COMBINATION:
                text = Localization.Get("DinosaurEvolutionDeactiveCombinationErrorText");
                break;
            case DinosaurState.STATE_DEACTIVE_LEAGUE_CLASS:
                text = string.Format(Localization.Get("DinosaurEvolutionDeactiveLeagueClassErrorText"), leagueClassId);
                break;
            case DinosaurState.STATE_DEACTIVE_SELECTED:
                text = Localization.Get("DinosaurEvolutionDeactiveSelectedErrorText");
                break;
        }
        windowObj.GetComponent<AlertBt1Dialog>().Initalize(Dialog.ICON_TYPE.Exclamation, Localization.Get("NotAvailableTitle"), text, Dialog.Page_Kind.MAIN, null, true, "OK");
		_alertBt1Dialog	 = windowObj.GetComponent<AlertBt1Dialog>();

	}

	/// <summary>
	/// Opens the shop on the values tab with the given sort, hands it _rootObject, then destroys
	/// this screen after the loading overlay is up.
	/// </summary>
	private IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort) {
		yield return	StartCoroutine(NowLoading.EnableNowLoading(false,0f));

		GameObject goShop = Instantiate(Resources.Load("Prefab/Shop/Shop")) as GameObject;
		goShop.transform.localPosition = Vector3.zero;
		goShop.transform.localRotation = Quaternion.identity;
		goShop.transform.localScale = Vector3.one;
		goShop.GetComponent<ShopGUI>().Init(CategoryTab.TAB.VALUES, sort, _rootObject.gameObject, false);

		Destroy(gameObject);

		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();	// 必要ないアセットを削除

	}

	/// <summary>
	/// Handed to the status panel in AddStatusPanel, so its shop request replaces this screen.
	/// </summary>
	private void CallBackShop(SortUI.VALUE_ATTRIBUTE sort) {
		StartCoroutine(MakeShopPage(sort));
	}
	
	/// <summary>
	/// While true, BackReadDragon stops loading icons.
	/// </summary>
	public	void	SetEvolutionCardPressInfo( bool isDown){ cardPressStatus = isDown; }

	// 現在の環境が Android のときだけ戻るボタン（エスケープキー）の操作を受け付ける
	protected void AndroidBackButton()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android ||
		   Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor || Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)
		{
			if(_alertBt1Dialog != null){
				return;
			}
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1f, false);
			StartCoroutine(Close(false));
		}	
	}

	/// <summary>
	/// Enables the anchors after waiting two frames; a null array is skipped.
	/// </summary>
	private IEnumerator AnchorOn() {
		yield return null;
		yield return null;
		if (_anchor != null) {
			foreach (UIAnchor a in _anchor) {
				a.enabled = true;
			}
		}
	}

    /// <summary>ブリード進化ヒントダイアログ生成</summary>
	public void SetBreedingHintDialog(SortUI.DINOSAUR_ATTRIBUTE sort)
	{
		GameObject bhd = Instantiate (Resources.Load ("Prefab/Dialog/BreedingHintDialog")) as GameObject; 
	    bhd.transform.parent = transform;
		bhd.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		bhd.transform.localRotation = new Quaternion(0, 0, 0, 0);
        bhd.GetComponent<BreedingHintDialog>().Initalize(sort, Dialog.Page_Kind.Evolution);
	}

	/// <summary>ブリード進化ヒント説明ダイアログ生成</summary>
    public void SetBreedingHintInfoDialog()
    {
        GameObject bhid = Instantiate(Resources.Load("Prefab/Dialog/BreedingHintInfoDialog")) as GameObject;
	    bhid.transform.parent = transform;
        bhid.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		bhid.transform.localRotation = new Quaternion(0, 0, 0, 0);
        bhid.GetComponent<BreedingHintInfoDialog>().Initalize();
    }

	/// <summary>ブリード進化ヒント購入ダイアログ生成</summary>
	public void SetBuyBreedingHintDialog(BreedingHintCard hintCard)
	{
        GameObject bbhd = Instantiate(Resources.Load("Prefab/Dialog/BuyBreedingHintDialog")) as GameObject;
	    bbhd.transform.parent = transform;
        bbhd.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		bbhd.transform.localRotation = new Quaternion(0, 0, 0, 0);
        bbhd.GetComponent<BuyBreedingHintDialog>().Initalize(hintCard, Dialog.Page_Kind.Evolution);
	}

    /// <summary>
    /// Passes this screen's GameObject and the Evolution page kind to the shortage dialog.
    /// </summary>
    public void SetShortageDialog(ShortageDialog.Value type, int needValue, GameObject dialog = null)
    {
		GameObject windowObj = Instantiate(Resources.Load("Prefab/AlertDialog/ShortageDialog"))as GameObject;
		windowObj.transform.parent = transform;
        windowObj.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		windowObj.transform.localRotation = new Quaternion(0, 0, 0, 0);
        windowObj.GetComponent<ShortageDialog>().Initalize(type, needValue, base.gameObject, Dialog.Page_Kind.Evolution, null);
    }
}
