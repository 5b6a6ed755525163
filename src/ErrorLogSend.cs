/*
 * Captures Unity log messages while the component is enabled. Log and assert messages are buffered
 * in a bounded queue, and warnings are dropped. On an error or exception, the buffered entries
 * plus the current one are packed newest-first into JSON and sent through a `DApiAccess`
 * coroutine, and the buffer is cleared. `Awake` adds the `DApiAccess` component that does the
 * sending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DinosaurLib;

public class ErrorLogSend : MonoBehaviour {
	/// <summary>
	/// 保持するログの数
	/// </summary>
	private const int LogMax = 20;

	/// <summary>
	/// APIのアクセスクラス
	/// </summary>
	private DApiAccess cAccess;

	public class ErrorLogInfo
	{
		public string condition{ get; set; }
		public string stackTrace{ get; set; }
		public string type{ get; set; }
	}

	[Serializable]
	public class ErrorLogData
	{
		public int logType{ get; set; }
		public List<ErrorLogInfo> logInfo{ get; set; }
	}

	/// <summary>
	/// 排他制御用のダミー変数
	/// </summary>
	private UnityEngine.Object thisLock = new UnityEngine.Object();

	/// <summary>
	/// 保持するログのキュー
	/// </summary>
	private Queue logQueue = new Queue();


	/// <summary>
	/// 初期化時
	/// </summary>
	private void Awake()
	{
		// アクセスクラスの接続
		cAccess = gameObject.AddComponent<DApiAccess>();
	}


	/// <summary>
	/// アクティブ時
	/// </summary>
	void OnEnable()
	{
		// `RegisterLogCallback` holds a single handler, so this replaces any handler registered
		// earlier, and `OnDisable` clears it with null.
		Application.RegisterLogCallback(HandleLog);
	}

	/// <summary>
	/// 非アクティブ時
	/// </summary>
	void OnDisable()
	{
		Application.RegisterLogCallback(null);
	}

	/// <summary>
	/// ログハンドリング
	/// </summary>
	/// <param name="condition">内容</param>
	/// <param name="stackTrace">スタックトレース</param>
	/// <param name="type">レベル</param>
	private void HandleLog (string condition, string stackTrace, LogType type)
	{
		// warning（パフォーマンス向上のため送らない）
		if(type == LogType.Warning)
		{
			// Warnings are neither sent nor buffered.
			return;
		}

		// 排他
		lock(thisLock)
		{
			// エラー or 致命的なエラー
			if(type == LogType.Error || type == LogType.Exception)
			{
				List<ErrorLogInfo> arLogInfo = new List<ErrorLogInfo>();
				ErrorLogData logData = new ErrorLogData ();

				logData.logType = (int)type;
				logData.logInfo = new List<ErrorLogInfo>();

				// キューの情報を格納する
				ErrorLogInfo logInfo = new ErrorLogInfo();

				// ログスタックを生成
				while(logQueue.Count > 0)
				{
					// Dequeuing yields the oldest entry first, so `arLogInfo` ends up in
					// chronological order with the current error last.
					logInfo = (ErrorLogInfo)logQueue.Dequeue();
					arLogInfo.Add(logInfo);
				}

				// キューの最後に挿入
				logInfo = new ErrorLogInfo();
				logInfo.condition = condition;
				logInfo.stackTrace = stackTrace;
				logInfo.type = type.ToString ();
				arLogInfo.Add(logInfo);

				// 新しい順に入れ替える
				for(int i = (arLogInfo.Count - 1); i >= 0; i--)
				{
					// The list is reversed so the triggering error comes first. Example: buffered
					// A and B followed by error E send [E, B, A].
					logData.logInfo.Add(arLogInfo[i]);
				}

				string jsonString = JsonMapper.ToJson(logData);

				// The coroutine runs on this component.
				StartCoroutine(cAccess.SetUnityErrorLog((int)type, jsonString));

				logQueue.Clear();
			}
			else
			{
				// 一定数を超えていたら
				if(logQueue.Count > LogMax)
				{
					// The size check runs before the enqueue and uses `>`, so the queue can hold
					// up to `LogMax + 1` (21) entries.
					logQueue.Dequeue();
				}

				// スタックに格納
				ErrorLogInfo logInfo = new ErrorLogInfo();
				logInfo.condition = condition;
				logInfo.stackTrace = stackTrace;
				logInfo.type = type.ToString ();
				logQueue.Enqueue(logInfo);
			}
		}
	}
}
