/*
 * Keeps a server-based game clock. Awake asks DApiAccess for the UTC time, and
 * ReceiverDinosaurApiPstTime stores the reply in the static pstTime and zeroes deltaTimeCnt.
 * Update then keeps adding unscaled frame time, so GetDinosaurPstTime returns the server time plus
 * the time elapsed since the reply. All clock state is static, so the static helpers work without
 * an instance, and every instance shares the same values. getFlag turns true only after a
 * successful reply and goes false again on pause; a separate coroutine turns scaled play time into
 * whole-second NUM_TOTAL_PLAYTIME goal reports every 15 seconds.
 */
using UnityEngine;
using System.Collections;

using DinosaurLib;
using System;
public class DinoDateTime : MonoBehaviour
{
	// ==============================================================
	// 定数
	// ==============================================================
	/// <summary>本日の初期値</summary>
	public const int DEFAULT_YEAR = 2000;
	public const long NANO = 10000000L;
	/// <summary>1日の秒数</summary>
	public static readonly int OneDaySec = 86400;
	
	// ==============================================================
	// privateフィールド
	// ==============================================================

	/// <summary>PST</summary>
	static DateTime	pstTime;

	/// <summary>DApiAccess</summary>
	DinosaurLib.DApiAccess	dApiAct;

	/// <summary>PST補完</summary>
	static float 	deltaTimeCnt;
	static float	debugAddTimeCnt;
	static float	totalTime;
	int		retryCnt;
	
	// ==============================================================
	// 初期化関連処理
	// ==============================================================
	/// <summary>コンストラクタ</summary>
	public DinoDateTime()
	{
		// A year of DEFAULT_YEAR marks that no server time has arrived yet. Because pstTime is
		// static, creating another instance resets it for every user of the clock.
		pstTime	= new DateTime(DEFAULT_YEAR, 1,1);
		retryCnt	= 0;
	}


	// ==============================================================
	// プロパティ
	// ==============================================================
	public	static	bool	getFlag{get;private set;}


	// ==============================================================
	// イベントハンドラ MonoBehaviour関連
	// ==============================================================
	/// <summary>初期化</summary>
	void Awake()
	{	
		getFlag	= false;
		
		string msg	= string.Format("Awake Time.deltaTime{0}",Time.deltaTime);
		DebugPlayMode.Log(msg);
		// SetSendMsg is given the name of ReceiverDinosaurApiPstTime below, which handles each
		// reply, so the string and the method name must stay in step.
		dApiAct	= gameObject.AddComponent<DinosaurLib.DApiAccess>();
		dApiAct.SetSendMsg(gameObject,"ReceiverDinosaurApiPstTime");
		StartCoroutine(dApiAct.GetUtcDateTime());
	}

	/// <summary>フォーカス</summary>
	void OnApplicationPause(bool pause)
	{		
		// On resume the time is requested again. On pause getFlag is cleared, so callers can tell
		// the stored time may be stale until a new reply arrives.
		if(false == pause)
		{
			if(dApiAct!=null)
			{
				StartCoroutine(dApiAct.GetUtcDateTime());
			}
		}
		else
		{
			getFlag	= false;
		}
		string msg	= string.Format("DinoDateTime OnApplicationPause pause[{0}] datetime[{1}]",pause,pstTime);
		DebugPlayMode.Log(msg);
	}
	
	// ==============================================================
	public	static	void	SetDebugAddTimeCnt(float ftime)
	{
		debugAddTimeCnt	= ftime;
		
		// In production the debug offset is forced back to 0, whatever value was passed.
		if(Setting.IsProd())
		{
			debugAddTimeCnt	= 0f;
		}
	}

	// ==============================================================
	/// <summary>Pst時間取得</summary>
	public static DateTime GetDinosaurPstTime(bool millisecondDelete = false)
	{
		// Until a successful reply replaces the placeholder, the raw placeholder is returned
		// without any elapsed offset.
		if(pstTime.Year == DEFAULT_YEAR)
		{
			return	pstTime;
		}
		
		// Example: pstTime 10:00:00.000, deltaTimeCnt 2.75 and debugAddTimeCnt 0 give
		// 10:00:02.750. With millisecondDelete the rebuilt DateTime is 10:00:02.
		float	addSec	= deltaTimeCnt + debugAddTimeCnt;
		DateTime	arTime	= pstTime.AddSeconds(addSec);
		if(millisecondDelete)
		{
			arTime	= new DateTime(arTime.Year,arTime.Month,arTime.Day,arTime.Hour,arTime.Minute,arTime.Second,0);
		}
		return	arTime;
	}


