/*
 * Shows a word sprite chosen by Type and the user's language, plays its tween, and destroys itself
 * afterwards. Initalize sets the sprite name from the Japanese or English table, resizes the
 * sprite to its pixel size, plays the UITweener forward and registers onFinishDragonMove as the
 * tween's only finish handler.
 */
using UnityEngine;


public class Acquier : MonoBehaviour {

	/// <summary>
	/// Both tables are indexed by the Type value cast to int, so their order must match the enum:
	/// RARE_ACOQUIRED (1) selects the second entry.
	/// </summary>
	static readonly string[] EN_NAME = {
		"Icon_Battle_Battle_WordEggAcquiered1_EN",
		"Icon_Battle_Battle_WordEggAcquiered2_EN",
		"Icon_Battle_Battle_WordEggAcquiered3_EN",
		"Icon_Battle_Battle_WordEggAcquiered4_EN"
	};

	static readonly string[] JP_NAME = {
		"Icon_Battle_Battle_WordEggAcquiered1_JP",
		"Icon_Battle_Battle_WordEggAcquiered2_JP",
		"Icon_Battle_Battle_WordEggAcquiered3_JP",
		"Icon_Battle_Battle_WordEggAcquiered4_JP"
	};

	public const string PREFAB_PATH = "Prefab/Battle/Acquier";

	public enum Type {
		ACOQUIRED,
		RARE_ACOQUIRED,
		SUPER_RARE,
		MEGA_RARE,
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Initalize( Type type ) {
		UISprite sprite = gameObject.GetComponent<UISprite>();
		DinosaurLib.Util.Language lang = DinosaurLib.Util.GetLanguage();
		if( lang == DinosaurLib.Util.Language.Japanese ) {
			sprite.spriteName = JP_NAME[ (int)type ];
		} else {
			sprite.spriteName = EN_NAME[ (int)type ];
		}

		sprite.MakePixelPerfect();
		UITweener tweener = gameObject.GetComponent<UITweener>();
		tweener.enabled = true;
		tweener.PlayForward();
		EventDelegate.Set( tweener.onFinished, onFinishDragonMove );
	}

	void onFinishDragonMove() {
		Destroy( gameObject );
	}
}
