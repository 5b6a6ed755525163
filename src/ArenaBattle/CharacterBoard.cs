/*
 * Drives one slot of the battle board, showing a character's name, icon, attribute, HP and skill
 * gauges, and overlays for paralysis, curse, leave and empty. Initalize fills the slot from a
 * CharaStatus and hides every overlay, and later calls update it during the battle. SetNonePlayer
 * turns the slot into an empty placeholder. The HP bar's fill picks both the bar sprite and the
 * board's own background sprite through SetHpBarColor, and a full skill gauge switches on the
 * spark objects. Awake caches the panel color and sets the EMPTY and LEAVE sprite names, so it has
 * to run before the other calls.
 */
using UnityEngine;
using DinosaurLib;

namespace ArenaBattle {
/// <summary>
/// Character board.
/// バトルに出る12名の自キャラ、敵はHpが見れるようなボードを表示します
/// 
/// </summary>
	public class CharacterBoard : ButtonBase {

		public const int 			DRAG_ACTION_THRESHOLD 	= 30;

		//キャラボードのPrefab
		public const string PREFAB_PATH = "Prefab/Arena/CharacterBoardPlayer";
		public const string PREFAB_RIVAL_PATH = "Prefab/Arena/CharacterBoardRival";
		/// <summary>
		/// Filled as current/max, so hp 350 with maxHp 500 reads "350/500".
		/// </summary>
		private const string		HP_FORMAT = "{0}/{1}";
		public const string ICON_PATH = "charaInfo/charaFrame/charaIcon";

		/// <summary>
		/// Shared by every board instance; InitTabCount puts it back to 1.
		/// </summary>
		private static int	tabCount	= 1;

		//ボード上にゲットした順番
		private int placeNo;

		//背景の画像変更
		public const string HP_MAX = "Icon_Cmm_Slice_PF13";
		public const string HP_MIDDLE = "Icon_Cmm_Slice_PF14";
		public const string HP_DYING = "Icon_Cmm_Slice_PF11";
		public const string HP_NORMAL_PANEL = "Bg_Battle_Mlt_ChrFrame1";
		public const string HP_DYING_PANEL = "Bg_Battle_Mlt_ChrFrame2";

		//バトル終了後のEffect画像のパス
		public const string EFFECT_EMPTY = "Icon_Battle_Mlt_ChrBtnWordEMPTY";
		public const string EFFECT_LEAVE = "Icon_Battle_Mlt_ChrBtnWordLEAVE";

		public int					charaNo;
		public int					hp;
		public UIProgressBar		hpBar;
		public UIProgressBar		skillBar;
		private const float 		CursorWaitItme =  0.17f;
		public UISprite				charaIcon;				//キャラホルダー
		public UISprite				attributeIcon;			//属性アイコンのスプライト
		public UISprite 			empty;					//空欄用
		public UISprite 			leave;					//撤退用
		public UISprite 			advantageIcon;			//得意不得意のアイコン用
		public UISprite 			paralysis;				//麻痺用
		public UISprite 			curse;					//呪い用
		public UISprite				hpBarSprite;
		public UISprite				skillBarSprite;
		/// <summary>
		/// Set by Initalize and handed back unchanged by GetStatus.
		/// </summary>
		private Battle.Character.CharaStatus _status;		//ストレージデータの取得用
		public GameObject 			thumb;					//指側
		public GameObject 			Inabikari;				//キラっとするエフェクト用
		public GameObject 			White;					//白くなる用
		[SerializeField]
		private GameObject			skillbarWhite;			//キラっと時のゲージ白いEffect

		public UILabel nowHp;
		public UILabel charaName;
		Color normalPanelColor;

		void Awake()
		{
			base.Awake();
			// Read from the board's own UISprite before any state change touches it.
			normalPanelColor = gameObject.GetComponent<UISprite>().color;
			// The overlay sprite names are set once here, so later code only toggles enabled.
			empty.spriteName = Util.SetImageLanguage(EFFECT_EMPTY);
			leave.spriteName = Util.SetImageLanguage(EFFECT_LEAVE);
		}

