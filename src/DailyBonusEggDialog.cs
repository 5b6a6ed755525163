/*
 * Celebrates a daily-bonus egg: Initialize stores the egg id and the callback, lifts the firework
 * above the panel, starts the firework animation, plays a sound, and fills in the egg sprite and a
 * message with the egg's name and the ordinal day. The OK button runs the callback and then closes
 * the dialog.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;

public class DailyBonusEggDialog : Dialog {
	public const string PREFAB_PATH = "Prefab/Dialog/DailyBonusEggDialog";
    public SsSprite firework;
    public Animator animator;
	[SerializeField] private UILabel _info;
	[SerializeField] private UISprite _bonusEgg;
	
	//受け取る卵のID
	private int _eggId;
	
	//OKボタン押下時の処理
	private System.Action _callback;
	
	//起動時に最初に呼ばれる
	public void Initialize(int eggId, System.Action callback, int days){
		_eggId = eggId;
		_callback = callback;
		SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);
		
		ChangeRenderQueue script = firework.gameObject.GetComponent<ChangeRenderQueue>();
		int renderQueue = gameObject.GetComponent<UIPanel>().startingRenderQueue;
		// Sets the firework's render queue 15 above the panel's starting queue.
		renderQueue += 15;
		script.ChangeQueue(renderQueue);
		
		//アニメーション呼び出し
		StartCoroutine(StartAnimation());
		//効果音
        SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);
		
		//卵の名前を取る
		var eggName = Dinosaur.GetMasterData(_eggId).name;
		_info.text = string.Format(Localization.Get("DailyBonusDialogEggInfo"), eggName, Util.OrdinalNumber(days));
		
		//卵の画像
		_bonusEgg.spriteName = Dinosaur.GetEggName(_eggId);
	}
	
	//ダイアログ出す前に呼ばれる
	private void Awake() {
		//開始時は花火を非表示にしてアニメ開始時に表示する（開始するアニメがないので）
		firework.gameObject.SetActive(false);
	}
	
	//アニメーション開始
    private IEnumerator StartAnimation()
    {
		//他のダイアログを開いている最中だと待つ
		while(ActionManager.action){
			yield return 0;
		}
        yield return new WaitForSeconds(0.5f);
		
        //花火を表示
		firework.gameObject.SetActive(true);
        if (firework != null)
        {
            firework.Play();
        }
        animator.SetBool("Idle", true);
    }
	
	private void ButtonMessageReceiver(string val){
		if(BusyDialog()){
			return;
		}
		
		switch(val){
		case "OKButton":
			// The callback runs before the dialog closes.
			if(_callback != null){
				_callback();
			}
			CloseDialog();
			break;
		}
	}
	
	private void CloseDialog(){
		CloseDialog(true, true);
	}
}
