/*
 * Builds one guild chat row: it fills in the sender, role, message text and a relative "time ago"
 * label, then refreshes that label about every 30 frames from Update. When a positive offset is
 * given, a coroutine stretches the tap collider one frame later so it covers the laid-out row. A
 * tap passes the stored uid to the registered callback. Hiding swaps the background to a
 * near-transparent colour and showing restores the saved one.
 */
using UnityEngine;
using System.Collections;
using System;


/// <summary>
/// ギルドメッセージクラス
/// </summary>
public class GuildChatMessage : MonoBehaviour {
	//プレハブリソースパス
	public const string PB_OTHER_PATH = "Prefab/Guild/GuildChatMessageOther";
	public const string PB_OWN_PATH = "Prefab/Guild/GuildChatMessageOwn";

	[SerializeField]
	private UILabel _username;
	[SerializeField]
	private UILabel _type;
	[SerializeField]
	private UILabel _message;
	[SerializeField]
	private UILabel _time;
	[SerializeField]
	private UISprite _rootBg;
	[SerializeField]
	private BoxCollider _collider;

	private Color _originalCol;
	/// <summary>
	/// Near-zero alpha keeps the background present but effectively invisible while hidden.
	/// </summary>
	private Color _hideColor = new Color(1f, 1f, 1f, 0.003921569f);

	private Action<int> CallbackTap;
	private int _uid;

	/// <summary>
	/// Send time of the message; UpdateActTime measures elapsed time from here.
	/// </summary>
	private DateTime _actTime;
	private const int UpdateTiming = 30;	//更新タイミング
	/// <summary>
	/// Frames since the last label refresh, compared against UpdateTiming.
	/// </summary>
	private int updateCounter;



	#region メッセージ
	public enum MessageType
	{
		OTHER,
		OWN
	}

	public void Initialize(
		string message,
		string username = "", 
		string roleName = "",
		DateTime actTime = default(DateTime),
		MessageType messageType = MessageType.OTHER,
		float offset = 0f,
		float tableOffset = 0f
	)
	{
		_message.text = message;
		// Own messages show the localized "you" text, so the username argument is ignored for
		// them.
		_username.text = messageType == MessageType.OWN ? Localization.Get("GuildChatYou") : username;
		_type.text = roleName;
		_actTime = actTime;
		// Fills the time label at once so it is not blank until the first Update refresh.
		UpdateActTime();
		if (0f < offset){
			StartCoroutine( FixBoxCollider(offset, tableOffset) );
		}
	}


	/// <summary>
	/// 毎フレーム実行
	/// </summary>
	private void Update() {
		//経過時間Lable更新
		if (updateCounter >= UpdateTiming){
			// The counter reaches 30 only after 30 increments, then restarts from 1, so the label
			// refreshes about once every 30 frames.
			UpdateActTime();
			updateCounter = 0;
		}
		updateCounter++;
	}

	/// <summary>
	/// BoxCollider修正
	/// </summary>
	private IEnumerator FixBoxCollider(float offset, float tableOffset)
	{
		// Waits one frame before reading the collider size, then changes it.
		yield return null;
		Vector3 fixSize = _collider.size;
		// Grows the height by both offsets; e.g. 100 + (20 + 10) gives 130.
		fixSize.y = _collider.size.y + (offset + tableOffset);
		_collider.size = fixSize;

		Vector3 fixCenter = _collider.center;
		// Centre becomes minus half the new height (130 gives -65), so the box extends downward
		// from the pivot.
		fixCenter.y = (_collider.size.y / 2) * -1;
		_collider.center = fixCenter;
	}

	//非表示
	public void HideMessage()
	{
		// A second HideMessage without ShowMessage in between saves the hide colour, and
		// ShowMessage then cannot restore the original.
		_originalCol = _rootBg.color;
		_rootBg.color = _hideColor;
	}

	//表示
	public void ShowMessage()
	{
		_rootBg.color = _originalCol;
	}

	public void SetUid(int uid) { _uid = uid; }
	public void SetCallbackTap(Action<int> callbackTap) { CallbackTap = callbackTap; }
	#endregion


	#region 通信・UI
	private void ButtonMessageReceiver(string buttonName)
	{
		// Taps are ignored while a dialog is busy; SetUid and SetCallbackTap must run beforehand
		// for the tap to report anything.
		if (Dialog.BusyDialog()) return;
		SoundManager.PlaySE(global::SoundManager.SE_TYPE.OBJECT_SELECT);
		if (CallbackTap != null){
			CallbackTap(_uid);
		}
	}
	#endregion


	/// <summary>
	/// 経過時間文字更新
	/// </summary>
	private void UpdateActTime()
	{
		float passed = (float)(DinoDateTime.GetDinosaurPstTime(false) - _actTime).TotalSeconds;
		int[] time = DinosaurLib.Util.DivideTime(passed);
		string displayFormat = string.Empty;
		// Index 3 feeds the day format, 2 the hour format and 1 the minute format; when all three
		// are zero the label is left empty.
		if (time[3] > 0){
			displayFormat = string.Format(	Localization.Get("GuildRemainTimeFormatDay"), 
												time[3], 
												time[2] 
											);
		}
		else if (time[2] > 0){
			displayFormat = string.Format(	Localization.Get("GuildRemainTimeFormatHour"), 
												time[2], 
												time[1] 
											);
		}
		else if (time[1] > 0){
			displayFormat = string.Format(	Localization.Get("GuildRemainTimeFormatMin"), 
												time[1]
											);
		}
		else {
			displayFormat = string.Empty;
		}
		_time.text = displayFormat;
	}
}
