/*
 * Plays the object-select sound effect on click, then sends the button message; presses are
 * ignored.
 */
using UnityEngine;

/// <summary>
/// 陳列室とかのボタンクラス
/// </summary>
public class ScrollViewButton : ButtonBase
{
	protected void OnClick()
	{
		SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT );
		this.SendButtonMessage();
	}
	
	protected void OnPress( bool isDown )
	{
		
	}
}
