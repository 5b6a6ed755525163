/*
 * Drives the player level label and the experience progress bar. Start initializes the display
 * through NowLv for the own player, or NowLvWithCurrentPlayer for another player being viewed. For
 * the own player, Update feeds the current exp each frame into the _playerExp setter. CalcExp
 * redraws only when that value changes, stamps level-up times when the bar fills, and raises Lvup.
 * Static flags such as Lvup and Hatch are set and cleared by other code through the static
 * methods.
 */
using UnityEngine;
using DinosaurLib;

/// <summary>
/// プレイヤークラス
/// </summary>
public class MainPlayer : MonoBehaviour
{
	/// <summary>
	/// _nextExp is the exp needed for the next level, or -1 when there is none; _nowExp is the last
	/// exp drawn.
	/// </summary>
	int _nextExp;
	int _nowExp;
	
	public UILabel _LvText;			// レベル

	public UILabel _expercent;						// 次のレベルまでの割合
	public DragonProgressBar _progressBar;			// 次のレベルまでのゲージ

	public static bool Lvup { get; private set; }		// レベルアップしたかどうか
	public static bool Hatch { get; private set; }		// ふかしたかどうか

	// プレイヤーレベル
	private int _playerLv = 1;

	// 経験値
	public int _playerExp
	{
		set { CalcExp( value ); }
		get { return _nowExp; }
	}

	// 表示中のプレイヤーのレベル
	private int _friendPlayerLv = 1;

	// 次のレベルまでの経験値
	private int _friendNextExp;

	// 現在の経験値
	private int _friendNowExp;

	// 開始時
	void Start ()
	{
		// 進捗ゲージを開始時に0で初期化
		_progressBar.SetProgress( 0 );
		//　自分だったら
		if ( CurrentPlayer.IsPlayer() )
		{
			// レベルと経験値更新
			NowLv();
		}
		else
		{
			// レベルと経験値更新
			NowLvWithCurrentPlayer();
		}
	}

	// 毎フレーム更新
	void Update ()
	{
		if ( CurrentPlayer.IsPlayer() )
		{
			// 経験値計算
			_playerExp = CalcPlayerLv.CalcNowExp( _playerLv );
			// When _playerLv is at least the length of the level table, totalExp is set to entry
			// _playerLv-1's nesExp.
			if ( DinosaurLib.DApiReceiverData.masterPlayerLvUpTotalExpeLists.Length <= _playerLv )
			{
				DinosaurLib.DApiReceiverData.playerData.totalExp = DinosaurLib.DApiReceiverData.masterPlayerLvUpTotalExpeLists[_playerLv - 1].nesExp;
			}
		}
	}

	/// <summary>
	/// デバッグモード切り替え
	/// </summary>
	protected void OnClick()
	{
		DebugPlayMode.DebugModeChange();
	}

	/// <summary>
	/// 現在のレベルを反映
	/// </summary>
	public void NowLv()
	{
		_playerLv = CalcPlayerLv.CalcLv();
		// If levelUpTime[1] is unset (binary 0) at level 2 or above, entries from index 2 are
		// shifted down one slot; the last two slots keep their values.
		if (DinosaurLib.DApiReceiverData.playerData.levelUpTime[1].ToBinary() == 0 && _playerLv >= 2)
		{
			for (int i = 1; i < DinosaurLib.DApiReceiverData.playerData.levelUpTime.Length - 2; i++)
			{
				DinosaurLib.DApiReceiverData.playerData.levelUpTime[i] = DinosaurLib.DApiReceiverData.playerData.levelUpTime[i + 1];
			}
            // レベルが40ならその日時を記録
            if (_playerLv == 40)
            {
                DinosaurLib.DApiReceiverData.playerData.levelUpTime[39] = DinoDateTime.GetDinosaurPstTime(false);
            }
		}
		_LvText.text = string.Format( "{0}", _playerLv );
		_nextExp = CalcPlayerLv.CalcNextExp(_playerLv);
		// -1 never equals real exp, so the next CalcExp always redraws.
		_nowExp = -1;
	}

