/*
 * Button that grows its box collider by _buttonBairitsu while held and restores _buttonSize on
 * release, skipping the resize when there is no BoxCollider. SetButton(false) disables its
 * collider and recolours it through ChangeColor(true).
 */
using UnityEngine;

/// <summary>
/// お知らせ・ギフトUIのOKボタン処理スクリプト
/// </summary>
public class SendGiftButton : ButtonBase
{
	/// <summary>
	/// ボタンが押されているかどうか
	/// </summary>
	/// <param name="isDown">押下状態</param>
	protected void OnPress(bool isDown)
	{
		press = isDown;

		if(isDown) {
			BoxCollider b = GetComponent<BoxCollider>();
			
			if(b != null) {
				b.size = _buttonSize*_buttonBairitsu;
			}
		} else {
			BoxCollider b = GetComponent<BoxCollider>();
			
			if(b != null) {
				b.size = _buttonSize;
			}
		}
	}

	/// <summary>
	/// ボタンの動作を変更
	/// </summary>
	/// <param name="push">ボタンが押せるかどうかの状態</param>
	public void SetButton(bool push)
	{
		GetComponent<Collider>().enabled = push;
		this.ChangeColor(!push);
	}
}
