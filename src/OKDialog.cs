/*
 * Generic one-button dialog showing an icon, a title and a message, with an optional fireworks
 * effect and a mode that quits the app. Initalize sets the content and camera and, when fireworks
 * is true, starts the particle coroutine. ApplicationQuitinit sets the applicationQuit flag, which
 * both OnApplicationPause and CloseDialog read so that they call Application.Quit instead of
 * closing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///<summary>
///OKボタンのダイアログ。
///</summary>
public class OKDialog : Dialog {

	//アニメーションの位置
	static Vector3[] PARTICLE_POSITION = {
		new Vector3(235f,-90f,-100f),
		new Vector3(-120f,200f,-100f),
		new Vector3(306f,116f,-100f)
	};
	
	//サブタイトルテキスト
	[SerializeField]
	private UILabel		_title;
	//メインテキスト
	[SerializeField]
	private UILabel		_word;
	//アイコン
	[SerializeField]
	private UISprite	_icon;

	//ダイアログのアイコンの種類
	public enum ICON_TYPE{
		/// <summary>
		/// These values index ICON_NAME, so SORRY maps to its first entry; a new value needs a
		/// matching entry in the same position.
		/// </summary>
		SORRY,
		EXCLAMATION,
		GIFT,
	}

	//プライベート変数
	private bool applicationQuit;
		
	//定数配列
	private readonly string[] ICON_NAME = {
		"icon_dlg_sorry",
		"icon_dlg_exclamation",
		"icon_dlg_gift"
	};
	
	/// <summary>
	/// OKダイアログを初期化します
	/// </summary>
	public void Initalize(ICON_TYPE iconType, string title, string word,Page_Kind pageType, bool fireworks = false) {
		//フレニーのアイコン
		_icon.spriteName = ICON_NAME[(int)iconType];

		//画像のサイズ調整
		_icon.MakePixelPerfect ();

		//テキストの設定
		_title.text = title;
		_word.text = word;

		//カメラの設定
		SetAnchorCamera (pageType);
		
		if (fireworks) {
			StartCoroutine (EmitLevelUpParticle ());
		}
	}

	/// <summary>
	/// アプリ終了用OKボタンダイアログを起動。
	/// </summary>
	/// <param name="title">メッセージのタイトル.</param>
	/// <param name="word">OKダイアログのメッセージ.</param>
	public void ApplicationQuitinit(string title, string word) {
		applicationQuit = true;
		
		//フレニーのアイコン
		_icon.spriteName = ICON_NAME[1];
		
		//画像のサイズ調整
		_icon.MakePixelPerfect ();
		
		//テキストの設定
		_title.text = title;
		_word.text = word;
		
		//カメラの設定
		SetAnchorCamera (Page_Kind.MAIN);
	}
	
	/// <summary>
	/// Runs on both pause and resume because isPause is not checked, so in quit mode either event
	/// ends the app.
	/// </summary>
	private void OnApplicationPause(bool isPause) {
		if (applicationQuit) {
			Application.Quit();
		}
	}
	
	/// <summary>
	/// パーティクルの起動
	/// </summary>
	private IEnumerator EmitLevelUpParticle () {
		SoundManager.PlaySE (SoundManager.SE_TYPE.LEVEL_UP);
		List<GameObject> effectList = new List<GameObject> ();
		GameObject effect = Resources.Load ("Prefab/Particle/LevelUpEffect") as GameObject;
		// Spawns one effect per entry in PARTICLE_POSITION (three here) under _anchor with unit
		// scale, before any of them emit.
		foreach (Vector3 pos in PARTICLE_POSITION) {
			GameObject tmpObj = (GameObject)Instantiate (effect);
			tmpObj.transform.parent = _anchor.transform;
			tmpObj.transform.localScale = Vector3.one;
			tmpObj.transform.localPosition = pos;
			effectList.Add (tmpObj);
		}
		
		foreach (GameObject emitObj in effectList) {
			foreach (ParticleEmitter particle in emitObj.GetComponentsInChildren<ParticleEmitter> ()) {
				particle.Emit ();
			}
			// Waiting after each object staggers the bursts by half a second, so the third fires
			// about one second after the first.
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	private void CloseDialog () {
		if (applicationQuit) {
			Application.Quit();
		} else {
			this.CloseDialog(true, true);
		}
	}
}
