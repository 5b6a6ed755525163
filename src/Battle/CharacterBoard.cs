/*
 * Drives one character's touchable board on the battle screen. Initalize fills the HP text, HP
 * bar, burst bar, name and icons from a CharaStatus, and the public setters refresh them later.
 * Touches pass through OnPress and OnDragEnd, which check tutorial and battle-state gates. A press
 * then applies a pending battle item, a hold shows a cursor after a short wait, a quick release
 * makes a normal attack, and a vertical swipe picks a skill or a guard, each reported to Manager.
 * Acting deactivates the board, which disables its collider and lowers it from the position saved
 * by InitPosition.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトル画面でタッチ可能なキャラクターボード
/// </summary>
namespace Battle
{
	public class CharacterBoard : ButtonBase {

		/// <summary>
		/// Gesture kinds that TutorialAction checks: Normal is a tap, Skill an upward swipe and Def
		/// a downward swipe.
		/// </summary>
		public enum Button_Kind
		{
			Normal = 0,
	        Skill,
			Def,
		};

		/// <summary>
		/// Vertical drag distance that OnDragEnd needs: totalDelta.y above 30 picks a skill, below
		/// -30 guards, and anything in between, such as 20, does nothing.
		/// </summary>
		public const int DRAG_ACTION_THRESHOLD = 30;

		public const string PREFAB_PATH = "Prefab/Battle/CharacterBoard"; //BattleControllerが使用する
		public const string ICON_PATH = "inner/charaInfo/charaIcon";
		private const string HP_FORMAT = "{0}/{1}";

		public int charaNo;
		public int hp;
		private int placeNo;
		public UIProgressBar hpBar;
		public UIProgressBar skillBar;

		public const string HP_MAX = "Icon_Cmm_Slice_PF13";
		public const string HP_MIDDLE = "Icon_Cmm_Slice_PF14";
		public const string HP_DYING = "Icon_Cmm_Slice_PF11";
		public const string HP_NORMAL_PANEL = "Bg_Battle_Battle_ChrButtonFrame1";
		public const string HP_AFTER_PANEL = "Bg_Battle_Battle_ChrButtonFrame2";
		public const string NORMAL_FRAME = "Icon_Battle_Battle_ChrButtonFrame1";
		public const string AFTER_FRAME = "Icon_Battle_Battle_ChrButtonFrame2";
		public const string EFFECT_EMPTY = "Icon_Battle_Battle_ChrBtnWordEMPTY";
		public const string EFFECT_LEAVE = "Icon_Battle_Battle_ChrBtnWordLEAVE";

		/// <summary>
		/// How long a press must stay down before DropCount shows the cursor; a release before 0.17
		/// seconds is handled as a tap.
		/// </summary>
		private const float CursorWaitItme = 0.17f;//カーソル表示までのウエイトタイム
		/// <summary>
		/// Offset added to the board's local position so the cursor appears above the board.
		/// </summary>
		private static readonly Vector3 cursorPos = new Vector3(5f, 57f, 0f);

		/// <summary>
		/// Saved by InitPosition and used by SetActive as the raised position; InitPosition must
		/// run first, or SetActive moves the board to the zero vector.
		/// </summary>
		private Vector3 originPos;

		public UISprite charaIcon;
		public UISprite attributeIcon;
		public UISprite empty;
		public UISprite leave;
		public UISprite advantageIcon;
		public UISprite paralysis;
		public UISprite curse;
		public UISprite hpBarSprite;
		public UISprite frame;
		private Character.CharaStatus _status;
		public GameObject thumb;
		public GameObject Dying;
		public GameObject Inabikari;
		public GameObject White;
		[SerializeField] private GameObject skillbarWhite;
		public UILabel nowHp;
		public UILabel charaName;

		private Color normalPanelColor;

		//専用クリックエミュレータ用
		private static int tabCount = 1;

		/// <summary>
		/// Calls the base Awake first, then caches the panel color and swaps the empty and leave
		/// markers to the sprite names returned by SetImageLanguage.
		/// </summary>
		private void Awake() {
			base.Awake();
			normalPanelColor = gameObject.GetComponent<UISprite>().color;
			empty.spriteName = DinosaurLib.Util.SetImageLanguage( EFFECT_EMPTY );
			leave.spriteName = DinosaurLib.Util.SetImageLanguage( EFFECT_LEAVE );
		}

		public void InitPosition() {
			originPos = transform.localPosition;
		}

		/// <summary>
		/// Looks up master data by charaNo for the icon ids, stores the status and slot number,
		/// refreshes every display element and hides all overlay markers.
		/// </summary>
		public void Initalize( Character.CharaStatus status, int placeNo )
		{
			DinosaurLib.MasterDinosaur master = Dinosaur.GetMasterData( status.charaNo );
			_status = status;
			this.placeNo = placeNo;
			charaNo = status.charaNo;

			SetNowHp( status );				//現HP
			SetHpBar( status.maxHp, status.hp );	//HPバー
			SetSkillBar( status.requestBb, status.bb );	//バーストバー
			SetName( status.name );			//名前

			// Runs after SetHpBar, so hp ends up as status.maxHp here rather than the current HP.
			hp = status.maxHp;

			Dinosaur.DinoStatus generation = Dinosaur.DinoStatus.Battle1St;
			// Any generation other than the first uses the second-generation battle icon.
			if ( status.generation != Dinosaur.Generation.GENERATION_1ST ) {
				generation = Dinosaur.DinoStatus.Battle2nd;
			}

			SetCharaIcon( Dinosaur.DinosaurIconName(master.id, generation) );	//アイコン
			SetAttributeIcon( Dinosaur.AttributeIconName( master.dinosaurAttributeId, Dinosaur.AttributeIconStatus.Battle) );	//属性アイコン
			// Clears every overlay marker and the thumb, so a reused board shows nothing left from
			// an earlier state.
			empty.enabled = false;

			paralysis.enabled = false;
			leave.enabled = false;
			curse.enabled = false;


			thumb.SetActive(false);

			advantageIcon.enabled = false;

            // Uses the same comparison as SetSkillBar; for example, bb 100 with requestBb 100
            // turns the spark on.
            if ( status.requestBb <= status.bb )
            {
                SetSparkEffect(true);
            }
            else
            {
                SetSparkEffect(false);
            }
		}

		/**
		 * バトル画面の専用クリックエミュレータ開始・終了時に呼ぶ
		 */
		public static void InitTabCount() {
			CharacterBoard.tabCount = 1;
		}

		/// <summary>
		/// 属性アイコンセット
		/// </summary>
		private void SetAttributeIcon( string attribute ) {
			attributeIcon.spriteName = attribute;
		}

		/// <summary>
		/// HPセット
		/// </summary>
		public void SetNowHp( Character.CharaStatus status ) {
			// HP_FORMAT gives text such as "45/120" for hp 45 of maxHp 120.
			nowHp.text = string.Format( HP_FORMAT, status.hp, status.maxHp );
			hp = status.maxHp;
		}

		/// <summary>
		/// HPバーセット
		/// </summary>
		public void SetHpBar( int maxHp, int nowHp ) {
			// Both values are cast to float so integer division doesn't truncate: 45 of 120 gives
			// 0.375. SetHpBarColor then reads this value back from the bar.
			var ratio = ( float )nowHp / ( float )maxHp;
			hpBar.value = ratio;
			SetHpBarColor();

			hp = nowHp;
		}

		/// <summary>
		/// Picks the bar sprite from the bar's current value, not from hp, so it must run after
		/// hpBar.value has been set.
		/// </summary>
		private void SetHpBarColor() {
			var ratio = hpBar.value;


			// A full bar uses the max sprite. Below a quarter, for example 20/100 = 0.2, it shows
			// the dying sprite and the Dying object. Exactly 0.25 falls to the middle sprite.
			if ( ratio >= 1 ) {
				hpBarSprite.spriteName = HP_MAX;
				Dying.SetActive(false);

			} else if ( ratio < 0.25f ) {
				hpBarSprite.spriteName = HP_DYING;
				Dying.SetActive(true);

			} else {
				hpBarSprite.spriteName = HP_MIDDLE;
				Dying.SetActive(false);
			}
		}



		/// <summary>
		/// バーストバーセット
		/// </summary>
		public void SetSkillBar( int maxSkill, int nowSkill ) {
			// Burst fill ratio; once the current value reaches the requirement, for example 100 of
			// 100, the spark objects turn on, and they turn off again below it.
			var ratio = ( float )nowSkill / ( float )maxSkill;
			skillBar.value = ratio;

			if ( maxSkill <= nowSkill )
			{
				SetSparkEffect(true);
			}
			else
			{
				SetSparkEffect(false);
			}
		}

		/// <summary>
		/// 名前セット
		/// </summary>
		public void SetName( string charaName ) {
			this.charaName.text = charaName;
		}

		/// <summary>
		/// アイコンセット
		/// </summary>
		public void SetCharaIcon( string charaIconName ) {
			charaIcon.spriteName = charaIconName;
		}

		/// <summary>
		/// アクティブフラグ
		/// </summary>
		public void SetActive( bool active ) {
			// Disabling the collider stops touches from reaching the board; ChangeColor is told
			// whether the board is now inactive.
			GetComponent<Collider>().enabled = active;
			ChangeColor( !active );

			if ( active ) {
				gameObject.GetComponent<UISprite>().spriteName = HP_NORMAL_PANEL;
				frame.spriteName = NORMAL_FRAME;

				//位置を戻す
				transform.localPosition = originPos;
			}else {
				gameObject.GetComponent<UISprite>().spriteName = HP_AFTER_PANEL;
				frame.spriteName = AFTER_FRAME;

				//位置を変える
				var pos = originPos;
				// Inactive boards sit 6 units below originPos with the after panel and frame, so a
				// character that has acted is visibly lowered.
				pos.y -= 6;
				transform.localPosition = pos;
			}

			// Reapplies the HP sprite and the Dying state after the panel change.
			SetHpBarColor();
		}
		private void ChageHpColor() {

			if(!GetComponent<Collider>().enabled)
				hpBar.foregroundWidget.color *= pushColor;
		}

		/// <summary>
		/// 操作不能な場合
		/// </summary>
		public void SetNonePlayer( int placeNo ) {
			// Marks an empty slot: the board is inactive, the icon is hidden, every status marker
			// is off and only the empty marker is shown.
			SetActive( false );
			charaIcon.transform.parent.gameObject.SetActive(false);
			advantageIcon.enabled = false;
			paralysis.enabled = false;
			leave.enabled = false;
			curse.enabled = false;
			thumb.gameObject.SetActive(false);

			empty.enabled = true;
			this.placeNo = placeNo;
			SetSparkEffect( false );
		}

		/// <summary>
		/// 団長の気配が薄いのでしばらく出陣を遠慮しておきます。
		/// </summary>
		public void ShowLeave() {
			// Zeroes hp and deactivates the board; Dying is hidden last because the SetHpBarColor
			// call inside SetActive can turn it on when the bar is below a quarter.
			hp = 0;
            SetActive(false);
            paralysis.enabled = false;
            empty.enabled = false;
            curse.enabled = false;
            leave.enabled = true;
            SetSparkEffect(false);

            gameObject.GetComponent<UISprite>().spriteName = HP_AFTER_PANEL;
            Dying.SetActive(false);
		}

		public void HideLeave() {
			// Reactivating returns the board to originPos with the normal panel.
			SetActive( true );
			leave.enabled = false;
		}

		/// <summary>
		/// 呪いブースト表示
		/// </summary>
		public void ShowCurse() {
			curse.enabled = true;
		}

		public void HideCurse() {
			curse.enabled = false;
		}

		/// <summary>
		/// 麻痺ブースト表示
		/// </summary>
		public void ShowParalysis() {
			paralysis.enabled = true;
		}

		public void HideParalysis() {
			paralysis.enabled = false;
		}

		/// <summary>
		/// 相性アイコンのを表示
		/// </summary>
		/// <param name="rate">Rate.</param>
		public void SetAdvantageIcon( float rate ){
			// A rate below 1, such as 0.5, shows the disadvantage icon; above 1, such as 1.5, the
			// advantage icon; exactly 1 hides it.
			if ( rate < 1 ) {
				advantageIcon.enabled = true;
				advantageIcon.spriteName = "Icon_Battle_Battle_ChrBtnElementDisadvantage";

			}else if ( rate > 1 ) {
				advantageIcon.enabled = true;
				advantageIcon.spriteName = "Icon_Battle_Battle_ChrBtnElementAdvantageous";

			}else {
				advantageIcon.enabled = false;
			}
		}

		private void OnClick() {
		}

		private bool CheckAttack()
		{
			// Refuses while a skill cut-in is busy; otherwise only the Normal and PlayerAttacking
			// statuses allow an action, and every other status returns false.
			bool isCanAttack = false;
			if ( BattleSkillController.instance.busyCutIN ) {
				return false;
			}
			switch( Manager.instance._battleStatus )
			{
			case Manager.BattleStatus.Normal:
				isCanAttack = true;
				break;
			case Manager.BattleStatus.PlayerAttacking:
				isCanAttack = true;
				break;
			}
			return isCanAttack;

		} 

		protected void OnPress( bool isDown )
		{
			// The order of the gates matters: the skill-mode tutorial gate leaves press untouched,
			// while the item tutorial gate clears press so that a pending DropCount won't show a
			// cursor.
			if (!IsTutorialActionSkillMode())
			{
				//ドラッガー対策
				return;
			}
			if (!IsTutorialActionBattleItem())
			{
				press = false;
				return;
			}

			Debug.Log("OnPress " + placeNo + "  " + isDown.ToString() );
			// press records whether the finger is down; DropCount reads it after its wait.
			press = isDown; 

			// A press-down while an item is waiting to be used applies that item to this slot and
			// ends the handling.
			if( ItemUsingMode( isDown ) )
			{
				//ItemUsingMode
				return;
			}

			if(press)
			{
				// Clears skill info and the cursor before checking whether this board may act.
				Manager.instance.NoSkillInfo();
				Cursor.Off();

				if(!CheckAttack())
				{
					Cursor.Off();
					return ;
				}

				// During the tutorial a press shows no cursor; the release path still handles the
				// tap.
				if( TutorialController.InTutorialNow())
				{
					return;
				}
				// UIButtonInspectorから拝借してきた処理
				// UIEventListener.Get() で OnPress を取得すると、touchしただけでも UIButton.SetState ( State.Pressed, false ) が呼ばれ、
				// "name_Pressed.png" があれば strechTarget.childPicture に カレントのフレームのテクスチャ名付エンプルテクスチャが入る。
				// そしてカレントのテクスチャが何であれ、その ( スケール と 位置 ) の UIButton attachedGameObject に子 GameObject が生成され、
				// その GameObject に "name_Pressed.png" がセットされてしまう。( 闘技場でキャラアイコン底に大きいバッテンが表示されてたやつ ) それの対策

				var box = GetComponent<BoxCollider>();

				if ( box != null )
					box.size = _buttonSize * ButtonBase._buttonBairitsu;

				// If the press is still down after CursorWaitItme, DropCount shows the cursor.
				StartCoroutine(DropCount());
			} else
			{
				// ８／１８　不具合対応【iOS】味方側のスキル選択・カーソル表示の操作が行えない
				// スキルをキャンセルし、UIのサイズを元に戻す処理を追加
				if (!Manager.instance.isEnemyMoving)
				{
					// UIButtonInspectorから拝借してきた処理 ( ↑と同様 )
					// スキル選択のドロップ中にメニューを開くと、メニューを開いた瞬間はスキル選択を行うことが出来、
					// メニューを閉じた後から操作ができなくなる不具合に対応
					//画像のサイズを戻す。
					var box = GetComponent<BoxCollider>();


					// Returns the collider to its normal size after the enlargement made on press.
					if ( box != null )
						box.size = _buttonSize;

					//スキルキャンセル
					Manager.instance.NoSkillInfo();
					// NormalAttack runs before Cursor.Off and returns while the cursor is showing,
					// so a quick tap attacks, but a release after the cursor appeared only hides
					// it.
					NormalAttack();
					Cursor.Off();
				}else{
					Debug.Log("Enemy is moving. Can't attack");
				}
			}
		}

		private void NormalAttack()
		{

			//カーソルの情報がまだ置いてあったら
			//通常攻撃の処理をしないようにしています。
			if(Cursor.IsCursorOn())
			{
				return;
			}
			if(!CheckAttack())
			{
				return ;
			}
			// The collider is enabled only while the board is active, so a board that has already
			// acted is skipped.
			if( GetComponent<Collider>().enabled )
			{


				if(!TutorialAction(Button_Kind.Normal))
					return;

				SoundManager.PlaySE( SoundManager.SE_TYPE.BATTLE_TAP , false , 1f , false );
				thumb.SetActive(false);

				// With autoAttack on, no attack is selected here, but the tap still deactivates
				// the board.
				if (!Manager.instance.autoAttack) Manager.instance.SelectAttack( this );

				// Counts accepted taps; InitTabCount resets it to 1.
				tabCount++;

				SetActive( false );
			}
		}


		//カーソルを出す処理
		private IEnumerator DropCount()
		{
			Debug.Log("DropCount In"+ _status.charaNo.ToString() +"  " + press.ToString() );
			// After the hold wait, the cursor type shows whether a skill is ready: TWO, with skill
			// info shown, when ChackDoragonStone is true, otherwise ONE.
			yield return new WaitForSeconds( CursorWaitItme );
			Debug.Log("DropCount Out"+ _status.charaNo.ToString() +"  " + press.ToString() );
			if( press) {
				Cursor.TYPE wType = Cursor.TYPE.ONE;
				if ( ChackDoragonStone() ) {
					wType = Cursor.TYPE.TWO;

					//ボスコマンドを出すタイミングを遅らせている為
					//指を離す前にボス情報を消そうとする対策
					Manager.instance.SetSkillInfo( _status.charaNo );
				}
				Cursor.On( transform.localPosition + cursorPos ,wType );
			}else{
				// The finger was released before the wait ended, so skill info and the cursor are
				// cleared.
				Manager.instance.NoSkillInfo();  //８／４　キャンセル時に対象キャラ以外のキャラも元に戻っていないので、戻する処理を追加。
				Cursor.Off();
			}
		}

		public void setAnimationPlayerIcon()
		{

			// Child found by ICON_PATH; the Shake trigger is set only when the animator is not
			// already in PlayerIconShake, so repeated calls don't restart the shake.
			GameObject iconGameObject = transform.Find( ICON_PATH ).gameObject;
			if ( iconGameObject ) {
				if ( !iconGameObject.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PlayerIconShake")) {
					iconGameObject.GetComponent<Animator>().SetTrigger("Shake");
					SetActive( false );
				}
			}
			
		}

		/// <summary>
		/// スワイプ処理
		/// </summary>
		private void OnDragEnd()
		{
			Debug.Log("OnDragEnd " + _status.charaNo.ToString() );

			// At the tutorial step where tap handling is blocked, TutorialActionSkillOnPress
			// handles the swipe instead.
			if ( !IsTutorialActionSkillMode() )
			{
				TutorialActionSkillOnPress( false );
				//ドラッガー対策
				return;
			}
			if ( !IsTutorialActionBattleItem() )
			{
				return;
			}

			if(!CheckAttack())
			{
				return ;
			}
			// An upward drag past the threshold selects a skill only when ChackDoragonStone is
			// true; otherwise the board stays active.
			if ( UICamera.currentTouch.totalDelta.y >  DRAG_ACTION_THRESHOLD )
			{
				if( !Manager.instance.isEnemyMoving ){
					/* スキル処理 */
					if ( !TutorialAction(Button_Kind.Skill))
						return;

					if ( ChackDoragonStone() ) {

						Manager.instance.SelectSkill( this );
						SetActive( false );
					}
				}else{
					Debug.Log("Enemy is moving!");
				}

			}else if ( UICamera.currentTouch.totalDelta.y < -DRAG_ACTION_THRESHOLD )
			{
				// A downward drag past the threshold guards and deactivates the board, but only
				// while the enemy is not moving.
				if( !Manager.instance.isEnemyMoving){
					/* 守る */
					if ( !TutorialAction(Button_Kind.Def))
						return;
					SoundManager.PlaySE( SoundManager.SE_TYPE.BATTLE_DEFEND , false , 1f , false );
					Manager.instance.SelectGarud( this );
					SetActive( false );
				}else{
					Debug.Log("Enemy is moving!");
				}
			}else {
				Debug.Log("Stay");
			}
		}

		/// <summary>
		/// キャラ情報を送る
		/// </summary>
		/// <returns>The status.</returns>
		public Character.CharaStatus GetStatus() {
			// Returns the status stored by Initalize.
			return _status;
		}

		/// <summary>
		/// バーストが溜まっていたらキャストする。
		/// </summary>
		/// <returns><c>true</c>, if dragon stone was chacked, <c>false</c> otherwise.</returns>
		public bool ChackDoragonStone() {

			//ドラゴンストーン持っていない場合、false
			DinosaurLib.BattleSkill skill = Skill.GetSkillIDFromDragon( _status.charaNo );
			// Returns false when the character has no dragon skill. Otherwise the skill is ready
			// once bb reaches requestBb; bb 80 with requestBb 100 gives false.
			if ( skill == null ) {
				return false;
			}
			return ( _status.bb >= _status.requestBb ) ? true : false ;
		}

		private bool ItemUsingMode( bool isDown )
		{
			// Returns true for any item kind other than NONE on a press-down in ItemUsing mode,
			// including kinds with no case, so OnPress stops there; a release always returns
			// false.
			bool ret = false;
			BattleItemController battleItemController = BattleItemController.GetInstance();
			if( isDown && battleItemController.itemMode == BattleItemController.ItemMode.ItemUsing &&
				battleItemController.usedItemkind != DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_NONE )
			{
				switch( battleItemController.usedItemkind )
				{
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_1_POTION:
					Manager.instance.ItemRecoverySimpleAction( placeNo );
					break;
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_2_ACT_UP:
					Manager.instance.ItemAttackUPAction( placeNo );
					break;
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_3_DEF_UP:
					Manager.instance.ItemDefenseUPAction( placeNo );
					break;
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_4_BC_UP_SG:
					Manager.instance.ItemBcRateUPSingleAction( placeNo );
					break;
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_5_BC_UP_ALL:
					Manager.instance.ItemBcRateUPAllAction( placeNo );
					break;
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_6_NO_DAMAGE:
					Manager.instance.ItemNoDamageAction( placeNo );
					break;
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_7_BB_MAX:
					Manager.instance.ItemBBMaxAction( placeNo );
					break;
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_8_ATTR_ACT_UP:
					Manager.instance.ItemAttributeAttackUPAction( placeNo );
					break;
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_9_ATTR_DEF_UP:
					Manager.instance.ItemAttributeDefenseUPAction( placeNo );
					break;
				case DinosaurLib.BattleItemKind.BATTLE_ITEM_KIND_10_BB_MAX_ALL:
					Manager.instance.ItemBBMaxAllAction( placeNo );
					break;
				default:
					break;
				}
				ret = true;
			}
			return ret;
		}
		
		/// <summary>
		/// The lightning, white flash and skill-bar flash objects always switch together.
		/// </summary>
		private void SetSparkEffect( bool b )
		{
			if ( b )
			{
				Inabikari.SetActive( true );
				White.SetActive( true );
                skillbarWhite.SetActive(true);
            }
			else
			{
				Inabikari.SetActive( false );
				White.SetActive( false );
                skillbarWhite.SetActive(false);
            }
		}

		/// <summary>
		/// バトル内チュートリアル
		/// </summary>
		private void CheckTutorial()
		{
			if ( TutorialController.InTutorialNow() )
			{
				int tutorialEvent = TutorialController.GetCurrentTutorialEvent();
				switch ( tutorialEvent )
				{
				case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: // バトル画面 から スキル 発動まで
				{
				}
					break;
				}
			}
		}

		/// <summary>
		/// Outside the tutorial every action passes. In EVENT_BATTLE_ATTACK_AREA_1, taps are
		/// blocked at tutorialCount 2, 7, 8, 11, 12 and 13 and allowed elsewhere, and count 3
		/// advances to 4. Skills are blocked below 13 and advance the count from 13 to 14. Guards
		/// are always blocked. Because the method can advance the counter, call it once per
		/// accepted action.
		/// </summary>
		private bool TutorialAction( Button_Kind kind )
		{
			bool IsActionOK = true;
			if ( TutorialController.InTutorialNow() )
			{
				int tutorialEvent = TutorialController.GetCurrentTutorialEvent();
				switch ( kind )
				{
				case Button_Kind.Normal:
					switch ( tutorialEvent )
					{
					case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: // バトル画面 から スキル 発動まで
					{
						if ( TutorialController.tutorialCount == 2 )
						{
							IsActionOK = false;
						}
						else if ( TutorialController.tutorialCount == 3 )
						{
							TutorialController.tutorialCount++;
						}
						else if ( TutorialController.tutorialCount == 7 )
						{
							IsActionOK = false;
						}
						else if ( TutorialController.tutorialCount == 8 )
						{
							IsActionOK = false;
						}
						else if ( TutorialController.tutorialCount == 9 )
						{
							// OK
						}
						else if ( TutorialController.tutorialCount == 11 )
						{
							IsActionOK = false;
						}
						else if ( TutorialController.tutorialCount == 12 )
						{
							IsActionOK = false;
						}
						else if ( TutorialController.tutorialCount == 13 )
						{
							IsActionOK = false;
						}
					}
						break;
					}
					break;
				case Button_Kind.Skill:
					switch ( tutorialEvent )
					{
					case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: // バトル画面 から スキル 発動まで
					{
						if ( TutorialController.tutorialCount < 13 )
						{
							IsActionOK = false;
						}
						if ( TutorialController.tutorialCount == 13 )
						{
							TutorialController.tutorialCount++;
						}
					}
						break;
				}
				break;
				case Button_Kind.Def:
					switch ( tutorialEvent )
					{
					case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: // バトル画面 から スキル 発動まで
					{
						IsActionOK = false;
					}
						break;
					}
					break;
				default:
					IsActionOK = false;
					break;
				}
			}
			return IsActionOK;
		}

		/// <summary>
		/// バトルチュートリアル ノーダメまで
		/// スキルモード初期化
		/// </summary>
		public void TutorialActionSkillModeInit()
		{
			// Shows a skill-only cursor and this character's skill info at the start of the
			// tutorial skill step.
			Cursor.On( transform.localPosition + cursorPos ,Cursor.TYPE.SkillOnly );
			Manager.instance.SetSkillInfo( _status.charaNo );
		}

		/// <summary>
		/// Returns false only at tutorialCount 13 of EVENT_BATTLE_ATTACK_AREA_1, which blocks tap
		/// handling so that the skill swipe is the only input handled.
		/// </summary>
		private bool IsTutorialActionSkillMode()
		{
			bool IsActionOK = true;
			if ( TutorialController.InTutorialNow() )
			{
				int tutorialEvent = TutorialController.GetCurrentTutorialEvent();
				switch ( tutorialEvent )
				{
				case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1: // バトル画面 から スキル 発動まで
				{
					if( TutorialController.tutorialCount == 13 )
					{
						IsActionOK = false;
					}
				}
					break;
				}
			}
			return IsActionOK;
		}

		private bool IsTutorialActionBattleItem()
		{
			bool IsActionOK = true;
			// During the battle phase of the item tutorial, input is accepted only in
			// PHASE_2_SHOW_MESSAGE.
			if ( TutorialController.InTutorialBattleItemBattlePhaseNow() )
			{
				TutorialController.TutorialBattleItemBattlePhase phase = TutorialController.GetTutorialBattleItemBattlePhase();
				switch( phase )
				{
				case TutorialController.TutorialBattleItemBattlePhase.PHASE_2_SHOW_MESSAGE:
					IsActionOK = true;
					break;
				default:
					IsActionOK = false;
					break;
				}
			}
			return IsActionOK;
		}

		private void TutorialActionSkillOnPress( bool isDown )
		{
			// Friend boards ignore this. Other boards need an upward drag past the threshold, a
			// release and a ready skill; the method then selects the skill and calls
			// TutorialAction to advance the counter.
			if ( _status.memberKind == DinosaurLib.BattleSettingParam.MemberKind.Friend ) {
				return;
			}
			if ( UICamera.currentTouch.totalDelta.y >  DRAG_ACTION_THRESHOLD &&
			    !isDown &&
			    ChackDoragonStone() )
			{
				Cursor.Off();
				Manager.instance.SelectSkill( this );
				Manager.instance.NoSkillInfo();
				SetActive( false );
				TutorialAction( Button_Kind.Skill );
			}
			
		}
	}
}