	// ==============================================================
	/// <summary>日付が変わっているか判定</summary>
	public static bool DayChange(DateTime latestTime, DateTime oldTime)
	{
		// Only the calendar dates are compared, so 23:59 and 00:01 on the next day count as a
		// change, while 00:01 and 23:59 on the same day do not. Any nonzero day difference counts,
		// so the order of the arguments does not matter.
		DateTime today = new DateTime(latestTime.Year, latestTime.Month, latestTime.Day);
		DateTime old = new DateTime(oldTime.Year, oldTime.Month, oldTime.Day);

		if((today - old).Days != 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>コールバック関数</summary>
	void ReceiverDinosaurApiPstTime(DApiAccessResult p)
	{
		string msg	= string.Format("ReceiverDinosaurApiPstTime code:{0} msg:{1} utcTime:{2}",p.code,p.msg,GetDinosaurPstTime());
		DebugPlayMode.Log(msg);
		
		if(p.code == DApiAccessResult.EnumResult.RECEV_OK)
		{
			pstTime	= (DateTime)(p.apiObjData);
			// Restarting the elapsed count here makes GetDinosaurPstTime measure from the moment
			// the new server time arrived.
			deltaTimeCnt	= 0f;

			getFlag	= true;
		}
		else
		{
			// Another request is sent while fewer than three failures have been counted. retryCnt
			// keeps counting across all requests made by this component.
			if(retryCnt < 3)
			{
				msg	= string.Format("ReceiverDinosaurApiPstTime retryCnt:{0}",retryCnt);
				StartCoroutine(dApiAct.GetUtcDateTime());
			}
			else
			{
				msg	= string.Format("ReceiverDinosaurApiPstTime faild");
			}
			DebugPlayMode.Log(msg);

			retryCnt++;
		}
	}

	public	static	float	GetDeltaRestartTime()
	{
		// A default DateTime gives 0 from ToBinary, so an unset lastPlayTime is reported as not
		// found and 0 is returned. Example: a last play time of 09:00:00 and a current time of
		// 09:10:30 return 630 seconds.
		if(DApiReceiverData.playerData.lastPlayTime.ToBinary() != 0)
		{
			float	restartTotalTime	= (float)(GetDinosaurPstTime() - DApiReceiverData.playerData.lastPlayTime).TotalSeconds;
			DebugPlayMode.LogWarning("restartTotalTime="+restartTotalTime);
			
			return	restartTotalTime;
		}
		else
		{
			DebugPlayMode.LogWarning("restartTotalTime Not Found");
			return	0f;
		}
	}

	public	static	void	SetLastPlayTime()
	{
		// Records the current server-based time, which GetDeltaRestartTime later subtracts from.
		DApiReceiverData.playerData.lastPlayTime	= GetDinosaurPstTime();
		DebugPlayMode.LogWarning("SetLastPlayTime date:"+DApiReceiverData.playerData.lastPlayTime);
	}


	
	void	Update()
	{
		// Time.unscaledDeltaTime ignores Time.timeScale, so slowing or pausing game time does not
		// slow this clock.
		deltaTimeCnt	+= Time.unscaledDeltaTime * 1.0f;
		
		// Unlike deltaTimeCnt, this uses the scaled Time.deltaTime, so counted play time follows
		// Time.timeScale.
		totalTime	+= Time.deltaTime;
	}

	public	void StartCheckGoal()
	{
		StartCoroutine(CheckTimeGoal());
	}

	public	static IEnumerator CheckTimeGoal()
	{
		while(true)
		{
			// Every 15 seconds the whole seconds are reported and only the fraction is kept. For
			// example, a totalTime of 15.7 reports 15 and leaves 0.7. A total of 1 or less waits
			// for a later pass.
			yield return new WaitForSeconds(15);
			
			if(totalTime > 1)
			{
				GoalsDirector.GOAL_TYPE	eType			= GoalsDirector.GOAL_TYPE.NUM_TOTAL_PLAYTIME;
				long	freeAddVal						= (int)totalTime;
				GoalsDirector.CheckGoal(eType, 0, freeAddVal, false, true);

				totalTime	-= (int)totalTime;
			}
		}
	}
	
	void OnDestroy()
	{
		print("Script was destroyed");
	}
}
