/*
 * Returns a font from an inspector-set array, clamping the index into range; an unset array logs
 * an error and gives null.
 */
using UnityEngine;

public class FontContainer : MonoBehaviour {

	[SerializeField] private UIFont[]	fonts;	//Fointオブジェクトのエフェクトオブジェクト

	public	UIFont	ReturnFont(int index)
	{
		if(fonts == null){
			Debug.LogError("FontContainer fonts aren't set!!!");
			return null;
		}

		// 上限を超えないように補正
		if(index >= fonts.Length) index = fonts.Length - 1;
		if(index < 0) index = 0;
	
		return fonts[index];
	}
}
