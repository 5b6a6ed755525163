/*
 * Shows a coin, jewel, food or stone reward for one bonus day. Initialize stores the values, fills
 * the title, icon and amount, plays a sound and starts a coroutine. After a short delay, that
 * coroutine spawns and fires particle effects. Closing destroys those effects, runs the callback
 * once, and closes the dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class DailyBonusRewardDialog : Dialog {
    public const string PREFAB_PATH = "Prefab/Dialog/DailyBonusRewardDialog";
    private Camera particleCamera;

    [SerializeField] private UISprite _rewardIcon;
    [SerializeField] private UILabel _rewardWord;
    [SerializeField] private UILabel _subject;
    [SerializeField] private UILabel _bonusLabel;
    [SerializeField] private GameObject bg;
    
    private int _attribute;
    private int _count;
    private int _day;
    
    private Action _callback;
    
    private bool _close;
    
    private const float FireworksDelay = 0.5f;
    
    private List<GameObject> effectList = new List<GameObject>();
    
    private const string BONUS_ICON_SPRITE_NAME = "Icon_Sim_Main_IconStatus{0}";
    
    //初期化
    public void Initialize(int attribute, int count, int day, Action callback){
        _attribute = attribute;
        _count = count;
        _day = day;
        _callback = callback;
        SetAnchorCamera(Dialog.Page_Kind.MAIN, null, false);

        SetDailyBonusReward();
        //効果音
        SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);
        
        StartCoroutine(EmitParticle());
    }
    
    //リワードコンテンツを配置
    private void SetDailyBonusReward(){
        //タイトル
        _subject.text = string.Format(Localization.Get("DailyBonusDialogRewardSubject"), Util.OrdinalNumber(_day));
        //ボーナス案内
        _bonusLabel.text = Localization.Get("DailyBonusDialogRewardBonusLabel");
        //ボーナス画像
        int spriteNum;
        // Attributes 1 to 3 keep their own icon number, and any other number is lowered by 5, so
        // stone attribute 11 uses icon 6.
        if(1 <= _attribute && _attribute <= 3){
            spriteNum = _attribute;
        }else{
            spriteNum = (_attribute - 5);
        }
        _rewardIcon.spriteName = string.Format(BONUS_ICON_SPRITE_NAME, spriteNum);
        // MakePixelPerfect resizes the icon to its sprite's native size, and restoring the saved
        // scale keeps the prefab's scale on top of that.
        var scale = _rewardIcon.transform.localScale;
        _rewardIcon.MakePixelPerfect();
        _rewardIcon.gameObject.transform.localScale = scale;
        //ボーナスの値
        _rewardWord.text = string.Format("{0:#,0}", _count);
    }
    
    //閉じるボタンが押された時の処理
    private void ButtonMessageReceiver(string val){
        switch(val){
        case "OKButton":
            Close();
            break;
        }
    }
    
    private void Close(){
        // _close makes this run once and also stops the particle coroutine at its next check.
        if(_close){ return; }
        _close = true;
        if(effectList != null){
            foreach(GameObject obj in effectList){
                Destroy(obj);
            }
        }
        
        if(_callback != null){
            _callback();
        }
        CloseDialog(true, true);
    }
    
    //パーティクル実行のカメラをセットする
    public void SetParticleCamera(Camera camera){
        // Read only after FireworksDelay has passed, so a camera set within that half second still
        // takes effect.
        particleCamera = camera;
    }
       
    //パーティクル
    private IEnumerator EmitParticle(){
        effectList = new List<GameObject>();
        // One effect is made for each entry in Dialog.PARTICLE_POSITION, named LevelUpEffect_1,
        // LevelUpEffect_2 and so on.
        GameObject effect = Resources.Load("Prefab/Particle/LevelUpEffect") as GameObject;
        yield return new WaitForSeconds(FireworksDelay);
        if(_close){ yield break; }
        var count = 1;
        foreach(Vector3 v in Dialog.PARTICLE_POSITION){
            if(_close){ yield break; }
            var tmpObj = Instantiate(effect) as GameObject;
            tmpObj.transform.parent = transform.gameObject.transform;
            tmpObj.layer = this.gameObject.layer;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.transform.localPosition = v;
            tmpObj.name = string.Format("LevelUpEffect_{0}", count);
            if(particleCamera != null){
                // With a particle camera set, the effect moves under that camera and its position
                // is applied again relative to the camera.
                tmpObj.transform.parent = particleCamera.transform;
                tmpObj.transform.localPosition = v;
            }
            effectList.Add(tmpObj);
            count++;
        }
        
        // Fires each effect's emitters with 0.24 seconds between effects, and stops at the first
        // effect that has already been destroyed.
        foreach(GameObject obj in effectList){
            if(obj == null){ break; }
            ParticleEmitter[] emitters = obj.GetComponentsInChildren<ParticleEmitter>();
            foreach(ParticleEmitter emitter in emitters){
                if(_close){ yield break; }
                emitter.Emit();
            }
            yield return new WaitForSeconds(0.24f);
        }
    }
}
