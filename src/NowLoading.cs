/*
 * Fades a full-screen loading overlay in and out through static coroutines that act on the single
 * instance registered in Start, so Start must run before any of them. Each enabling coroutine
 * turns on the overlay camera and collider and calls ActionManager.Start. Each disabling coroutine
 * turns them off and calls ActionManager.Finish. The dragon variants cap the background alpha
 * below full, and SetLoadingDragon toggles the character and text without fading.
 */
using UnityEngine;
using System.Collections;

public class NowLoading : MonoBehaviour {

	public static NowLoading nowLoading;

	public const string NOW_LOADING_PATH = "Prefab/MainPage/NowLoading";

	public const string NOW_INIT_LOADING_PATH = "Prefab/MainPage/InitNowLoading";

	public static Camera nowLoadingCamera;

	private static Collider nowLoadingCollider;

	public UISprite bg;

	public UISprite circle;
	/// <summary>
	/// Alpha ceiling for the dragon fade-in and starting alpha for the dragon fade-out.
	/// </summary>
	private const float FEADA_ALPHA = 0.674509803921569f;

	[SerializeField]
	private UILabel loadingText;

	public SsSprite chara;

	public float feedSpeed = 0.7f;
	// Use this for initialization
	void Start () {
		//カメラ取得
		nowLoading = this;
		nowLoadingCamera = nowLoading.GetComponentInChildren<Camera>();
		nowLoadingCollider = nowLoading.GetComponentInChildren<Collider>();
		nowLoadingCamera.enabled = false;
		nowLoadingCollider.enabled = false;
		nowLoading.bg.color = new Color(1f, 1f, 1f, 0);
		nowLoading.chara.gameObject.SetActive(false);
		nowLoading.loadingText.enabled = false;
	}

	public static IEnumerator EnableNowLoadingDragonAnimation(){
		ActionManager.Start();
		nowLoadingCamera.enabled = true;
		nowLoadingCollider.enabled = true;
		Color col = new Color (1,1,1,0);
		float pi=0;
		while (pi < Mathf.PI/2) {
			// The phase advances by PI/feedSpeed per second, so reaching PI/2 takes feedSpeed/2
			// seconds, which is 0.35 s with 0.7.
			pi+=Mathf.PI/nowLoading.feedSpeed * Time.deltaTime;
			float sin = Mathf.Sin (pi);
			col.a = sin;
			// Breaks before assigning, so the background keeps the last alpha that was below the
			// cap.
			if (col.a > FEADA_ALPHA) {
				break;
			}
			nowLoading.bg.color = col;
			// A bool is not a wait instruction, so each step simply resumes on the next frame.
			yield return pi >= Mathf.PI/2;
		}
	}

	public static IEnumerator DisableNowLoadingDragonAnimation(){
		UISprite [] sprite = nowLoading.GetComponentsInChildren<UISprite> ();

		Color col = new Color (1,1,1,FEADA_ALPHA);
		float pi = 0;
		// Alpha follows cos scaled by the cap, falling from the cap toward 0 as the phase
		// goes on to PI/2.
		while (pi < Mathf.PI/2) {
			pi+=Mathf.PI/nowLoading.feedSpeed * Time.deltaTime;
			col.a = FEADA_ALPHA * Mathf.Cos (pi);
			nowLoading.bg.color = col;
			yield return pi >= Mathf.PI/2;
		}
		nowLoadingCamera.enabled = false;
		nowLoadingCollider.enabled = false;
		ActionManager.Finish();
	}
	/// <summary>
	/// 画面遷移時ローディング有効にする.
	/// </summary>
	public static IEnumerator EnableNowLoading(bool tips = false , float speed = 0){
		// Zero means feedSpeed, so a duration of zero cannot be requested.
		if (speed == 0) {
			speed = nowLoading.feedSpeed;
		}
		// With tips true, the character and loading text are hidden, leaving only the fading
		// background.
		if (tips== false) {
			nowLoading.chara.gameObject.SetActive(true);
			nowLoading.loadingText.enabled = true;
		} else {
			nowLoading.chara.gameObject.SetActive(false);
			nowLoading.loadingText.enabled = false;
		}
		ActionManager.Start();
		nowLoadingCamera.enabled =true;
		nowLoadingCollider.enabled = true;
		UISprite [] sprite = nowLoading.GetComponentsInChildren<UISprite> ();
		float pi=0;
		Color col = new Color (1,1,1,0);
		while (pi < Mathf.PI/2) {
			pi+=Mathf.PI/speed * Time.deltaTime;
			float sin = Mathf.Sin (pi);
			col.a = sin;
			nowLoading.bg.color = col;
			yield return pi >= Mathf.PI/2;
		}
	}
	/// <summary>
	/// 画面遷移時ローディング無効にする.
	/// </summary>
	public static IEnumerator DisableNowLoading(float speed = 0){
		UISprite [] sprite = nowLoading.GetComponentsInChildren<UISprite> ();
		if (speed == 0) {
			speed = nowLoading.feedSpeed;
		}
		// Starts the phase at PI/2, so sin falls from 1 to 0 over speed/2 seconds, mirroring
		// EnableNowLoading.
		float pi=Mathf.PI/2;
		Color col = new Color (1,1,1,1);
		while (pi < Mathf.PI) {
			pi+=Mathf.PI/ speed * Time.deltaTime;
			float sin = Mathf.Sin (pi);
			col.a=sin;
			nowLoading.bg.color = col;
			yield return pi >= Mathf.PI;
		}

		nowLoadingCamera.enabled =false;
		nowLoadingCollider.enabled = false;
		ActionManager.Finish();
	}

	public static void SetLoadingDragon(bool enable , bool isCollider = false){
		if (enable) {
			nowLoadingCamera.enabled = true;
			nowLoading.chara.gameObject.SetActive(true);
			nowLoading.loadingText.enabled = true;

			// Without isCollider, the background colour and the collider keep their current state
			// in both branches.
			if(isCollider){
				// Color32 alpha 1 of 255 gives about 0.004, so the background stays nearly
				// transparent while the collider is on.
				Color col  = new Color32 (255, 255, 255, 1);
				nowLoading.bg.color = col;
				nowLoadingCollider.enabled = true;
			}
		} else {
			nowLoading.chara.gameObject.SetActive(false);
			nowLoading.loadingText.enabled = false;
			nowLoadingCamera.enabled =false;
			if (isCollider) {
				Color col = new Color32 (255, 255, 255, 0);
				nowLoading.bg.color = col;
				nowLoadingCollider.enabled = false;
			}
		}
	}
}
