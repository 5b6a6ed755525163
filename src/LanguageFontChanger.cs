/*
 * On Start, for Japanese only, copies the reference label's ambigiousFont to each non-null label
 * in changeLables; otherwise the labels keep their own fonts.
 */
using UnityEngine;

public class LanguageFontChanger : MonoBehaviour {

	[SerializeField] private UILabel originalLable = null;//言語による倍率が同じもの
	[SerializeField] private UILabel[] changeLables = null;//言語による倍率が同じもの

	void Start () 
	{
		if(DinosaurLib.Util.GetLanguage() == DinosaurLib.Util.Language.Japanese
			&& changeLables != null
			&& originalLable != null)
		{
			foreach(var label in changeLables)
			{
				if(label != null)
				{
					label.ambigiousFont = originalLable.ambigiousFont;
				}
			}

		}
	}
}
