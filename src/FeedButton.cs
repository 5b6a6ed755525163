/*
 * Limits how often feeding can happen. A click sends its message only when canFeedAction is set,
 * and a coroutine started on enable sets it again every half second.
 */
using System.Collections;
using UnityEngine;

public class FeedButton : ButtonBase {
  const float FEEDBUTTON_REPEATEDLY_TIME = 0.5f;
  bool canFeedAction = true;

  void OnEnable() {
    StartCoroutine(ApplyFeedButton());
  }

  IEnumerator ApplyFeedButton() {
    while( true ) {
      yield return new WaitForSeconds(FEEDBUTTON_REPEATEDLY_TIME);
      canFeedAction = true;
    }
  }

  void OnClick() {
    if( canFeedAction ) {
      canFeedAction = false;
      SendButtonMessage();
    }
  }

  void OnPress(bool isDown) {
    if( canFeedAction ) {
      base.OnPress(isDown);
    }
  }
}
