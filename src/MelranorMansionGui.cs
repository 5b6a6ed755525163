/*
 * Sets up the mansion screen and takes it down. Init hides the object passed in, creates the
 * semaphore, hides the loading overlay, starts the manager's item exchange view and requests
 * placement content. Close shows the loading overlay, shows that object again, destroys this
 * screen and unloads unused assets. Button names arrive through ButtonMessageReceiver, where only
 * close does anything.
 */
using UnityEngine;
using System.Collections;
using System.Threading;

public class MelranorMansionGui : MonoBehaviour {

    public const string PB_PATH = "Prefab/MelranorMansion/MelranorMansionGui";

	static Semaphore semaphore;


	private const string STATUS_PANEL_PATH = "Camera/StatusBg";

	public UISprite _bgBackGround;

	GameObject _rootObject;

	void Awake() {
		_bgBackGround.spriteName = DinosaurLib.Util.SetImageLanguage("BG_Sim_IEO_Background1");
	}

	public void Init(GameObject rootObj) {
		//スクリーンとUIのピクセル比率を一定に保つ
		CameraRevise.Revise (GetComponent<UIRoot>());

        // Created again on every Init with one free slot; the field is static, so a later screen
        // replaces the earlier instance.
        semaphore = new Semaphore(1, 1);
		_rootObject = rootObj;
		// The caller's root stays hidden while this screen is up, and Close shows it again.
		_rootObject.SetActive (false);

		StartCoroutine (DisableNowLoading ());
		SingletonMonoBehaviour<MelranorMansionManager>.Instance.ChangeItemStart ();
        // 卵交換画面用のタップジョイ
        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MelranorStoneChangeInfo);
	}

	public void ButtonMessageReceiver(string buttonName) {
		if (Dialog.BusyDialog()) {
			return;
		}

        DebugPlayMode.Log("ButtonMessageReceiver buttonName:" + buttonName);
		switch(buttonName) {
			case "close":
				StartCoroutine(Close());
				break;
		}
		
	}
	
	IEnumerator Close() {
		yield return StartCoroutine (NowLoading.EnableNowLoading (false, 0f));

		_rootObject.SetActive (true);
		Destroy(gameObject);

		// アセットバンドルを保持するレファレンスを削除する
		yield return new WaitForEndOfFrame();
		yield return Resources.UnloadUnusedAssets();
	}

	public IEnumerator DisableNowLoading() {
		yield return StartCoroutine(NowLoading.DisableNowLoading());
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}
}
