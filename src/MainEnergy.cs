/*
 * Shows the player's energy as "current/max" text and a progress bar, and regenerates energy over
 * time. Init runs on each enable: it reads the energy limit for the player's level and draws the
 * current value. Update then measures the seconds since the shared energyUpdateTime and adds one
 * energy per full masterEnergyUpdateTime interval, capped at the limit. It moves the timestamp
 * back by the leftover seconds, so partial progress carries over. The static members give the time
 * to the next point and to full, schedule the local notification and report whether energy has
 * risen; they read the shared player data directly, so they need no instance.
 */
using UnityEngine;

public class MainEnergy : MonoBehaviour {
	public UILabel _Energy;
	public DragonProgressBar _progressBar;
	private int _maxEnergy;

	private const string ENERGY_FORMAT = "{0}/{1}";
	
	private static int _remain;

	
	private int _playerLv;

	/// <summary>
	/// Baseline for IsEnergyAddOne, first read from the player data when the class is first used.
	/// </summary>
	private static int energySaved = CurrentPlayer.playerData.nowEnergy;
	/// <summary>
	/// Stays false until Update has added energy or handled a level-up; until then IsEnergyAddOne
	/// only records its baseline.
	/// </summary>
	private static bool isEnergeUpdate = false;

	private void Start() {

	
	}
	
	private void OnEnable() {
		
		Init();
	}
	
	private void Init() {
		
		// The limit list is indexed by level minus one, so level 1 maps to entry 0.
		DinosaurLib.MasterPlayerLevelLimit masterPlayerLevelLimit = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv(CurrentPlayer.playerData.totalExp)-1];
		
		// ローカル通知 (プレイヤーがいる時)
		if(CurrentPlayer.IsPlayer()) {
			// 時間を記録（最初の時）
			if(DinosaurLib.DApiReceiverData.playerData.energyUpdateTime.Year <= 2000) {
				// A year at or before 2000 counts as an unset timestamp, so the regeneration clock
				// starts from now.
				DinosaurLib.DApiReceiverData.playerData.energyUpdateTime = DinoDateTime.GetDinosaurPstTime(false);
			}
			
			// リミット設定
			SetMaxEnergy(masterPlayerLevelLimit.energyLimit);
			
			// 計算
			CalcEnergy(CurrentPlayer.playerData.nowEnergy);
			
			// エナジーが最大であればキャンセル
			if(MainEnergy.IsEnergyMax()) {
				NotificationSetting.CancelLocalEnegyNotification();			
			}
		}
		// プレイヤーがいない時
		else {
			
			// リミット設定
			SetMaxEnergy(masterPlayerLevelLimit.energyLimit);
			
			// 計算
			CalcEnergy(CurrentPlayer.playerData.nowEnergy);
		}
		
