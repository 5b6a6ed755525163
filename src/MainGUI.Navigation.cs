/*
 * Moves the main map to other screens, selection buttons and dialogs. For a selection button, the
 * current one is hidden and destroyed, a prefab is loaded from Resources and placed under
 * _mainPanel, and it is set up with the tapped object. Its spawn animation then plays, with
 * ActionManager.Start on hide paired with ActionManager.Finish after spawn. Page transitions run
 * MainPageDisabled and create a page prefab initialised with the root GameObject; most first
 * return early while StageDirectorWithServer.makeMapObjectLoadEnd is false. The Goals and other
 * entry points destroy the passed GameObject, focus the camera on a facility, select it and then
 * open its page or dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DinosaurLib;

/// <summary>
/// メインＧＵＩクラス
/// </summary>
public partial class MainGUI : MonoBehaviour
{
	/// <summary>
	/// Picks one of three selection prefabs from selection.eState: STATE_SHOP gives the shop
	/// selection, STATE_MOVE gives the move selection with BuildType MAGIC_TEMPLE, and any other
	/// state gives the temple's own selection. Each branch stores the new object in _nowChoice,
	/// which ObjectButtonAnimation reads and later destroys.
	/// </summary>
	public IEnumerator SelectMagicTempleObject(MagicTemple selection) {

		// ボタン表示
		yield return StartCoroutine(ObjectButtonAnimation(false));

		if (selection.eState == ObjectCollider.State.STATE_SHOP) {
			// キャラクタ
			_nowChoice = Instantiate(Resources.Load("Prefab/MainPage/Button/selectShop")) as GameObject;

			// 位置関係
			_nowChoice.transform.parent = _mainPanel.transform;
			// The button starts 1000 units along local x from the panel origin; the MainSelection
			// SpawnAnimation started in ObjectButtonAnimation(true) runs after this setup.
			_nowChoice.transform.localPosition = new Vector3(1000f, 0f, 0f);
			_nowChoice.transform.localScale = new Vector3(1f, 1f, 1f);
			_nowChoice.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			// The anchor uses the Camera component on this MainGUI GameObject, so the button is
			// laid out against the same camera as the rest of the main UI.
			_nowChoice.GetComponent<UIAnchor>().uiCamera = GetComponent<Camera>();

			// 初期化
			_nowChoice.GetComponent<ShopSelection>().Initalize(selection.gameObject);
		} else if (selection.eState == ObjectCollider.State.STATE_MOVE) {
			// キャラクタ
			_nowChoice = Instantiate(Resources.Load("Prefab/MainPage/Button/selectMove")) as GameObject;

			// 位置関係
			_nowChoice.transform.parent = _mainPanel.transform;
			_nowChoice.transform.localPosition = new Vector3(1000f, 0f, 0f);
			_nowChoice.transform.localScale = new Vector3(1f, 1f, 1f);
			_nowChoice.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			_nowChoice.GetComponent<UIAnchor>().uiCamera = GetComponent<Camera>();

			// 初期化
			_nowChoice.GetComponent<MoveSelection>().Initalize(selection.gameObject, MoveSelection.BuildType.MAGIC_TEMPLE);
		} else {
			// キャラクタ
			_nowChoice = Instantiate(Resources.Load("Prefab/MainPage/Button/selectMagicTemple")) as GameObject;

			// 位置関係
			_nowChoice.transform.parent = _mainPanel.transform;
			_nowChoice.transform.localPosition = new Vector3(1000f, 0f, 0f);
			_nowChoice.transform.localScale = new Vector3(1f, 1f, 1f);
			_nowChoice.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			_nowChoice.GetComponent<UIAnchor>().uiCamera = GetComponent<Camera>();

			// 初期化
			_nowChoice.GetComponent<MagicTempleSelection>().Initalize(selection);
		}

		// ボタン表示
		yield return StartCoroutine(ObjectButtonAnimation(true));
	}
	/// <summary>
	/// アロンの館用選択オブジェクト生成
	/// </summary>
	/// <returns>The melranor mansion object.</returns>
	/// <param name="selection">Selection.</param>
	public IEnumerator SelectMelranorMansionObject(MelranorMansion selection)
	{
		DebugPlayMode.Log("[MelranorMansion]MainGUI.SelectMelranorMansionObject:開始");

		// Only status 1 shows the selection button. Any other status skips the button hide/spawn
		// pair entirely, so the existing _nowChoice is left in place and the mansion page opens
		// instead.
		if(selection.cData.status==1)
		{
			DebugPlayMode.Log("[MelranorMansion]MainGUI.SelectMelranorMansionObject:建設中");

			// ボタン表示
			yield return StartCoroutine(ObjectButtonAnimation(false));

			// キャラクタ
			_nowChoice = Instantiate(Resources.Load("Prefab/MainPage/Button/selectMelranorMansion")) as GameObject;
			
			// 位置関係
			_nowChoice.transform.parent = _mainPanel.transform;
			_nowChoice.transform.localPosition = new Vector3(1000f, 0f, 0f);
			_nowChoice.transform.localScale = new Vector3(1f, 1f, 1f);
			_nowChoice.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
			_nowChoice.GetComponent<UIAnchor>().uiCamera = GetComponent<Camera>();
			
			// 初期化
			_nowChoice.GetComponent<MelranorMansionSelection>().Initalize(selection);

			// ボタン表示
			yield return StartCoroutine(ObjectButtonAnimation(true));
		}
		else
		{
			// The stage state is set to STATE_NORMAL and one frame passes before the page
			// coroutine starts.
			StageDirectorWithServer.eState = StageDirectorWithServer.State.STATE_NORMAL;
			yield return null;
			
			// Started without yield return, so the log below runs right away and this coroutine
			// ends before the page has finished opening.
			StartCoroutine(SetMelranorMansionPage());
			
			DebugPlayMode.Log("[MelranorMansion]MainGUI.SelectMelranorMansionObject:遷移");
		}
	}
	/// <summary>
	/// ワープ発生装置用オブジェクト生成
	/// </summary>
	/// <returns>The seine generating object.</returns>
	/// <param name="selection">Selection.</param>
	public IEnumerator SelectSeineGeneratingObject(SeineGeneratingFacility selection)
	{
		// ボタン表示
		yield return StartCoroutine(ObjectButtonAnimation(false));
		
		// キャラクタ
		_nowChoice = Instantiate(Resources.Load("Prefab/MainPage/Button/selectSeineGenerating")) as GameObject;
		
		// 位置関係
		_nowChoice.transform.parent = _mainPanel.transform;
		_nowChoice.transform.localPosition = new Vector3(1000f, 0f, 0f);
		_nowChoice.transform.localScale = new Vector3(1f, 1f, 1f);
		_nowChoice.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
		_nowChoice.GetComponent<UIAnchor>().uiCamera = GetComponent<Camera>();
		
		// 初期化
		_nowChoice.GetComponent<SeineGeneratingSelection>().Initalize(selection);

		// ボタン表示
		yield return StartCoroutine(ObjectButtonAnimation(true));
	}
	
	
	/// <summary>
	/// 右端のボタン群の移動
	/// </summary>
	/// <param name="b">If set to <c>true</c> b.</param>
	private IEnumerator BattleBtnGroupMove(bool b)
	{
		// 一フレーム待機
		yield return null;
		
		// The tween on _battleBtnGroup drives the right-hand button column. Play(true) runs it
		// forward and Play(false) runs it in reverse.
		TweenPosition pos = _battleBtnGroup.GetComponent<TweenPosition>();

		// When restoring while the tween direction is Forward, the close button is shown and
		// menuPanel's local y is reset to 0 before the tween plays. The existing comment says this
		// stops the button tree drifting to the right.
		if(b==false){ //復帰
			if(pos.direction == AnimationOrTween.Direction.Forward){ //表示中はClose表示
				closeMenu.SetActive(true);

				// ボタンツリーの位置を初期化（右にずれる原因になるので)
				Vector3 localPos = menuPanel.transform.localPosition;
				localPos.y = 0;
				menuPanel.transform.localPosition = localPos;

			}
		}
		
		//チュートリアルのアロー表示中は移動禁止
		if(BattleBtnGroupMovetTutorialArrow()==false){
			// モード遷移
			pos.Play(true);
			// When BattleBtnGroupMovetTutorialArrow returns false, the tween always plays forward
			// and b is ignored.
			yield break;
		}
		
		// モード遷移
		pos.Play(b);
	}
	
	/// <summary>
	/// 選択ダイヤログオープン
	/// </summary>
	private void SetOpenDialog() {
		// ActionManager.Start comes first, then SetDialogStatus(true) turns off two-finger input
		// and sets OpenDialog. Every dialog opener below relies on this pair.
		ActionManager.Start();
		SetDialogStatus(true);
	}
	
	/// <summary>
	/// ボタン表示アニメーション
	/// </summary>
	/// <param name="spawn">If set to <c>true</c> spawn.</param>
	private IEnumerator ObjectButtonAnimation(bool spawn)
	{
		// Hide calls ActionManager.Start and spawn calls ActionManager.Finish at the end. A hide
		// followed by a spawn, as in the Select methods above, therefore brackets one Start/Finish
		// pair.
		if (!spawn) {
			ActionManager.Start();
		}
		// 右端のボタン移動
		// ｺｰﾙﾁｬﾝ無支給解除 コールチャン支給でメニューが開かなくなっていたので、復活させました。
		if (StageDirectorWithServer.eState == StageDirectorWithServer.State.STATE_FIRST_TASK) {
			// In STATE_FIRST_TASK only the spawn call moves the column, and it moves it with false
			// (restore). In every other state both calls move it with true, whatever spawn is.
			if (spawn) {
				StartCoroutine(BattleBtnGroupMove(false));
			}
		} else {
			StartCoroutine(BattleBtnGroupMove(true));
		}

		if (spawn) {
			// Spawn waits for MainSelection.SpawnAnimation on _nowChoice, so _nowChoice must
			// already hold the new prefab and that prefab must carry a MainSelection component.
			yield return StartCoroutine (_nowChoice.GetComponent<MainSelection>().SpawnAnimation(spawn));
		} else {
			// Hiding waits one frame instead of animating, then removes the old selection.
			yield return null;
		}

		if (!spawn) {
			// Unity's object truth test is false for both null and destroyed objects, so calling
			// hide twice does not try to destroy the same object again.
			if (_nowChoice) {
				// オブジェクトの削除
				Destroy(_nowChoice);
				// Clearing the field lets the next Select call and NestFromGoalsMain's read of
				// _nowChoice tell that no selection button exists.
				_nowChoice = null;
			}
		}

		if (spawn) {
			ActionManager.Finish();
		}
	}

	/// <summary>
	/// ダイアログ開閉
	/// </summary>
	/// <param name="open">If set to <c>true</c> open.</param>
	private static void SetDialogStatus(bool open) {
      
		// ２点タッチ禁止
		InputDirector.boTwoTouchEnable = !open;
        
		// オープンしているダイヤログの情報保持
		OpenDialog = open;
	}

	
	/// <summary>
	/// ゴール画面へ
	/// </summary>
	public IEnumerator SetGoalPage()
	{
		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;

		// メインを押せない状態に
		yield return StartCoroutine(MainPageDisabled());

		// トップバーがないのでアローを消す
		goalStartArrow.enabled = false;
		// Records that the goal/start icon now shows Reward; it is set together with disabling the
		// arrow, because the goal page has no top bar.
		_goalStartIconKind = GoalStartIcon.Reward;

		// 遷移（「全滅画面」を参照）
		GameObject go = Instantiate(Resources.Load("Prefab/Dialog/GoalDialog")) as GameObject;
		// The dialog is created with no parent here, so these values are world-space and only
		// reset the prefab's transform. GoalGUI.Init receives the root GameObject.
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.GetComponent<GoalGUI>().Init(transform.root.gameObject);

		// ミッションクリア報酬の数が変化しているならば、アニメーション再生
		if(goalsRewardNumber.transform.parent.parent.gameObject.activeSelf)
		{
			// Passing false clears the animator bool. This only happens when the reward badge, two
			// levels above goalsRewardNumber, is active.
			GoalsRewardNumberAnimation(false);
		}
	}

	/// <summary>
	/// ミッションクリア報酬数変化のアニメーションを動かす
	/// </summary>
	/// <param name="b">動作させるかどうか</param>
	private void GoalsRewardNumberAnimation(bool b)
	{
		// The Animator is read from the grandparent of goalsRewardNumber, the same object whose
		// activeSelf gates the call in SetGoalPage.
		goalsRewardNumber.transform.parent.parent.gameObject.GetComponent<Animator>().SetBool(PARAM_GOAL_ANIMATOR, b);
	}
	
	/// <summary>
	/// 編成画面へ
	/// </summary>
	public IEnumerator SetManagePage()
	{
		// メインを押せない状態に
		yield return StartCoroutine(MainPageDisabled());
		
		// 遷移（「全滅画面」を参照）
		GameObject go = Instantiate(Resources.Load("Prefab/Manage/Manage")) as GameObject;
		// Unlike SetGoalPage, this page has no makeMapObjectLoadEnd guard and opens whenever it is
		// called.
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		// Opens the manage screen on the EditTeam tab, with null for the second argument and false
		// for the last.
		go.GetComponent<Manage>().Init(transform.root.gameObject, null, ManageCategoryTab.TAB.EditTeam, false);
	}
	
	/// <summary>
	/// 巣穴画面へ
	/// </summary>
	public IEnumerator SetBreedingCavePage(Lab lab, BreedingCave.OpenMode mode = BreedingCave.OpenMode.Normal, SortUI.DINOSAUR_ATTRIBUTE sort = SortUI.DINOSAUR_ATTRIBUTE.FIRE, int dragonId = 0)
	{
		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;

		// メインを押せない状態に
		yield return StartCoroutine(MainPageDisabled());
		
		// 遷移（「全滅画面」を参照）
		GameObject go = Instantiate(Resources.Load("Prefab/BreedingCave/BreedingCave")) as GameObject;
		// lab, mode, sort and dragonId pass through unchanged to BreedingCave.Init. The defaults
		// are Normal mode, FIRE sort and dragon id 0.
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		go.GetComponent<BreedingCave>().Init(transform.root.gameObject, lab, mode, sort, dragonId);
	}
	
	/// <summary>
	/// ゴールFromもっと見るへ
	/// </summary>
	public IEnumerator GotoDragonDialog(GameObject goals, DinosaurLib.DinosaurData dinosaurData)
	{
		// The goals dialog is destroyed before the camera moves, and the rest of the work waits on
		// the following coroutine.
		Destroy(goals);
		yield return StartCoroutine(GotoDragonDialogFromMainGui(dinosaurData));
	}
	
	/// <returns>The chara detail dialog from habitat.</returns>
	public IEnumerator SetCharaDetailDialogFromHabitat(Dinosaur dinosaur, DinosaurLib.DinosaurData dinosaurData, GameObject root)
	{
		// Forwards to SetCharaDetailDialog and finishes only when that coroutine does.
		yield return StartCoroutine(SetCharaDetailDialog(dinosaur, dinosaurData, root));
	}
	
	/// <summary>
	/// ゴールFromもっと見る処理
	/// </summary>
	private IEnumerator GotoDragonDialogFromMainGui(DinosaurLib.DinosaurData dinosaurData)
	{
		// Find returns null when no habitat matches habitatNo; the null check below covers that
		// and a match whose children lack a Habitat.
		GameObject habitatObj = GameObjectList.habitats.Find((GameObject obj)=>{return obj.GetComponentInChildren<Habitat>().cData.no == dinosaurData.habitatNo;});
		// A habitat found by Find is queried for its Habitat again, because Find only returns the
		// GameObject.
		Habitat habitat = habitatObj != null ? habitatObj.GetComponentInChildren<Habitat>() : null;
		
		if (habitat == null) {
			yield break;
		}

		// The camera focus must complete before MSelectObject(true) is called on the habitat, and
		// the 0.15 s wait follows the selection.
		yield return StartCoroutine(habitat.FocusOn());
		habitat.MSelectObject(true);
		
		yield return new WaitForSeconds(0.15f);
		
		// Polls this object's children for a HabitatSelection up to 20 times, 0.2 s apart, which
		// is about 4 seconds at most. If none appears, the coroutine quietly stops.
		HabitatSelection habitatSelection = null;
		int retry = 0;
		do{
			habitatSelection = gameObject.GetComponentInChildren<HabitatSelection>();
			if(habitatSelection != null) break;
			yield return new WaitForSeconds(0.2f);
			retry++;
		} while(retry < 20 );

		if (habitatSelection == null) {
			yield break;
		}
		// Looks through every DinosaurButton under the selection and opens the dialog for the
		// first one whose _dinosaur.cData equals dinosaurData under ==. Later matches are ignored
		// because of the break.
		DinosaurButton[] dinosaurButtons = habitatSelection.gameObject.GetComponentsInChildren<DinosaurButton>();
		if (dinosaurButtons != null) {
			foreach (DinosaurButton dinosaurButton in dinosaurButtons) {
				if (dinosaurData == dinosaurButton._dinosaur.cData) {
					habitatSelection.MakeDinosaurDialog(dinosaurButton);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// ゴール
	/// </summary>
	/// <returns>The chara detail dialog.</returns>
	/// <param name="dinosaur">Dinosaur.</param>
	/// <param name="dinosaurData">Dinosaur data.</param>
	private IEnumerator SetCharaDetailDialog(Dinosaur dinosaur, DinosaurLib.DinosaurData dinosaurData, GameObject root)
	{
		// Uses the same 20 × 0.2 s polling as GotoDragonDialogFromMainGui, but with no focus or
		// select step before it, so the habitat selection must come from the caller.
		HabitatSelection habitatSelection = null;
		int retry = 0;
		do{
			habitatSelection = gameObject.GetComponentInChildren<HabitatSelection>();
			if(habitatSelection != null) break;
			yield return new WaitForSeconds(0.2f);
			retry++;
		} while(retry < 20 );
		
		if (habitatSelection == null) {
			yield break;
		}
		DinosaurButton[] dinosaurButtons = habitatSelection.gameObject.GetComponentsInChildren<DinosaurButton>();
		if (dinosaurButtons != null) {
			foreach (DinosaurButton dinosaurButton in dinosaurButtons) {
				if (dinosaurData == dinosaurButton._dinosaur.cData) {
					// Detail dialog opening is started without waiting, so the cry plays in the
					// same frame.
					StartCoroutine(SetDragonDetailDaialog(dinosaurButton, root, true, true));
					// The clip path is "Music/dinosaur" followed by the dinosaur argument's
					// cMaster.sound. Volume is 1 when the SE option is enabled and 0 otherwise, so
					// the call still happens when sound is off.
					GameObject.Find ("SEObject").GetComponent<AudioSource> ().PlayOneShot((AudioClip)Resources.Load("Music/dinosaur" + dinosaur.cMaster.sound), Option.GetOption(Option.OPTION_TYPE.SE_ENABLED) ? 1 : 0);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// ゴールFromふ化ボタン
	/// </summary>
	/// <returns>The from goals.</returns>
	/// <param name="goals">Goals.</param>
	public IEnumerator NestFromGoals(GameObject goals, int dragonMasterId)
	{
		// Removes the goals dialog before focusing the nest.
		Destroy(goals);
		yield return StartCoroutine(NestFromGoalsMain(dragonMasterId));
	}
	
	/// <summary>
	/// ふ化処理
	/// </summary>
	/// <returns>The from goals main.</returns>
	/// <param name="dragonMasterId">Dragon master identifier.</param>
	private IEnumerator NestFromGoalsMain(int dragonMasterId)
	{
		// The nest is focused and selected, with a 0.15 s wait, before its eggs are searched.
		Nest nest = GameObjectList.nest.GetComponentInChildren<Nest>();
		if (nest != null) {
			yield return StartCoroutine(nest.FocusOn());
			nest.MSelectObject(true);
			yield return new WaitForSeconds(0.15f);

			// ふ化対象を探す
			int eggId = -1;
			// With no egg array the coroutine stops after the nest has been selected, leaving it
			// selected.
			if (nest.cEggs == null) {
				yield break;
			}
			// No break is used, so the last egg with a matching master id wins. For ids [5, 7, 5]
			// and dragonMasterId 5, eggId ends at 2.
			for (int i=0; i<nest.cEggs.Length; i++) {
				if (nest.cEggs[i].cMaster.id == dragonMasterId) {
					eggId = i;
				}
			}
			// eggId stays -1 when no egg matches, and nothing hatches.
			if (eggId >= 0) {
				// The NestSelection is read from _nowChoice, the current selection button. If
				// _nowChoice holds another kind of selection, GetComponent gives null and no hatch
				// happens.
				NestSelection nestSelection = _nowChoice.GetComponent<NestSelection>();
				if (nestSelection != null) {
					nestSelection.HatchAction(eggId);
				}
			}
		}
	}
	
	/// <summary>
	/// ゴールFrom交配ボタン
	/// </summary>
	/// <returns>The from goals.</returns>
	/// <param name="goals">Goals.</param>
	public IEnumerator BreedFromGoals(GameObject goals, SortUI.DINOSAUR_ATTRIBUTE sort)
	{
		Destroy(goals);
		// Goals breeding opens the cave in Normal mode with the given sort and dragon id 0.
		yield return StartCoroutine(BreedFromMainGui(BreedingCave.OpenMode.Normal, sort));
	}

	/// <summary>
	/// ゴールFromキャラクター進化ボタン
	/// </summary>
	/// <param name="goals">Goals.</param>
	public IEnumerator EvolutionFromGoals(GameObject goals) {
		Destroy(goals);
		yield return StartCoroutine(EvolutionFromMainGui());
	}

	
	/// <summary>
	/// ゴールFrom交配ボタン
	/// </summary>
	/// <returns>The from goals.</returns>
	/// <param name="goals">Goals.</param>
	public IEnumerator BreedFromAdventure(GameObject goals)
	{
		Destroy(goals);
		// This entry opens the cave in HintOpen mode with default sort.
		yield return StartCoroutine(BreedFromMainGui(BreedingCave.OpenMode.HintOpen));
	}
	
	/// <summary>
	/// ゴールFrom交配ボタン
	/// </summary>
	/// <returns>The from goals.</returns>
	/// <param name="goals">Goals.</param>
	public IEnumerator BreedFinishDialogFromGoal(GameObject goals)
	{
		Destroy(goals);
		// FinishDialog mode, in BreedFromMainGui, shows the finish dialog when the lab is not
		// breeding-ready.
		yield return StartCoroutine(BreedFromMainGui(BreedingCave.OpenMode.FinishDialog));
	}
	
	
	/// <summary>
	/// ゴールFromワープ発生装置ボタン
	/// </summary>
	/// <returns>The from goals.</returns>
	/// <param name="goals">Goals.</param>
	public IEnumerator SeineGeneratingFromGoals(GameObject goals, SeineGeneratingFacility sgf, SortUI.DINOSAUR_ATTRIBUTE sort)
	{
		Destroy(goals);
		// Forwards to the main-GUI warp path, which also checks ExistsSeeds.
		yield return StartCoroutine(SeineGeneratingFromMainGui(sgf, sort));
	}
	
	/// <summary>
	/// 交配処理
	/// </summary>
	/// <returns>The from goals main.</returns>
	private IEnumerator BreedFromMainGui(BreedingCave.OpenMode mode, SortUI.DINOSAUR_ATTRIBUTE sort = SortUI.DINOSAUR_ATTRIBUTE.FIRE, int dragonId = 0)
	{
		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;
		
		// The lab is always focused and selected first, then one of three outcomes follows
		// depending on lab.cData.breeding and mode.
		Lab lab = GameObjectList.lab.GetComponentInChildren<Lab>();
		if (lab != null) {
			yield return StartCoroutine(lab.FocusOn());
			lab.MSelectObject(true);
			// When breeding is 1, the cave page is started 0.15 s later with mode, sort and
			// dragonId passed through.
			if (lab.cData.breeding == 1) {
				yield return new WaitForSeconds(0.15f);
				StartCoroutine(SetBreedingCavePage(lab, mode, sort, dragonId));
			}
            else if (mode == BreedingCave.OpenMode.FinishDialog)
            {
                // In FinishDialog mode with breeding not 1, the finish dialog is built instead. In
                // any other mode the lab simply stays selected.
                yield return new WaitForSeconds(0.15f);

                // The finish dialog appears only when the LabSelection exists on _nowChoice and
                // lab status is 2.
                LabSelection labSelection = _nowChoice.GetComponent<LabSelection>();
                if (labSelection != null && lab.cData.status == 2)
                {
                    DateTime breedingBeginDateTime = lab.cData.breedingBeginDateTime;
                    // The master table is indexed by resultDinosaurMasId - 1, so master id 12
                    // reads index 11. Its breedingTime, with breedingBeginDateTime, goes to the
                    // finish dialog.
                    int breedingTime = DinosaurLib.DApiReceiverData.dinosaurMasters[lab.cData.resultDinosaurMasId - 1].breedingTime;
                    GetMainGUI().SetFinishDialog(FinishDialog.ObjectType.Breed, breedingTime, breedingBeginDateTime, lab.gameObject, 0);
                }
            }
        }
	}
	
	/// <summary>
	/// キャラクター進化処理
	/// </summary>
	/// <returns>The from goals main.</returns>
	private IEnumerator EvolutionFromMainGui() {
		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;

		// goSelectedObject is set before FocusOn, so the temple counts as the selected object
		// while the camera moves.
		EvolutionTemple et = GameObjectList.evolutionTemple.GetComponentInChildren<EvolutionTemple>();
		if(et != null) {
			ObjectCollider.goSelectedObject = et.gameObject;
			yield return StartCoroutine(et.FocusOn());
			et.MSelectObject(true);

			// The page opens only when both status is 2 and evolution is 1. Otherwise the temple
			// just goes to STATE_SELECTED, as with a normal tap.
			if(et.cData.status == 2 && et.cData.evolution == 1) {
				yield return new WaitForSeconds(0.15f);
				StartCoroutine(SetEvolutionTemplePage(et));
			}
            else
            {
                // 最初の状態に戻す
                et.MSetStatus(ObjectCollider.State.STATE_SELECTED);
			}
		}
	}
	
	/// <summary>
	/// キャラクター進化処理
	/// </summary>
	/// <returns>The from goals main.</returns>
	public IEnumerator EvolutionFromCharaDetailDialog(EvolutionTemple et) {

		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;

		// A null temple makes the coroutine end without doing anything.
		if(et != null) {
			// ❌何も選んでないのでアウト
			ObjectCollider.goSelectedObject = et.gameObject;
			yield return StartCoroutine(et.FocusOn());

			// Unlike EvolutionFromMainGui, this path opens the page with no MSelectObject and no
			// 0.15 s wait. MSelectObject is only called in the else branch, before STATE_SELECTED.
			if(et.cData.status == 2 && et.cData.evolution == 1) {
				StartCoroutine(SetEvolutionTemplePage(et));
            }
            else
            {
                // 最初の状態に戻す
                et.MSelectObject(true);
                et.MSetStatus(ObjectCollider.State.STATE_SELECTED);
			}
		}
	}
	
	/// <summary>
	/// ワープ発生装置用処理
	/// </summary>
	/// <returns>The from goals main.</returns>
	public IEnumerator SeineGeneratingFromCharaDetailDialog(SeineGeneratingFacility sgf, SortUI.DINOSAUR_ATTRIBUTE sort)
	{
		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;

		// ❌何も選んでないのでアウト
		if (sgf != null)
        {
			// Marks the facility as the selected object before the camera focus, as the other
			// facility paths do.
			ObjectCollider.goSelectedObject = sgf.gameObject;
			yield return StartCoroutine(sgf.FocusOn());
			
			// Status 2 selects the facility and opens the page after 0.15 s. Any other status only
			// sets STATE_SELECTED.
			if (sgf.cData.status== 2) {
				sgf.MSelectObject(true);
				yield return new WaitForSeconds(0.15f);
				StartCoroutine(SetSeineGeneratingPage(sort));
			}
            else
            {
                // 最初の状態に戻す
                sgf.MSetStatus(ObjectCollider.State.STATE_SELECTED);
			}
		}
	}
	
	/// <summary>
	/// ワープ発生装置用処理
	/// </summary>
	/// <returns>The from goals main.</returns>
	public IEnumerator SeineGeneratingFromMainGui(SeineGeneratingFacility sgf, SortUI.DINOSAUR_ATTRIBUTE sort)
	{
		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;

		if(sgf != null) {
			// ❌何も選んでないのでアウト
			ObjectCollider.goSelectedObject = sgf.gameObject;
			yield return StartCoroutine(sgf.FocusOn());
			
			// The page opens only for status 2 with no seeds. When seeds exist, or status is not
			// 2, the facility is only put into STATE_SELECTED.
			if(sgf.cData.status== 2) {
				if (!sgf.ExistsSeeds()) {
					sgf.MSelectObject(true);
					yield return new WaitForSeconds(0.15f);
					StartCoroutine(SetSeineGeneratingPage(sort));
				} else {
					// 「誰か寝てるよ❔」ダイアログ表示
					sgf.MSetStatus(ObjectCollider.State.STATE_SELECTED);
				}
			}
            else
            {
                // 最初の状態に戻す
                sgf.MSetStatus(ObjectCollider.State.STATE_SELECTED);
			}
		}
	}

	/// <summary>
	/// 孵化容器アイテム使用
	/// </summary>
	/// <returns>The from eggstorage.</returns>
	/// <param name="eggStorage">Goals.</param>
	public IEnumerator UseTicketFromEggStorage(GameObject eggStorage, int kind)
	{
		// The egg storage dialog is destroyed before the ticket effect runs.
		Destroy(eggStorage);
		yield return StartCoroutine(UseTicketEffect(kind));
	}
	
	/// <summary>
	/// アイテム使用演出
	/// </summary>
	/// <param name="kind">Kind.</param>
	private IEnumerator UseTicketEffect(int kind)
    {
		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;

		// カードが集合している時間
		yield return new WaitForSeconds(0.25f);
		
		// The camera pan for the ticket kind finishes before the sound and speed-up.
		yield return StartCoroutine(UseTicketFocusOnVector3(kind));

		// Only kinds 1, 2, 3 and 6 play the speed-up sound; any other kind is silent.
		switch (kind) {
		case 1:	//兵力チケット
		case 2:	//教力チケット
		case 3:	//回復チケット
		case 6:	//兵力/教力ケット
			SoundManager.PlaySE (SoundManager.SE_TYPE.TICKET_SPEEDUP, false, 1f, false);
			break;
		}
		// Each collected target gets MSpeedUp for those same four kinds. For any other kind the
		// loop runs but changes nothing.
		foreach (ObjectCollider oc in GameObjectList.ticketUseObjects) {
			switch (kind) {
			case 1:	//兵力チケット
			case 2:	//教力チケット
			case 3:	//回復チケット
			case 6:	//兵力/教力ケット
				oc.MSpeedUp();
				break;
			default:
				break;
			}
		}
		// The list is cleared for every kind that got past the guard, so the collected targets are
		// used once.
		GameObjectList.ticketUseObjects.Clear ();
	}
	
	private IEnumerator UseTicketFocusOnVector3(int kind) {
		// Kinds 1 and 6 and kind 2 focus on fixed facilities (nest, lab, lab). Kind 3 focuses on
		// the nearest collected target, and any other kind just waits a frame.
		if (kind == 1) {
			// 兵力チケットの時は、ふ化装置
			Vector3 nearPos = GameObjectList.nest.transform.localPosition;
			yield return StartCoroutine(ObjectCollider.FocusOnVector3(nearPos));
		} else if (kind == 2) {
			// 教力チケットの時は、研究所
			Vector3 nearPos = GameObjectList.lab.transform.localPosition;
			yield return StartCoroutine(ObjectCollider.FocusOnVector3(nearPos));
		} else if (kind == 3) {
			// 回復チケットの時は、家
			GameObject stageDirector = GameObject.Find("StageDirector");
			// The reference point is the negated StageDirector local position, and distances below
			// are measured from it.
			Vector3 originPos = -stageDirector.transform.localPosition;
			Vector3 nearPos = originPos;
			// nearPos starts at the reference point with distance 0, so the != 0 test makes the
			// first target always taken. Later targets replace it only if strictly closer. With
			// parents at (3,4,0) and (6,8,0) and origin (0,0,0), distances 5 and 10 give (3,4,0).
			// An empty list focuses on the reference point itself.
			foreach (ObjectCollider oc in GameObjectList.ticketUseObjects) {
				if ((nearPos-originPos).magnitude <= (oc.transform.parent.localPosition-originPos).magnitude
				    && (nearPos-originPos).magnitude != 0) {
					continue;
				}
				nearPos = oc.transform.parent.localPosition;
			}
			yield return StartCoroutine(ObjectCollider.FocusOnVector3(nearPos));
		}
		else if(kind==6) {
			// 兵力/教力時は、研究所
			Vector3 nearPos = GameObjectList.lab.transform.localPosition;
			yield return StartCoroutine(ObjectCollider.FocusOnVector3(nearPos));
		}
		else {
			// For any other kind there is no camera move, only a one-frame wait.
			yield return null;
		}
	}

	/// <summary>
	/// MapPortalのFocuson
	/// </summary>
	/// <param name="obj">Object.</param>
	public IEnumerator FocusMapPortal(GameObject obj) {
		// Destroys the passed dialog and then runs the portal focus.
		Destroy(obj);
		yield return StartCoroutine(FocusMapPortalCoroutine());
	}

	/// <summary>
	/// MapPortalのFocusonのコルーチン
	/// </summary>
	/// <returns>The map portal coroutine.</returns>
	private IEnumerator FocusMapPortalCoroutine() {
		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;

		// カードが集合している時間
		yield return new WaitForSeconds(0.25f);
		
		{
			// The camera moves to the portal's local position before its button is shown.
			Vector3 nearPos = GameObjectList.mapPortal.transform.localPosition;
			yield return StartCoroutine(ObjectCollider.FocusOnVector3(nearPos));
		}

		// ボタン表示
		MapPortal mp = GameObjectList.mapPortal.GetComponentInChildren<MapPortal>();
		// Selection comes first, then STATE_SELECTED, then the arena notice check.
		mp.MSelectObject(true);
		mp.MSetStatus(ObjectCollider.State.STATE_SELECTED);

		//アリーナ告知が必要かチェック
		mp.CheckArenaMsg();
	}

	/// <summary>
	/// 進化神殿へフォーカス
	/// </summary>
	/// <param name="obj">Object.</param>
	public IEnumerator FocusEvolutionTemple(GameObject obj) {
		// Same path as EvolutionFromGoals: the temple opens its page only when status is 2 and
		// evolution is 1.
		Destroy(obj);
		yield return StartCoroutine(EvolutionFromMainGui());
	}

	/// <summary>
	/// 進化神殿へ遷移
	/// </summary>
	public IEnumerator SetEvolutionTemplePage(EvolutionTemple et) {

		//レイドバトル中は遷移させない
		if (!StageDirectorWithServer.makeMapObjectLoadEnd)
			yield break;

		// A non-empty result is a localization key. It is shown in an OK dialog under "Sorry" and
		// the transition stops before MainPageDisabled runs. An empty string lets the page open.
		string evo = EvolutionTemple.CheckEvolutionTemple(1);
		if (evo.Length > 0) {
			SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get(evo), false, null);
			yield break;
		}

		// メインを押せない状態に
		yield return StartCoroutine(MainPageDisabled());
		
		// 遷移
		GameObject go = Instantiate(Resources.Load("Prefab/Evolution/EvolutionTemple")) as GameObject;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		// EvolutionTempleGUI receives the root GameObject and the temple passed in.
		go.GetComponent<EvolutionTempleGUI>().Init(transform.root.gameObject, et);

	}
	/// <summary>
	/// 設定画面へ
	/// </summary>
	public IEnumerator SetSettingPage(SettingCategoryTab.TAB category = SettingCategoryTab.TAB.Setting, bool initDialogOpen = false)
	{
		// メインを押せない状態に
		yield return StartCoroutine(MainPageDisabled());
		
		// 遷移（「全滅画面」を参照）
		GameObject go = Instantiate(Resources.Load("Prefab/Setting/SettingUI")) as GameObject;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		// category and initDialogOpen go straight to MainSettingUI.Init. The defaults open the
		// Setting tab with no dialog.
		go.GetComponent<MainSettingUI>().Init(transform.root.gameObject, category, initDialogOpen);
	}
	
    /// <summary>
    /// ソーシャル画面へ
    /// </summary>
	public IEnumerator SetSocialPage(SocialCategoryTab.TAB tabInit = SocialCategoryTab.TAB.FrinedList)
	{
		// メインを押せない状態に
		yield return StartCoroutine(MainPageDisabled());
		
		// 遷移
		GameObject go = Instantiate(Resources.Load("Prefab/Social/Social")) as GameObject;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		// The GUI script is fetched with GetComponentInChildren, so it may sit on a child of the
		// prefab root.
		go.GetComponentInChildren<SocialMainGUI>().Init(transform.root.gameObject, tabInit);
	}


    /// <summary>
    /// ゴールを遷移させ、交配ヒントダイアログを表示
    /// </summary>
    public IEnumerator SetBreedingBoostHintDialogFromGoalGo(GameObject goals, SortUI.DINOSAUR_ATTRIBUTE sort = SortUI.DINOSAUR_ATTRIBUTE.NO, int dragonId = 0)
    {
        // Destroy takes effect at the end of the frame, so one frame passes before the lab is
        // focused.
        Destroy(goals);
        yield return null;

        // Started without waiting, so this coroutine ends while the lab focus and cave page are
        // still in progress.
        StartCoroutine(BreedFromMainGui(BreedingCave.OpenMode.HintOpen, sort, dragonId));
    }

	/// <summary>
	/// Despite the name, it selects the evolution temple and then opens the breeding hint dialog.
	/// The dialog is sorted by the dragon's attribute when dragonId is above 0, and by NO
	/// otherwise.
	/// </summary>
	public IEnumerator SetEvolvingHintDialogFromGoalGo(int dragonId)
	{
		yield return null;
		
		EvolutionTemple evolutionTemple = GameObjectList.evolutionTemple.GetComponentInChildren<EvolutionTemple>();
		evolutionTemple.MSelectObject(true);

		// MainPageEnabled(false) is started and not awaited. The 0.13 s wait below is the only
		// spacing before the dialog opens.
		StartCoroutine(GetMainGUI().MainPageEnabled(false));

		yield return new WaitForSeconds(0.13f);

		SortUI.DINOSAUR_ATTRIBUTE sortKind = SortUI.DINOSAUR_ATTRIBUTE.NO;
		if(dragonId>0){
			// The master data's dinosaurAttributeId is cast straight to the DINOSAUR_ATTRIBUTE
			// enum.
			sortKind = (SortUI.DINOSAUR_ATTRIBUTE)Dinosaur.GetMasterData(dragonId).dinosaurAttributeId;
		}

		GetMainGUI().StartCoroutine(GetMainGUI().SetBreedingHintDialog(sortKind));
	}

	/// <summary>
	/// 交配ヒントダイアログを表示
	/// </summary>
	/// <param name="sortKind"></param>
	/// <returns></returns>
	public IEnumerator SetBreedingBoostHintDialog(SortUI.DINOSAUR_ATTRIBUTE sortKind = SortUI.DINOSAUR_ATTRIBUTE.FIRE)
    {
        // One frame passes before SetOpenDialog, then the prefab is created and placed with
        // SetDialogPostion.
        yield return null;

        //「入手」ボタンから選択画面を開いているのと状態を同期（画面遷移中かとか）
        SetOpenDialog();

        GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/BreedingBoostHintDialog")) as GameObject;
        SetDialogPostion(dialog);

        // おまけ情報があるダイナソー
        dialog.GetComponent<BreedingBoostHintDialog>().Initalize(sortKind, Dialog.Page_Kind.MAIN, 0);
    }

    /// <summary>
    /// 交配ヒントダイアログを表示
    /// </summary>
    /// <param name="sortKind"></param>
    /// <returns></returns>
    public IEnumerator SetBreedingHintDialog(SortUI.DINOSAUR_ATTRIBUTE sortKind = SortUI.DINOSAUR_ATTRIBUTE.FIRE)
    {
        // Same flow as the boost variant, but with the BreedingHintDialog prefab.
        yield return null;

        //「入手」ボタンから選択画面を開いているのと状態を同期（画面遷移中かとか）
        SetOpenDialog();

        GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/BreedingHintDialog")) as GameObject;
        SetDialogPostion(dialog);

        // おまけ情報がないダイナソー
        dialog.GetComponent<BreedingHintDialog>().Initalize(sortKind, Dialog.Page_Kind.MAIN);
    }

    /// <summary>
    /// ダイナソー交配できます情報ダイアログを表示
    /// </summary>
    public void SetBreedingHintInfoDialog()
    {
        //「入手」ボタンから選択画面を開いているのと状態を同期（画面遷移中かとか）
        SetOpenDialog();

        // Each info dialog opener runs SetOpenDialog first, so ActionManager and OpenDialog report
        // a dialog as open before the prefab appears.
        GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/BreedingHintInfoDialog")) as GameObject;
        SetDialogPostion(dialog);

        dialog.GetComponent<BreedingHintInfoDialog>().Initalize();
    }

    /// <summary>
    /// ダイナソー交配でなにかもらえます情報ダイアログを表示
    /// </summary>
    public void SetBreedingBoostHintInfoDialog()
    {
        //「入手」ボタンから選択画面を開いているのと状態を同期（画面遷移中かとか）
        SetOpenDialog();

        GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/BreedingBoostHintInfoDialog")) as GameObject;
        SetDialogPostion(dialog);

        dialog.GetComponent<BreedingBoostHintInfoDialog>().Initalize();
    }

    /// <summary>
    /// ヒント購入ダイアログ
    /// </summary>
    /// <param name="hintCard"></param>
    /// <param name="callback"></param>
    public void SetBuyBreedingBoostHintDialog(BreedingBoostHintCard hintCard, System.Action<int, int, int> callback = null)
    {
        //「入手」ボタンから選択画面を開いているのと状態を同期（画面遷移中かとか）
        SetOpenDialog();

        GameObject dialog = Instantiate(Resources.Load("Prefab/Dialog/BuyBreedingBoostHintDialog")) as GameObject;
        SetDialogPostion(dialog);
        // The callback is handed on unchanged and may be null, its default.
        dialog.GetComponent<BuyBreedingBoostHintDialog>().Initalize(hintCard, Dialog.Page_Kind.MAIN, callback);
    }
	
	/// <summary>
	/// Both coroutines start in the same frame and neither waits for the other. NonSelectObject
	/// runs up to its first yield before SetAdventurePage starts.
	/// </summary>
	public void OpenAdventurePage() { StartCoroutine(NonSelectObject());StartCoroutine(SetAdventurePage()); }
}