	/// <summary>
	/// 経験値計算
	/// </summary>
	/// <param name="exp"></param>
	private void CalcExp( int exp )
	{
		// 値が前と変わらなかった時は更新処理しない.
		if ( exp == _nowExp )
			return;
		_nowExp = exp;

		// 次の必要経験値がない時は表示をリセット
		if ( _nextExp == -1 )
		{
			_progressBar.SetProgress( 0 );
			return;
		}

		// ゼロ除算を防ぐ
		if ( _nextExp == 0 )
			return;

		// 現在経験値と必要経験値の割合計算
		float per = (float)_nowExp / (float)_nextExp;
		// 合計経験値が必要経験値を超えた時
		if ( 1f <= per )
		{
			// levelUpTime[i-1] holds the time level i was reached. Every skipped level is stamped,
			// so going from shown level 3 to computed level 5 stamps indices 3 and 4.
			for ( int i = _playerLv + 1; i <= CalcPlayerLv.CalcLv(); ++i )
			{
				DinosaurLib.DApiReceiverData.playerData.levelUpTime[i-1] = DinoDateTime.GetDinosaurPstTime(false);
			}
			// ノーマルレベルアップ
            NowLv();
            Lvup = true;

			// 次の必要経験値がない時は表示をリセット
			if ( _nextExp == -1 )
			{
				_progressBar.SetProgress( 0 );
				return;
			}

			// レベルアップ後の割合を再計算
			per = (float)_nowExp / (float)_nextExp;
		} 

		// プログレスバー動かす
		_progressBar.SetProgress( per );

		// Truncated, so 0.999 shows as 99%.
		int per2 = (int)(per * 100f);
		// ラベルを変更
		_expercent.text = string.Format("{0}%",per2);
	}

	// レベルアップのダイアログを表示して
	public static void MakeLvUpDialog()
	{
		Lvup = false;

		// 生成
		MainGUI.GetMainGUI().SetLvUpDialog( CalcPlayerLv.CalcLv() );
	}

	public static void LvupEnd()
	{
		Lvup = false;
    }

    /// <summary>
    /// レベルアップするかどうか
    /// </summary>
    /// <param name="beforeExp">レベルアップする前の経験値</param>
    /// <param name="addExp">増える経験値</param>
    /// <returns>レベルアップするならtrue</returns>
    public static bool DecisionLvUp(int beforeExp, int addExp)
    {
        bool isLevelUp = false;

        // Returns true only when the level for addExp is strictly above the level for beforeExp.
        if (CalcPlayerLv.CalcLv(beforeExp) < CalcPlayerLv.CalcLv(addExp))
        {
            isLevelUp = true;
        }

        return isLevelUp;
    }

    /// <summary>
    /// レベルアップダイアログを表示するかどうかを必要な限り上書きするメソッド
    /// </summary>
    /// <param name="b">真偽値</param>
	public static void SetLvUp(bool b)
	{
		Lvup = b;
    }

	// レベルアップに関するその他の演出を行うべきかどうかを設定するメソッド
	public static void SetMainGUiOthreLvInfo(bool b)
	{
		mainGUiOthreLvInfo = b;
	}
	public static bool GetMainGUiOthreLvInfo()
	{
		return mainGUiOthreLvInfo;
	}

	// 孵化フラグを設定
	public static void SetHatch( bool b )
	{
		Hatch = b;
	}
	static bool mainGUiOthreLvInfo = false;

	/// <summary>
	/// 現在のレベルを反映(経験値は現在表示中のplayerDataに依存)
	/// </summary>
	public void NowLvWithCurrentPlayer()
	{
		_friendPlayerLv = CalcPlayerLv.CalcLv( CurrentPlayer.playerData.totalExp);
		// Pads to two digits, so 7 shows as 07; the own player's label is not padded.
		_LvText.text = string.Empty + string.Format("{0:d2}", _friendPlayerLv);
		_friendNextExp = CalcPlayerLv.CalcNextExp(_friendPlayerLv);
		_friendNowExp = -1;

		int nowExp = CalcPlayerLv.CalcNowExp( _friendPlayerLv, CurrentPlayer.playerData.totalExp );

		// 次の必要経験値がない時は表示をリセット
		if ( _friendNextExp <= 0 )
		{
			_progressBar.SetProgress( 0 );
			return;
		}
		float per = (float)nowExp / (float)_friendNextExp;
		_progressBar.SetProgress( per );

		int per2 = (int)(per * 100f);
		// ラベルを変更
		_expercent.text = string.Format("{0}%", per2);
	}
}