		// Kept so that Update can detect a level-up by comparing against the current level.
		_playerLv = CalcPlayerLv.CalcLv();
	}
	
	private void Update() {
		
		if(CurrentPlayer.IsPlayer() == false) {
			return;
		}
		
		// 鯖から帰ってきてない
		if(DinosaurLib.DApiReceiverData.playerData == null) {
			return;
		}
		
		// 経過時間
		float diff = (float)(DinoDateTime.GetDinosaurPstTime(false) - DinosaurLib.DApiReceiverData.playerData.energyUpdateTime).TotalSeconds;
		
		// プレイヤーレベルが上がったらリセット
		if(_playerLv < CalcPlayerLv.CalcLv()) {
			_playerLv = CalcPlayerLv.CalcLv();
			// On a level-up the limit is refreshed and the clock restarts; no energy is added on
			// this frame even if an interval has passed.
			SetMaxEnergy(DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[_playerLv-1].energyLimit);
			// 時間を記録
			DinosaurLib.DApiReceiverData.playerData.energyUpdateTime = DinoDateTime.GetDinosaurPstTime(false);
			
			// エナジー計算を起動
			if(isEnergeUpdate == false) {
				isEnergeUpdate = true;
			}
		}
		// そのまま
		else {			
			
			// 経過時間からエネルギーの時間と動いた時
			if(diff >= DinosaurLib.DApiReceiverData.masterEnergyUpdateTime) {
				
				// 時間で増えた値
				int addEnergy = CalEnergy(diff);
				
				// 増加
				DinosaurLib.DApiReceiverData.playerData.nowEnergy += addEnergy;
				
				// エナジー計算を起動
				if(isEnergeUpdate == false) {
					isEnergeUpdate = true;
				}
				
				// リミット(超えていたらリミットで)
				DinosaurLib.MasterPlayerLevelLimit masterPlayerLevelLimit = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];
				if(DinosaurLib.DApiReceiverData.playerData.nowEnergy > masterPlayerLevelLimit.energyLimit) {
					DinosaurLib.DApiReceiverData.playerData.nowEnergy = masterPlayerLevelLimit.energyLimit;
				}
				
				// 時間をリセット
				int modEnergy = (int)(diff) % DinosaurLib.DApiReceiverData.masterEnergyUpdateTime;
				DinosaurLib.DApiReceiverData.playerData.energyUpdateTime = DinoDateTime.GetDinosaurPstTime(false);
				DinosaurLib.DApiReceiverData.playerData.energyUpdateTime = DinosaurLib.DApiReceiverData.playerData.energyUpdateTime.AddSeconds(-modEnergy);
			}
		}
		
		CalcEnergy(CurrentPlayer.playerData.nowEnergy);
		
		// 残り時間
		_remain = DinosaurLib.DApiReceiverData.masterEnergyUpdateTime - (int)diff;
	}

	private int CalEnergy(float diff) {
		
		// The cast truncates, so only whole intervals count.
		int calEnergy = (int)((diff / DinosaurLib.DApiReceiverData.masterEnergyUpdateTime));
		return calEnergy;
	}
	
	/// <summary>
	/// 上限になるまでの時間
	/// </summary>
	public static int CalFullRemainingTime() {
		
		// リミット設定を取得
		DinosaurLib.MasterPlayerLevelLimit masterPlayerLevelLimit = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];
		
		// 最大ENERGY
		int maxEnergy = masterPlayerLevelLimit.energyLimit;
		
		// 最大ENERGYなら何もしない
		if(IsEnergyMax()) {
			DebugPlayMode.Log("CalFullRemainingTime full");
			return 0;
		}
		
		// まだ余裕がある場合
		// 最大ENERGY - 今のENERGY - 1(まだ目標達成してない分)数を算出
		int remainEnergy = maxEnergy - CurrentPlayer.playerData.nowEnergy - 1;
		// 時間を算出
		remainEnergy *= DinosaurLib.DApiReceiverData.masterEnergyUpdateTime;
		
		// 経過時間
		float diff = (float)(DinoDateTime.GetDinosaurPstTime(false) - DinosaurLib.DApiReceiverData.playerData.energyUpdateTime).TotalSeconds;
		remainEnergy += DinosaurLib.DApiReceiverData.masterEnergyUpdateTime - (int)diff;
		
		DebugPlayMode.Log("CalFullRemainingTime time:" + remainEnergy);
		return remainEnergy;
	}
	
	/// <summary>
	/// エネルギーが溜まった時の通知
	/// </summary>
	public static void SetLocalEnegyNotification() {
		
		int remainTime = CalFullRemainingTime();
		
		// When energy is full the result is 0, so the existing notification is neither cancelled
		// nor replaced.
		if(remainTime > 0) {
			// とりあえずキャンセル
			NotificationSetting.CancelLocalEnegyNotification();	
			
			NotificationSetting.SetLocalEnegyNotification(remainTime);	
		}
	}
	
	/// <summary>
	/// 必要: 最大エナジー
	/// </summary>
	private void CalcEnergy(int value) {
		
		// 一定の値
		float progress = (float)value / (float)_maxEnergy;
		_progressBar.SetProgress(progress);
		
		SetEnergy(value);
	}
	
	/// <summary>
	/// 最大エナジーを設定
	/// </summary>
	private void SetMaxEnergy(int value) {
		_maxEnergy = value;
	}
	
	/// <summary>
	/// エナジーを設定
	/// </summary>
	private void SetEnergy(int value) {
		
		// 値をセット
		_Energy.text = string.Format(ENERGY_FORMAT, value, _maxEnergy);
	}
	
	//エナジー残り時間を返す
	public static int GetRemainTime() { return _remain; }
	
	//エナジーの更新時間をリセットする
	public static void ResetTimer() {
		// Restarts the interval from now and discards partial progress.
		DinosaurLib.DApiReceiverData.playerData.energyUpdateTime = DinoDateTime.GetDinosaurPstTime(false);
	}
	
	/// <summary>
	/// エナジー数が最大かどうか
	/// </summary>
	public static bool IsEnergyMax() {
		
		bool isMax = false;
		
		// リミット取得
		DinosaurLib.MasterPlayerLevelLimit masterPlayerLevelLimit = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv()-1];
		// Uses >=, so energy above the limit also counts as full.
		if(DinosaurLib.DApiReceiverData.playerData.nowEnergy >= masterPlayerLevelLimit.energyLimit) {
			isMax = true;
		}
		
		return isMax;
	}
	
	/// <summary>
	/// エナジーの数が増えたか
	/// </summary>
	public static bool IsEnergyAddOne() {
		
		// エナジー計算を起動(初回)
		if(isEnergeUpdate == false) {
			energySaved = CurrentPlayer.playerData.nowEnergy;
			return false;
		}
		
		// 保存しておいたエナジー数より今のエナジー数が増えたか
		if(CurrentPlayer.playerData.nowEnergy > energySaved) {
			energySaved = CurrentPlayer.playerData.nowEnergy;
			return true;
		}
		
		return false;
	}
}
