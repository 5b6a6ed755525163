/*
 * Returns the whole screen as a Rect, except on an iPhone at exactly 1125 by 2436 pixels, where
 * the Rect starts at y 102 and is 2202 high, leaving 132 pixels beyond it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// セイフエリア
/// </summary>
public class SafeAreaScreen {

	/// <summary>
	/// セイフエリアを取得する
	/// </summary>
	public static Rect GetSafeArea(){

		float x		= 0f;
		float y		= 0f;
		float w 	= Screen.width;
		float h		= Screen.height;

		if( Screen.width == 1125 &&	Screen.height == 2436 && Application.platform == RuntimePlatform.IPhonePlayer ){
			y	= 102f;
			h	= 2202f;
		}

		return new Rect( x, y, w, h );
	}
}
