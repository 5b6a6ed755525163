/*
 * Shows the goal-complete or expansion dialog with a _monica sprite, an icon, and either up to
 * three reward slots or a level-up text. The goal path runs Initalize(MasterGoal), which calls
 * Initalize(Type.goal) for the camera, sound and sprites. It then calls SetGoalReward, which
 * fetches rewards into _reward and destroys unused slots, and finally ShowReward, which fills the
 * remaining slots from the same list. The expansion overload sets everything itself and hides the
 * reward root instead. ICON_NAME is indexed by the Type value, so its order must follow the enum.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// モニカダイアログ
/// </summary>
public class MonicaDialog : Dialog {

	//-----パブリック変数-----
	//モニカ差分UI
	public UISprite _monica;
	//アイコンのsprite
	public UISprite _dialogIcon;
	//報酬アイコン
	[SerializeField]
	public UISprite[] _rewardIcon;
	//報酬テキスト
	[SerializeField]
	public UILabel[] _rewardWord;
	//LVUPテキスト
	public UILabel _lvupWard;
	//報酬関連のルート
	public GameObject _rewardRoot;
	//LVUP関連のルート
	public GameObject _lvupRoot;
	//ダイアログ用のテキスト
	public UILabel _subject;
	//リボン系の伸縮対象
	public Transform _wardBg;

	//-----プライベート変数-----
	//報酬のベース
	private List<RewardManager.Reward> _reward = new List<RewardManager.Reward>();
	//拡張完了時の拡張幅
	private int EXPANSION_FINISH_WIDTH = 350;

	//-----定数-----
	public enum Type {
		goal,
		Expansion
	}

	//ダイアログのアイコン名
	public readonly string[] ICON_NAME = {
		"icon_dlg_goalcomplete",
		"icon_dlg_newland",
	};
	
		
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="type">Type.目標か、拡張のダイアログ</param>
	public void Initalize(Type type) {
		//カメラのセット
		SetAnchorCamera (Page_Kind.MAIN);
		// Only Type.goal has a case here; for any other value the method still sets the camera,
		// the icon from ICON_NAME and the pixel sizes.
		switch (type) {
		//目標の場合
		case Type.goal:
			//効果音
			SoundManager.PlaySE (SoundManager.SE_TYPE.GOAL_COMPLETE);
			//差分
			_monica.spriteName = "icon_dlg_monica00";
			//拡張用は非表示。
			_lvupRoot.SetActive (false);
			break;
		}

		//スプライトのセット
		_dialogIcon.spriteName = ICON_NAME[(int)type];

		//画像のリサイズ
		_monica.MakePixelPerfect ();
		_dialogIcon.MakePixelPerfect ();
	}
	
	/// <summary>
	/// Initalize で初期化（目標）
	/// </summary>
	/// <param name="ma">マスターゴール</param>
	public void Initalize(DinosaurLib.MasterGoal ma) {
		// Order matters: the base overload hides the level-up root first, and SetGoalReward must
		// run before ShowReward because ShowReward reads the _reward list that SetGoalReward
		// fills.
		this.Initalize (Type.goal);
		//報酬の取得
		SetGoalReward (ma);
		//報酬アイコンの表示
		ShowReward ();
	}
	
	/// <summary>
	/// Initalize で初期化（拡張）
	/// </summary>
	/// <param name="ec">エクスパンジョンコンデイション</param>
	public void Initalize(DinosaurLib.ExpandCondition ec) {
		//カメラのセット
		SetAnchorCamera (Page_Kind.MAIN);
		//報酬用は非表示。
		_rewardRoot.SetActive (false);
		//差分
		_monica.spriteName = "icon_dlg_monica00";
		//タイトルテキスト
		_subject.text = ec.name;
		//報酬テキスト
		_lvupWard.text = ec.completeInfo.Replace ("<br>", "\n");
		//アイコンのセット
		_dialogIcon.spriteName = ICON_NAME[1];
		//リサイズ
		_monica.MakePixelPerfect ();
		_dialogIcon.MakePixelPerfect ();
	}
	
	/// <summary>
	/// Goal報酬の取得
	/// </summary>
	/// <param name="mg">Mg.</param>
	private void SetGoalReward(DinosaurLib.MasterGoal mg) {
		_reward = RewardManager.GetGoalReward (mg);
		// The reward count decides how many of the three prefab slots survive: with 2 rewards the
		// slot at index 2 is destroyed, leaving slots 0 and 1 for ShowReward. Any count other than
		// 1 to 3 logs an error and returns before the goal caption is set.
		switch (_reward.Count) {
		case 1:
			Destroy(_rewardIcon[1].gameObject);
			Destroy(_rewardIcon[2].gameObject);
			Destroy(_rewardWord[1].gameObject);
			Destroy(_rewardWord[2].gameObject);
			break;
		case 2:
			Destroy(_rewardIcon[2].gameObject);
			Destroy(_rewardWord[2].gameObject);
			break;
		case 3:
			break;
		default:
			DebugPlayMode.LogError("Goal reward error!");
			return;
		}

		//目標タイトル
		_subject.text = mg.completeCaption;
	}
	
	/// <summary>
	/// 報酬アイコンの表示
	/// </summary>
	private void ShowReward () {
		int count = 0;
		// count walks the slots in list order, so reward n lands in slot n; a reward type outside
		// the four cases keeps the slot's current sprite but still gets its value text.
		foreach (RewardManager.Reward rr in _reward) {
			switch (rr.type) {
			case RewardManager.Reward.Type.coin:
				_rewardIcon[count].spriteName = "icon_main_coins";
				break;
			case RewardManager.Reward.Type.exp:
				_rewardIcon[count].spriteName = "icon_main_ex";
				break;
			case RewardManager.Reward.Type.food:
				_rewardIcon[count].spriteName = "icon_main_foods";
				break;
			case RewardManager.Reward.Type.jewel:
				_rewardIcon[count].spriteName = "icon_main_jewels";
				break;
			}
			_rewardIcon[count].MakePixelPerfect();
			// {0:#,0} groups thousands, so a value of 12500 shows as 12,500 with a comma
			// separator.
			_rewardWord[count].text = string.Empty + string.Format("{0:#,0}",rr.value);
			count++;
		}
		
		// Runs only after every slot is filled, handing the same list to RewardManager.GetReward.
		RewardManager.GetReward (_reward);
	}

	/// <summary>
	/// ダイアログを閉じます
	/// </summary>
	private void CloseDialog () {
		this.CloseDialog (true, true);
	}
}
