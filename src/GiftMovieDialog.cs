using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// ギフトムービーコンテンツダイアログ.
/// </summary>
public class GiftMovieDialog : Dialog {

	/// <summary>
	/// プレファブへのパス名
	/// </summary>
	public const string PB_PATH = "Prefab/Dialog/GiftMovieDialog";
	
	#region 定数定義
	/// <summary>
	/// コンテンツリスト更新のタイミング数
	/// </summary>
	private const int UpdateTiming = 3;

	/// <summary>
	/// 広告コンテンツ取得制限時間
	/// </summary>
	private const float WAIT_TIME_CONTENT_AVAILABLE = 3.0f;
	#endregion
	
	#region IBSerialize
	/// <summary>
	/// The _grid.
	/// </summary>
	[SerializeField]
	private UIGrid _grid = null;

	/// <summary>
	/// The _grid parent.
	/// </summary>
	[SerializeField]
	private GameObject _gridParent = null;

	[SerializeField]
	private GameObject _list = null;
	
	[SerializeField]
	private GameObject _noList = null;
	
	[SerializeField]
	private UISprite _screen = null;
	
	[SerializeField]
	private UISprite _screenAnim = null;
	
	private GiftMovieCard _giftMovieCard = null;
	#endregion

	/// <summary>
	/// ページリンクメニュー用
	/// </summary>
	private Dialog.Page_Kind _page;
	
	/// <summary>
	/// ムービー動作中フラグ
	/// </summary>
	private bool movieBusy = false;

	/// <summary>
	/// 画面演出用画像名
	/// </summary>
	private const string SCREEN_ANIM_NAME = "Icon_Sim_Gft_Image{0}";

	/// <summary>
	/// 画面演出用アニメーション用インデックスリスト
	/// </summary>
	private int[] screenAnimIndex = new int[]{
		2, 3, 4
	};
	
	/// <summary>
	/// ムービー閉じたイベント処理動作中フラグ
	/// </summary>
	private bool movieEndEventBusy = false;

	/// <summary>
	/// 画面演出の切り替え速度
	/// </summary>
    public float screenAnimSpeed = 0.2f;


    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake() {
		_noList.SetActive(false);
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {		
		// Subscribed here and removed in OnDisable, so the dialog only hears movie-end notices
		// while it is enabled.
		TapjoyPlacementManager._movieEndEvent += MovieEndEvent;
		
		StartCoroutine(ScreenAnimation());
	}
	
	/// <summary>
	/// OnDisable This Dialog.
	/// </summary>
	private void OnDisable() {
		TapjoyPlacementManager._movieEndEvent -= MovieEndEvent;
	}

	/// <summary>
	/// Initalize the specified pageKind.
	/// </summary>
	/// <param name="pageKind">Page kind.</param>
	public void Initalize(Dialog.Page_Kind pageKind = Dialog.Page_Kind.MAIN){
		_page = pageKind;
				
		SetAnchorCamera(Dialog.Page_Kind.MAIN);
		
		_screen.spriteName = Util.SetImageLanguage("Icon_Sim_Gft_Image1");
		
		// Content is requested when the dialog opens so the video is more likely to be ready by
		// the time a card is pressed.
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.GiftMovie, false);
		
		StartCoroutine(SetListData());
	}

