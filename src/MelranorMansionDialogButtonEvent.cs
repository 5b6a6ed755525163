/*
 * Implements a button that sends its own GameObject name to a target object's
 * ButtonMessageReceiver when clicked, plays a sound chosen by that name, and darkens its widgets
 * while held. Start records each widget's base color, and ChangeColor multiplies those recorded
 * colors by pushColor or normalColor, registering them first if none are stored. While the button
 * is pressed its BoxCollider grows by _buttonBairitsu, so a finger that drifts slightly off still
 * counts.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// ボタン
/// </summary>
public class MelranorMansionDialogButtonEvent : MonoBehaviour {

	/// <summary>
	/// 送信先のオブジェクト
	/// </summary>
	public GameObject _root;
	protected UIWidget[] widget;
	protected bool press = false;
	protected bool hover = false;

	//ボタンの縮尺
	public static float _buttonBairitsu = 1.5f;
	/// <summary>
	/// Collider size saved in Awake; OnPress restores it on release.
	/// </summary>
	protected Vector3 _buttonSize;

	public static Vector4 pushColor	= new Vector4(0.4f, 0.4f, 0.4f, 1);
	public static Vector4 normalColor = new Vector4(1, 1, 1, 1);

	public bool enableScaleAnimation = false;
	private UIButtonScale uiButtonScale;

	//色を変えちゃうようのスイッチ
	public bool enableChangeColorWidget = false;
	public GameObject changeColorWidget;


	protected List<Color> imageColor = new List<Color>();
			
	protected void Awake() {
		// ボタンの縮尺のサイズを保存
		BoxCollider col = GetComponent<BoxCollider>();
		if(col != null) {
			_buttonSize = col.size;
		}
	}

	protected void Start() {
		ColorRegister();
		uiButtonScale = GetComponent<UIButtonScale>();
		// エフェクトが付いてなかったらつける
		if (enableScaleAnimation && !uiButtonScale) {
			//エフェクトが付いてない
			uiButtonScale = gameObject.AddComponent<UIButtonScale>();
			uiButtonScale.hover = Vector3.one;
			uiButtonScale.pressed = new Vector3 (0.9f, 0.9f, 0.9f);
			uiButtonScale.duration = 0.1f;
		}
	}

	/// <summary>
	/// クリック時
	/// </summary>
	protected void OnClick () {
		//SE鳴らしてよ
		SelectSound ();
		//送信
		SendButtonMessage();
	}
	
	protected void OnPress(bool isDown) {
		press = isDown;
		ChangeColor(isDown);
		
		if(isDown) {
			// 一時的に拡大する
			BoxCollider col = GetComponent<BoxCollider>();
			if(col != null) {
				// e.g. with the default factor 1.5, a 100 by 40 collider becomes 150 by 60 while
				// held.
				col.size = _buttonSize * _buttonBairitsu;
			}
		} else {
			// 一時的に拡大したボタンを元に戻す
			BoxCollider col = GetComponent<BoxCollider>();
			if(col != null) {
				col.size = _buttonSize;
			}
		}
	}
	
	protected void OnHover(bool hover) {
		// Color follows hover only while the press is held, so sliding off and back onto a held
		// button switches the dark tint off and on.
		if (press) {
			ChangeColor(hover);
		}
	}
	
	/// <summary>
	/// 送信
	/// </summary>
	public void SendButtonMessage () {
		if (_root) {
			Debug.Log ("SendButtonMessage:" + gameObject.name);
			// SendMessage needs a receiver by default, so _root must have a
			// ButtonMessageReceiver(string) method.
			_root.SendMessage("ButtonMessageReceiver", gameObject.name);
		}
	}
		
	/// <summary>
	/// 色を取得
	/// </summary>
	public void ColorRegister() {
		imageColor.Clear();
		if (enableChangeColorWidget) {
			widget = changeColorWidget.GetComponentsInChildren<UIWidget> (true);
		} else {
			widget = GetComponentsInChildren<UIWidget>(true);
		}
		if (0 < widget.Length) {
			foreach (UIWidget widg in widget) {
				// Colors are stored in widget order, and ChangeColor relies on that order when it
				// indexes them.
				imageColor.Add(widg.color);
			}
		}
	}

	/// <summary>
	/// 色を指定の色で登録し直す。
	/// </summary>
	public void InitColorRegister(Color color) {
		imageColor.Clear();
		if (enableChangeColorWidget) {
			widget = changeColorWidget.GetComponentsInChildren<UIWidget>(true);
		} else {
			widget = GetComponentsInChildren<UIWidget>(true);
		}
		if (0 < widget.Length) {
			foreach (UIWidget widg in widget) {
				// Every widget gets the given color as its base instead of its current color.
				imageColor.Add(color);
			}
		}
	}

	public void ChangeColor(bool isDown) {
		// Registers colors when none are stored yet, e.g. if ChangeColor runs before Start.
		if (imageColor.Count == 0 || widget.Length != imageColor.Count) {
			ColorRegister();
		}
		int i = 0;
		foreach (UIWidget w in widget) {
			if (w == null) continue;
			if(isDown) {
				w.color = imageColor[i++] * pushColor;
			} else {
				w.color = imageColor[i++] * normalColor;
			}
		}
		
		UISliderColors[] sliders;
		if (enableChangeColorWidget) {
			sliders = changeColorWidget.GetComponentsInChildren<UISliderColors>();
		} else {
			sliders = GetComponentsInChildren<UISliderColors>(); 
		}
		if (0 < sliders.Length) {
			foreach (UISliderColors s in sliders)  {
				if(s == null) continue;
				for (int j = 0; j < s.colors.Length; j++) {
					if(isDown) {
						// Slider colors have no stored base: a press multiplies the current values
						// in place, and a release sets each one to normalColor.
						s.colors[j] = s.colors[j] * pushColor;
					} else {
						s.colors[j] = normalColor;
					}
				}
			}
		}
	}

	/// <summary>
	/// Static variant with no stored base colors; it multiplies each widget's current color by
	/// pushColor or by normalColor, which is white by default.
	/// </summary>
	public static void ChangeColor(UIWidget[] widget, bool isDown) {
		if (widget == null) return;
		foreach (UIWidget w in widget) {
			if (w == null) continue;
			if(isDown) {
				w.color = w.color * pushColor;
			} else {
				w.color = w.color * normalColor;
			}
		}
	}
	//ボタンの選択音を立てる
	protected void SelectSound () {
		// Three names get their own sound, BoostBuyBtn plays none, and every other name plays the
		// generic select sound.
		if(this.name == "sell") {
			SoundManager.PlaySE(SoundManager.SE_TYPE.SELL_BUTTON);
		}
		else if(this.name == "goal") {
			SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_BUTTON);
		}
		else if(this.name == "Collection") {
			SoundManager.PlaySE(SoundManager.SE_TYPE.COLLECTION_BUTTON);
		}
		else if(this.name != "BoostBuyBtn") {
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
		}
	}
}