		/// <summary>
		/// SetHpBar has to run after the bar exists with its value, because SetHpBarColor reads
		/// hpBar.value to choose the sprites.
		/// </summary>
		public void Initalize(Battle.Character.CharaStatus status, int placeNo)
		{
			MasterDinosaur masterDinosaur = Dinosaur.GetMasterData(status.charaNo);
			_status = status;

			//ボードの場所を指定
			this.placeNo = placeNo;
			//キャラ情報セット
			this.charaNo = status.charaNo;
			//現在のHp値を呼ぶ
			SetNowHp(status);
			//HP残量を呼ぶ
			SetHpBar(status.maxHp, status.hp);
			//スキルゲージ残量をセットする。
			SetSkillBar(status.requestBb, status.bb);

			//キャラの名前をセットする
			SetName(status.name);
			hp = status.maxHp;

			//ユニットタイプで進化ユニット判定
			Dinosaur.DinoStatus iconDinoStatus = Dinosaur.DinoStatus.Battle1St;
			// Any generation other than the first uses the Battle2nd icon variant.
			if (status.generation != Dinosaur.Generation.GENERATION_1ST) iconDinoStatus = Dinosaur.DinoStatus.Battle2nd;

			//キャラIDからアイコンの種類を取得
			SetCharaIcon(Dinosaur.DinosaurIconName(masterDinosaur.id, iconDinoStatus));		//キャラIDからアイコンの種類を取得

			//属性アイコンスプライトセット
			SetAttributeIcon(Dinosaur.AttributeIconName(masterDinosaur.dinosaurAttributeId, Dinosaur.AttributeIconStatus.League));

			//空欄などは非表示
			empty.enabled = false;
			paralysis.enabled = false;
			leave.enabled = false;
			curse.enabled = false;
			thumb.SetActive (false);
			advantageIcon.enabled = false;

			// Uses the same rule as SetSkillBar: requestBb 100 with bb 100 turns the spark on, and
			// bb 99 turns it off.
			if(status.requestBb <= status.bb){
				SetSparkEffect (true);
			}
			else{
				SetSparkEffect (false);
			}
		}

		public static void InitTabCount()
		{
			tabCount	= 1;
		}

		//属性アイコンてスプライトセット
		private void SetAttributeIcon(string attribute)
		{
			attributeIcon.spriteName = attribute;
		}

		//現在のHPを取得する
		public void SetNowHp(Battle.Character.CharaStatus status){

			nowHp.text 	= string.Format(HP_FORMAT, status.hp, status.maxHp);
			hp 		= status.maxHp;
		}

		//ゲージの残量を取得する
		public void SetHpBar(int maxHp, int nowHp)
		{
			// For example, 125 of 500 gives 0.25.
			float per = (float)nowHp / (float)maxHp;
			hpBar.value = per;

			// This has to follow the value assignment, because the color choice reads hpBar.value.
			SetHpBarColor ();

			this.hp = nowHp;
		}

		/// <summary>
		/// ゲージにカラー割り当てを変更する
		/// </summary>
		private void SetHpBarColor()
		{
			float hp = this.hpBar.value;

			// Thresholds on the bar value: 1 or more gives the max sprite with the normal panel,
			// below 0.25 gives the dying sprite with the dying panel, and anything else gives the
			// middle sprite. 125/500 = 0.25 stays middle, while 124/500 = 0.248 is dying.
			if ( 1f <= hp )
			{
				this.hpBarSprite.spriteName = HP_MAX;
				gameObject.GetComponent<UISprite> ().spriteName = HP_NORMAL_PANEL;
			}
			else if ( hp < 0.25f )
			{
				this.hpBarSprite.spriteName = HP_DYING;
				gameObject.GetComponent<UISprite> ().spriteName = HP_DYING_PANEL;
			}
			else
			{
				this.hpBarSprite.spriteName = HP_MIDDLE;
				gameObject.GetComponent<UISprite> ().spriteName = HP_NORMAL_PANEL;
			}

			this.ChageHpColor();
		}


		/// <summary>
		/// SPゲージのセット
		/// </summary>
		/// <param name="maxSkill">Max skill.</param>
		/// <param name="nowSkill">Now skill.</param>
		public void SetSkillBar(int maxSkill, int nowSkill)
		{
			// Skill gauge ratio; 30 of 120 fills a quarter of the bar.
			float per = (float)nowSkill / (float)maxSkill;
			this.skillBar.value = per;

			if (maxSkill <= nowSkill) {
				SetSparkEffect (true);
			} else {
				SetSparkEffect (false);
			}
		}

		/// <summary>
		/// キャラの名前をセットする
		/// </summary>
		/// <param name="charaName">Chara name.</param>
		public void SetName(string charaName)
		{
			this.charaName.text = charaName;
		}

