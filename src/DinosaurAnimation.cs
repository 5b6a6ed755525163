/*
 * Drives a creature sprite through a random chain of motions: Initalize sets a roaming motion, and
 * each time a motion finishes, the sprite's finish callback picks the next one by weighted chance.
 * SetMotionData looks up the frame range for this creature and motion in the master data and
 * restarts playback. It forces a sleeping motion when the local clock falls outside the creature's
 * waking window. Playback, this component and the collider switch off when the renderer leaves
 * view and back on when it enters.
 */
using UnityEngine;
using System;
using DinosaurLib;

/// <summary>
/// カイの演出用のスクリプト.
/// </summary>
[RequireComponent(typeof(SsSprite))]
public class DinosaurAnimation : MonoBehaviour {

	[SerializeField]
	private SsSprite _dinosaur;//! あいーいめーしよん用SSSPRITE.

	private int _dinosaurId;//! カイID
	public bool move;//! 移動データかどうか.

	private BoxCollider _collider;

	private int _attributeId;
	//! 移動モーションを選択する確率
	private const int MOVE_PERCENT = 40;
	//! 待機モーションを選択する確率.
	private const int STAY_PERCENT = 40;
	//! カイ固有モーションを選択する確率.
	private const int PECULIAR_PERCENT = 20;

	//! 起きている時間帯(Sunは6時から18時を指す).
	private TimeSpan WAKE_START_TIME_SUN = new TimeSpan(6, 0, 0);
	private TimeSpan WAKE_END_TIME_SUN = new TimeSpan(18, 0, 0);
	private TimeSpan WAKE_START_TIME_MOON = new TimeSpan(18, 0, 0);
	private TimeSpan WAKE_END_TIME_MOON = new TimeSpan(6, 0, 0);


	// Use this for initialization
	void Start () {}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="dinosaurID">Dinosaur identifier.</param>
	public void Initalize(int dinosaurID){
		_dinosaurId = dinosaurID;

		//SSSPRITE用が存在しているので呼ぶ
		_dinosaur = gameObject.GetComponent<SsSprite>();
		_collider = gameObject.GetComponent<BoxCollider>();
		Dinosaur dinosaur = gameObject.GetComponent<Dinosaur>();
		if (dinosaur != null) {
			_attributeId = dinosaur.cMaster.dinosaurAttributeId;
		}
		//初期値は散策に セット
		SetMotionData(EnumMotionDinosaur.SimHabiMove);
		// Starts paused; playback resumes only once the renderer reports that it is visible.
		SetAnimPlay(false);
	}


	void OnBecameInvisible() {
		SetAnimPlay(false);
	}

	void OnBecameVisible() {
		SetAnimPlay(true);
	}

	void SetAnimPlay(bool isPlay) {
		//画面内に存在しているかどうかを判断
		//映っている場合アニメーション再生
		//再生
		if (_dinosaur != null) {
			if (isPlay) {
				_dinosaur.Play ();
			} else {
				_dinosaur.Pause ();
			}
			this.enabled = isPlay;
			_dinosaur.enabled = isPlay;

			if (_collider != null) {
				_collider.enabled = isPlay;
			}
		}
	}
	/// <summary>
	/// アニメーション再生終了時に呼ばれる.
	/// </summary>
	/// <param name="sprite">_dinosaurのSSSprite</param>
	void FA(SsSprite sprite) {
		//確率でランダムに再生
		int randomData = UnityEngine.Random.Range(1, 100);
		EnumMotionDinosaur number;
		// Values run from 1 to 99: 1–39 roam, 40–79 wait and 80–99 play the creature's own motion,
		// so the weights are 39, 40 and 20 out of 99.
		if (randomData < MOVE_PERCENT) {
			number = EnumMotionDinosaur.SimHabiMove;
		} else if (randomData < MOVE_PERCENT + STAY_PERCENT) {
			number = EnumMotionDinosaur.SimHabiWait;
		} else {
			number = EnumMotionDinosaur.SimHabiChara;

		}
		SetMotionData(number);
	}
	/// <summary>
	/// モーションの設定を行う.
	/// </summary>
	public void SetMotionData(EnumMotionDinosaur number)
	{
		if (IsSleeping()) {
			//寝ている時間帯の場合モーションを固定
			number = EnumMotionDinosaur.Sleeping;
			_dinosaur.PlayCount = 1;
			this.move = false;
		} else {
			// 再生モーション設定
			switch (number)
			{
			case EnumMotionDinosaur.SimHabiMove:
				// Integer Range excludes the upper bound, so roaming repeats 3 to 5 times and
				// waiting, below, repeats 1 or 2 times.
				_dinosaur.PlayCount = UnityEngine.Random.Range (3, 6);
				this.move = true;
				break;
			case EnumMotionDinosaur.SimHabiWait:
				_dinosaur.PlayCount = UnityEngine.Random.Range (1, 3);
				this.move = false;
				break;
			case EnumMotionDinosaur.SimHabiChara:
				_dinosaur.PlayCount = 1;
				this.move = false;
				break;
			default:
				DebugPlayMode.LogError("motionError");
				break;
			}
		}
		// アニメーションイベントリセット
		_dinosaur.AnimFrame = 0;
		// 開始、終了フレーム
		_dinosaur._startAnimeFrame = DApiReceiverData.dinosaurMasters[_dinosaurId - 1].motion.startFlame[(int)number];
		_dinosaur._endAnimeFrame = DApiReceiverData.dinosaurMasters[_dinosaurId - 1].motion.endFlame[(int)number];

		//SSSPRITEで管理している終了フラグのリセットを行いその後アニメーション再生
		_dinosaur.ResetAnimationStatus();
		_dinosaur.Play ();
		//アニメーション終了イベント作成
		_dinosaur.AnimationFinished = FA;
	}
	/// <summary>
	/// 寝ているかどうかの判定.
	/// </summary>
	/// <returns><c>true</c>, if sleeping was ised, <c>false</c> otherwise.</returns>
	bool IsSleeping()
	{
		bool result = false;

		// Only attributes 16 and 17 ever sleep: 16 is awake 6:00–18:00 and 17 is awake 18:00–6:00.
		if (_attributeId == 16) {
			result = !TimeBetween(DateTime.Now, WAKE_START_TIME_SUN, WAKE_END_TIME_SUN);
		} else if (_attributeId == 17) {
			result = !TimeBetween(DateTime.Now, WAKE_START_TIME_MOON, WAKE_END_TIME_MOON);
		}

		return result;
	}
	/// <summary>
	/// 受け取った時間が夜か昼か判定.
	/// </summary>
	/// <returns><c>true</c>, if between was timed, <c>false</c> otherwise.</returns>
	/// <param name="dateTime">Date time.</param>
	/// <param name="startTime">Start time.</param>
	/// <param name="endTime">End time.</param>
	bool TimeBetween(DateTime dateTime, TimeSpan startTime, TimeSpan endTime)
	{
		TimeSpan currentTime = dateTime.TimeOfDay;
		
		// When start is not before end, the window wraps past midnight: for 18:00–6:00 at 03:00,
		// the time is not strictly between 6:00 and 18:00, so it counts as inside. Both bounds are
		// inclusive, so 6:00 and 18:00 fall in both windows.
		if(startTime < endTime)
		{
			return startTime <= currentTime && currentTime <= endTime;
		}
		else
		{
			return !(endTime < currentTime && currentTime < startTime);
		}
	}
}
