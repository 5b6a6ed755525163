/*
 * Holds static debug settings and logging entry points; the logging methods have empty bodies, so
 * messages passed to them are dropped, and any scene object carrying this component destroys its
 * own GameObject as soon as it awakes.
 */
using UnityEngine;

public class DebugPlayMode : MonoBehaviour {
	public static string _behaviorLog = string.Empty;			// デバッグ用ログ格納領域
	public static string ArenaEnemyUserId = string.Empty;		// デバッグ専用敵UserID 

	public static DebugPlayMode instance;

	public static bool gameInfoShow = true;

	public static bool enterKeyEnabled = true;

	public const bool BattleAttackTimesShow = true;			// バトル内で『アタック』を表示するかどうか trueで表示する

	private float widthOfButton = 0;
	private float heightOfButton = 0;
	//アライン左
	private float alignLeft = 0;
	//アライン上
	private float alignTop = 0;

	private int totalCommand = 0;

	private float gameInfoTime = 0;

	private string gameInfo = "dummy";

	public static void Log(object message){
	}

	public static void LogWarning(object message){
	}

	public static void LogError(object message){
	}

	public static void BehaviorLog( object message ){
		
	}
	// デバッグルームインスタンス存在判定
	public static bool IsDebugMode()
	{
		var flg = false;
		if( instance != null )
		{
			flg = true;
		}
		return flg;
	}

	public static void DebugModeChange()
	{
		if( instance != null )
		{
		}
	}

	private void Awake()
	{
		// Awake runs before Start, so the GameObject is removed before any per-frame work can
		// happen.
		Destroy(gameObject);
	}
}
