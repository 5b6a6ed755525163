/*
 * Acts as the button for one egg in a nest list. A click passes its index to
 * NestSelection.HatchAction, and each fixed update refreshes an optional countdown label.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using DinosaurLib;

public class EggsButton : ButtonBase {
  int number;
  Egg eggData;

  /// <summary> PROGRESSバーの高さ </summary>
  const int PROGRESSBAR_HEIGHT = 20;
  /// <summary> 卵の残り時間を表示するラベル </summary>
  UILabel eggTimer;

  void OnClick() {
    if(ActionManager.action)
      return;
    
    SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
    if ( !_root ) {
      _root = transform.parent.parent.gameObject;
    }
    SendMessage();
  }

  public void Init(int id, Egg egg) {
    number = id;
    eggData = egg;
  }

  IEnumerator ProgressReflash(UIPanel panel) {
    yield return null;yield return null;
    panel.RebuildAllDrawCalls();
  }

  void FixedUpdate() {
    // 卵の残り時間更新
    if (eggTimer != null) {
      // The label is hidden when the egg is not hatching, or once progress passes the hatch time.
      if (eggData.cData.hatching == 1) {
        int takeTime = eggData.cMaster.hatchingTime;
        // Elapsed seconds plus sped-up seconds count as progress. With a 600 s hatch, 100 s
        // elapsed and 200 s of speed-up, 300 s have passed and 300 s remain.
        int passedTime = (int)(DinoDateTime.GetDinosaurPstTime(false) - eggData.cData.hatchingBeginDateTime).TotalSeconds + eggData.cData.hatchingSpeedUpTime;
        if (passedTime > takeTime) {
          eggTimer.enabled = false;
          return;
        }

        int remainTime = takeTime - passedTime;
        eggTimer.text = CalcDateTime.IntToString(remainTime);
        eggTimer.enabled = true;
      } else {
        eggTimer.enabled = false;
      }
    }
  }

  /// <summary>
  /// 卵の残り時間ラベルを設定する
  /// </summary>
  /// <param name="label">ラベル。</param>
  public void SetEggTimerLabel(UILabel label) {
    eggTimer = label;
  }

  void SendMessage() {
    _root.GetComponent<NestSelection>().HatchAction(number);
  }
}
