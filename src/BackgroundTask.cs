/*
 * Runs a chain of server requests in the background and reports one result through
 * GeneralServerDataEnd. GeneralServerData saves player data first; GoalBreedServerData starts
 * directly at the goal request. Each successful step starts the next: player data, then goal
 * quests, then rarity data, and then the callback fires with true. Any failing step fires it with
 * false. Replies come back through receiver methods named by string in SetSendMsg, so those method
 * names must not change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using CielaSpike;

public class BackgroundTask : MonoBehaviour {

	//継承時に使用
	public static BackgroundTask backgroundTaskManager;
	/// <summary>
	/// Fired once per chain, with true after rarity data succeeds or false on the first failing
	/// step. It is skipped when there are no subscribers.
	/// </summary>
	public static System.Action<bool> GeneralServerDataEnd;

	void Start () {
		// Both static entry points return without doing anything until this Start has run.
		backgroundTaskManager = this.gameObject.GetComponent<BackgroundTask> ();
	}

	/// <summary>
	/// プレイヤー情報取得
	/// </summary>
	public static void GeneralServerData()
	{
		if (backgroundTaskManager == null) {
			return;
		}
		// The handler subscribes here and unsubscribes itself on arrival, so each request triggers
		// it once. Two calls before a reply would subscribe it twice.
		AccountManager.sendTransactionEvent += backgroundTaskManager.RecieveSendTransactionData;
		AccountManager.SendPlayerData (null, AccountManager.PlayerDataSaveMode.Normal);
	}
	/// <summary>
	/// 目指せ!複数匹、目標クエスト情報取得
	/// </summary>
	public static void GoalBreedServerData()
	{
		if (backgroundTaskManager == null) {
			return;
		}
		// Skips the player-data save and goes straight to the goal request.
		backgroundTaskManager.StartCoroutine (backgroundTaskManager.GetUserMasterGoal ());
	}
	/// <summary>
	/// プレイヤー情報受取
	/// </summary>
	void RecieveSendTransactionData(DApiAccessResult result)
	{
		AccountManager.sendTransactionEvent -= backgroundTaskManager.RecieveSendTransactionData;

		if(result.code == DApiAccessResult.EnumResult.RECEV_OK)
		{
			StartCoroutine (GetUserMasterGoal ());	
		}
		else
		{
			//エラー
			DataReceiverError ();
		}
	}
	/// <summary>
	/// 目指せ!複数匹、目標クエスト情報取得（要求）
	/// </summary>
	IEnumerator GetUserMasterGoal()
	{
		// The DApiAccess component is reused if present and added once otherwise.
		DApiAccess cApiAccess = gameObject.GetComponent<DApiAccess>();
		if( cApiAccess == null )
		{
			cApiAccess = gameObject.AddComponent<DApiAccess>();
		}
		cApiAccess.SetSendMsg(gameObject,"MGoalDataReceiver"); 
		// Sends the saved player ID from PlayerPrefs, the cleared area and the level computed from
		// total experience, so playerData must already be loaded.
		yield return this.StartCoroutineAsync(cApiAccess.GetUserMasterGoal(PlayerPrefs.GetInt("SAVE_PLAYER_ID"),DApiReceiverData.playerData.clearAreaId,CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp))) ;
	}
	/// <summary>
	/// 目指せ!複数匹、目標クエスト情報受取
	/// </summary>
	void MGoalDataReceiver(DApiAccessResult result)
	{
		Debug.Log ("BackgroundTask result:" + result.ToString ());	
		if(result.code == DApiAccessResult.EnumResult.RECEV_OK)
		{
			// StartCoroutine runs up to the first yield at once, so the rarity request is issued
			// before the goal info is appended and the goal list refreshed.
			StartCoroutine (GetMasterBreed ());
			//目指せ!複数匹、目標クエスト情報をプレイヤーステータス情報にAppendする
			DinoDataInit.AppendPlayerGoalInfos();
			GoalsDirector.SetActiveGoalList ();
		}
		else
		{
			//エラー
			DataReceiverError ();
		}
	}
	/// <summary>
	/// レアリティ配分取得（要求）
	/// </summary>
	IEnumerator GetMasterBreed()
	{
		DApiAccess cApiAccess = gameObject.GetComponent<DApiAccess>();
		if( cApiAccess == null )
		{
			cApiAccess = gameObject.AddComponent<DApiAccess>();
		}
		cApiAccess.SetSendMsg(gameObject,"MasterBreedDataReceiver");
		DebugPlayMode.Log ("[MasterBreed]BackgroundTask.GetMasterBreedにてGetMasterBreed呼出");
		yield return this.StartCoroutineAsync(cApiAccess.GetMasterBreed(DApiReceiverData.playerData.clearAreaId,CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp))) ;
	}
	/// <summary>
	/// レアリティ配分受取
	/// </summary>
	void MasterBreedDataReceiver(DApiAccessResult result)
	{
		// Success here is the end of the chain; only this branch reports true.
		if(result.code == DApiAccessResult.EnumResult.RECEV_OK)
		{
			if( GeneralServerDataEnd != null)
			{
				GeneralServerDataEnd(true);
			}
		}
		else
		{
			//エラー
			DataReceiverError ();
		}
	}

	/// <summary>
	/// エラー
	/// </summary>
	void DataReceiverError()
	{
		if( GeneralServerDataEnd != null)
		{
			GeneralServerDataEnd(false);
		}
	}
}