		//アイコン追加
		public void SetCharaIcon( string charaIconName ){
			this.charaIcon.spriteName = charaIconName;
		}

		/// <summary>
		/// Passes the inverted flag to ChangeColor from ButtonBase, then reapplies the HP sprites
		/// for the current bar value.
		/// </summary>
		public void SetActive(bool active)
		{
			this.ChangeColor(!active);

			this.SetHpBarColor();
		}

		//HPのカラーを変更する
		void ChageHpColor(){
		}

		/// <summary>
		/// Hides the icons, labels, gauges and effects, and shows only the EMPTY overlay. The
		/// slot's placeNo is still recorded.
		/// </summary>
		public void SetNonePlayer(int placeNo)
		{

			SetActive(false);

			this.charaIcon.gameObject.SetActive(false);
			this.attributeIcon.gameObject.SetActive(false);
			this.advantageIcon.enabled = false;
			paralysis.enabled = false;
			this.leave.enabled	= false;
			curse.enabled = false;
			thumb.gameObject.SetActive (false);

			empty.enabled = true;

			this.placeNo = placeNo;		//プレースナンバー

			this.nowHp.gameObject.SetActive(false);
			this.charaName.gameObject.SetActive(false);
			this.hpBarSprite.gameObject.SetActive(false);
			this.skillBarSprite.gameObject.SetActive(false);
			SetSparkEffect (false);
		}

		//撤退時の処理
		public void ShowLeave(){

			// hp is cleared before SetActive, which reapplies the HP sprites and may pick the
			// dying panel. The background is therefore forced back to the normal panel afterwards.
			this.hp = 0;
			SetActive(false);

			paralysis.enabled = false;
			empty.enabled = false;
			curse.enabled = false;
			leave.enabled	= true;
			SetSparkEffect (false);
			gameObject.GetComponent<UISprite> ().spriteName = HP_NORMAL_PANEL;
		}

		//撤退時のを非表示にする時に使う
		public void HideLeave(){
			// Reapplies the HP sprites from the bar value; hp stays at the 0 set by ShowLeave.
			SetActive (true);
			this.leave.enabled	= false;
		}

		//麻痺時の処理
		public void ShowParalysis(){
			paralysis.enabled = true;
		}

		//麻痺時の非表示用
		public void HideParalysis(){
			paralysis.enabled = false;
		}

		//不得意・得意のアイコンを表示
		public void SetAdvantageIcon(float rate){
			// A rate below 1 shows the disadvantage sprite and a rate above 1 shows the advantage
			// sprite, so 0.5 and 1.5 pick each in turn. Exactly 1 hides the icon.
			if (rate < 1) {
				this.advantageIcon.enabled = true;
				this.advantageIcon.spriteName = "Icon_Battle_Battle_ChrBtnElementDisadvantage";
			} else if(rate > 1){
				this.advantageIcon.enabled = true;
				this.advantageIcon.spriteName = "Icon_Battle_Battle_ChrBtnElementAdvantageous";
			} else {
				this.advantageIcon.enabled = false;
			}
		}

		//バフ攻撃時のアイコン振動
		public void setAnimationPlayerIcon(){
			// The Shake trigger fires only when the icon's animator is not already in
			// PlayerIconShake, so repeated calls do not restart a running shake.
			GameObject icon = transform.Find(ICON_PATH).gameObject;
			if(icon){   //アイコンの取得が出来た
				if(!icon.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("PlayerIconShake")){
			icon.GetComponent<Animator>().SetTrigger("Shake");
				}        
			}
		}

		/// <summary>
		/// Same as the player version, but checks the RivalIconShake state.
		/// </summary>
		public void setAnimationRivalIcon(){
			GameObject icon = transform.Find(ICON_PATH).gameObject;
			if(icon){   //アイコンの取得が出来た
				if(!icon.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("RivalIconShake")){
			icon.GetComponent<Animator>().SetTrigger("Shake");
				}        
			}
		}

		public void setActiveThis(bool flag){
			this.SetActive (flag);
		}

		public Battle.Character.CharaStatus GetStatus(){
			return _status;
		}

		// SkillBar周りのEffect のセット。
		private void SetSparkEffect(bool b){
			// All three spark objects are switched on or off together.
			if (b) {
				Inabikari.SetActive (true);
				White.SetActive (true);
				skillbarWhite.SetActive (true);
			} else {
				Inabikari.SetActive (false);
				White.SetActive (false);
				skillbarWhite.SetActive (false);
			}
		}
	}
}