	/// <summary>
	/// リスト件数確認のタイミング用カウンター
	/// </summary>
	private int updateCounter = 0;
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
		if(updateCounter >= UpdateTiming){
			// Every UpdateTiming frames, an emptied grid swaps the list for the no-list view. This
			// covers the last card being destroyed after a reward.
			if(_grid.GetChildList().Count <= 0){
				//	表示物の作成が行われた後で、0件だった場合無効の表示に変更
				_list.SetActive(false);
				_noList.SetActive(true);
			}
			updateCounter = 0;
		}
		updateCounter++;
	}
	
	/// <summary>
	/// リストの中身を送り主が表示データにする
	/// </summary>
	/// <returns>The list data.</returns>
	private IEnumerator SetListData(){

		List<GiftReceiveData> viewDatas = new List<GiftReceiveData> ();

		if (GiftManager.ExistsGiftList ()) {
						List<GiftReceiveData> receiveDataList = GiftManager.GetGiftList ();
						for (int i = 0; i < receiveDataList.Count; i++) {
								// Only gifts still inside the receive limit are shown. Expired
								// ones are left out of the list.
								if (GiftManager.CheckGiftReceiveLimitDays (receiveDataList [i].giftSendTime)) {
										viewDatas.Add (receiveDataList [i]);
								}
						}
				}

		if(viewDatas != null && 0 < viewDatas.Count) {
			_list.SetActive(true);
			_noList.SetActive(false);
			int _index = 0;
			foreach(GiftReceiveData data in viewDatas) {
				GiftMovieCard _card = addCard(data, _index);
				_index++;
			}
			StartCoroutine(ScrollReset());
		} else {
			_list.SetActive(false);
			_noList.SetActive(true);
		}

		yield return null;
	}
	
	/// <summary>
	/// Adds the card.
	/// </summary>
	/// <returns>The card.</returns>
	/// <param name="giftReceiveData">Gift receive data.</param>
	/// <param name="index">Index.</param>
	private GiftMovieCard addCard(GiftReceiveData giftReceiveData, int index) {
		GameObject _cell = Instantiate(Resources.Load("Prefab/Dialog/GiftMovieCard")) as GameObject;
				
		_cell.transform.parent = _grid.gameObject.transform;
		_cell.name = string.Format("List{0:d3}", index);
		_cell.transform.localPosition = Vector3.zero;
		_cell.transform.localScale = Vector3.one;
		_cell.transform.localRotation = Quaternion.identity;
		
		GiftMovieCard _card = _cell.GetComponent<GiftMovieCard>();
		_card.Initalize(gameObject, giftReceiveData, CallbackMovie);

		return _card;
	}
	
	/// <summary>
	/// リストのスクロール位置をリセットする為の通知受け取り
	/// </summary>
	public void CallScrollReset() {
		StartCoroutine(ScrollReset());
	}
	
	/// <summary>
	/// リストのスクロール位置をリセットする
	/// </summary>
	/// <returns>The reset.</returns>
	private IEnumerator ScrollReset() {
		// Waits one frame so cards added or destroyed this frame are counted before the grid
		// repositions and the scroll resets.
		yield return null;
		_grid.Reposition();
		_gridParent.GetComponent<UIScrollView>().ResetPosition();
	}
	
	/// <summary>
	/// SendMessage受け取り
	/// </summary>
	/// <param name="val">Value.</param>
	private void ButtonMessageReceiver(string val) {
		if (BusyDialog()) {
			return;
		}
		
		switch(val) {
		case "Close" : //　終了のダイアログ作成
			if(!movieBusy){
				CloseDialog();
			}
			break;
		}
	}
	
	/// <summary>
	/// ボタンが押された時の処理
	/// </summary>
	/// <param name="card"></param>
	private void CallbackMovie(GiftMovieCard card) {
		// Only one movie runs at a time. Presses on other cards are ignored until movieBusy is
		// cleared.
		if(movieBusy){ return; }
		
		_giftMovieCard = card;

		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		movieBusy = true;
		StartCoroutine(MoviePlay());
	}	
	
	/// <summary>
	/// ムービーの再生準備終了を待って再生を開始
	/// </summary>
	/// <returns>The play.</returns>
	private IEnumerator MoviePlay() {
		yield return new WaitForSeconds(0.1f);
		bool movieOk = false;
		NowLoading.SetLoadingDragon(true, false);
		yield return null;
		
		float duration = 0.0f;
		float waitTime = 0.5f;
		// Polls every 0.5 s and gives up once duration passes 3.0 s. That is up to eight checks,
		// at 0 through 3.5 s of waiting.
		while(true){
			movieOk = TapjoyPlacementManager.IsContentAvailable(TapjoyPlacementManager.PlacementTag.GiftMovie);
			if(movieOk){
				break;
			}
			if(duration > WAIT_TIME_CONTENT_AVAILABLE){
				break;
			}
			duration += waitTime;
			
			yield return new WaitForSeconds(waitTime);
		}
		
		yield return null;
		
		if(movieOk){
			SoundManager.StopBGM();
			// Subscribed per showing and removed in MovieDismissEndEvent, so each dismissal is
			// handled once.
			TapjoyPlacementManager._contentDismissEvent += MovieDismissEndEvent;
			
			// Cleared before showing, so the first movie-end notice of this showing is the one
			// that sends the gift.
			movieEndEventBusy = false;
			
			TapjoyPlacementManager.ShowContent(TapjoyPlacementManager.PlacementTag.GiftMovie);
		}else{
			NowLoading.SetLoadingDragon(false, false);
			// When no video becomes available the gift is still sent, so the claim is not blocked.
			// movieBusy stays set until the send calls back (SetMovieRewardDialog).
			MovieFinish();
			SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.SIM_MAP);
		}
	}
	
	/// <summary>
	/// ムービー閉じたイベント
	/// </summary>
	private void MovieDismissEndEvent() {
		TapjoyPlacementManager._contentDismissEvent -= MovieDismissEndEvent;
		NowLoading.SetLoadingDragon(false, false);
		
		// If no movie-end notice came, the movie was closed early. The card's button is reset and
		// no gift is sent. Otherwise movieBusy stays set until the gift send calls back
		// (SetMovieRewardDialog), so no other card replaces the claimed one before then.
		if(!movieEndEventBusy){
			if(_giftMovieCard != null){
				_giftMovieCard.ResetIsReceiveButton();
			}
			_giftMovieCard = null;
			movieBusy = false;
		}

		// Requests the next video right away, ready for the following card.
		TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.GiftMovie, false);
	}
		
	/// <summary>
	/// ムービー終了通知を受け取ったらコールバック準備する(StackCallと2回来るので処理スキップ)
	/// </summary>
	/// <param name="yes">If set to <c>true</c> yes.</param>
	private void MovieEndEvent(bool yes) {
		// The end notice arrives twice per movie. The flag lets only the first one send the gift.
		if(!movieEndEventBusy){
			SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);
			MovieFinish();
			movieEndEventBusy = true;
			SoundManager.PlayBGM(SoundManager.MUSIC_TYPE.SIM_MAP);
		}
	}
		
	/// <summary>
	/// ムービー最後まで見た時にアイテムを送信する
	/// </summary>
	public void MovieFinish() {
		GiftManager.GetGiftManager().SetSendGiftListCallBack(SetMovieRewardDialog);
		// Needs _giftMovieCard to be set. This runs only after CallbackMovie has stored the
		// pressed card.
		GiftManager.GetGiftManager().SendGiftListNow(_giftMovieCard.GetGiftReceiveData().giftId);
	}
	
	/// <summary>
	/// ムービー終了時のダイアログを表示させる準備を行う
	/// </summary>
	/// <param name="result">If set to <c>true</c> result.</param>
	public void SetMovieRewardDialog(bool result) {
		NowLoading.SetLoadingDragon(false, false);
		
		if(result) {
			if(_giftMovieCard == null) {
				return;
			}
			
			GiftReceiveData _giftReceiveData = _giftMovieCard.GetGiftReceiveData ();

			GoalsDirector.CheckGoal(GoalsDirector.GOAL_TYPE.RECEIVE_A_GIFT_FROM_FRIEND, 0, 1);

			int _jewel = 0;
			int _itemId = 0;
			MovieRewardDialog.RewardKind _rewardKind = MovieRewardDialog.RewardKind.Jewel;
			
			// Gems take priority. Stones are granted only when there are no gems, and only the
			// first stone entry is used.
			if (0 < _giftReceiveData.acqJewel) {
					_jewel = _giftReceiveData.acqJewel;
					_rewardKind = MovieRewardDialog.RewardKind.Jewel;
					DApiReceiverData.playerData.statusInfo.jewels += _jewel;
					EffectMeasureManager.AddJewelAddData(0, EffectMeasureManager.JewelAddKind.GiftMovieReward, _jewel);
			} else if(_giftReceiveData.acqStones != null && 0 < _giftReceiveData.acqStones.Length) {
					_jewel = _giftReceiveData.acqStones[0].count;
					_rewardKind = MovieRewardDialog.RewardKind.Stone;
					_itemId = _giftReceiveData.acqStones [0].stoneId;
					GiftManager.AddStoneGift (_itemId, _jewel);
			} else {
					//　相当ありえないのでなにもしない
			}
			
			// The reward dialog is shown on whichever screen opened this dialog, as passed to
			// Initalize.
			if(_page == Page_Kind.MAIN) {
				MainGUI.GetMainGUI().SetMovieRewardDialogForGift(_jewel, _rewardKind, _itemId);
			} else {
				SocialMainGUI.GetSocialMainGUI().SetMovieRewardDialogForGift(_jewel, _rewardKind, _itemId);
			}
			
			// The claimed card is removed. The Update check then shows the no-list view if it was
			// the last one.
			Destroy(_giftMovieCard.gameObject);
			_giftMovieCard = null;
			
			StartCoroutine(ScrollReset());
		}
		
		// Called on both success and failure, so a later send does not call back into this dialog.
		GiftManager.GetGiftManager().DeleteSendGiftListCallBack();
		
		movieBusy = false;
	}
	
	/// <summary>
	/// 画面演出のアニメーションを再生する
	/// </summary>
	private IEnumerator ScreenAnimation(){
		int _index = 0;
		while(true){
			_screenAnim.spriteName = string.Format(SCREEN_ANIM_NAME, screenAnimIndex[_index]);
			_index ++;
			// Loops through images 2, 3, 4 and back to 2, switching every screenAnimSpeed seconds.
			if(screenAnimIndex.Length <= _index){
				_index = 0;
			}
			
			yield return new WaitForSeconds(screenAnimSpeed);
		}
	}
}
