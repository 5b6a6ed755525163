/*
 * Fills a bar by sliding an NGUI panel's clip region horizontally. `Awake` captures the panel's
 * starting clip region and the pixel bounds, and `SetProgress` is ignored until that has run.
 */
using UnityEngine;

public class DragonProgressBar : MonoBehaviour {
	/// <summary>
	/// The enum order matches the indexes of `PROGRESBAR_FORGROUND_SPRITE_NAME`.
	/// </summary>
	public enum PROGRESSBAR_COLOR
	{
		GREEN,
		BLUE
	}
	// 前景スプライト名
	public static readonly string[] PROGRESBAR_FORGROUND_SPRITE_NAME =
	{
		"Icon_Cmm_Slice_PF7",			// 緑
		"Icon_Cmm_Slice_PF8"			// 青
	};

	// パネル
	[SerializeField] private UIPanel _panel;

	// 背景
	[SerializeField] private UISprite _Background;

	// 前景
	[SerializeField] private UISprite _foreground;

	// Clip left position
	public float _minPixel;
	public float _maxPixel;
	float minPixel;
	float maxPixel;

	// Clip region val
	Vector4 _startClipRegion;

	// Awake Flag
	bool awakeF = false;

	void Awake()
	{
		// 座標と幅
		_startClipRegion = _panel.finalClipRegion;
		// The bounds are copied once here, so changing `_minPixel` or `_maxPixel` after `Awake`
		// has no effect.
		minPixel = _minPixel;
		maxPixel = _maxPixel;

		awakeF = true;
	}

	// スタート
	void Start () {
	}

	//--- 制御メソッド ---
	public void SetProgress(float setValue)
	{
		// Calls made before `Awake` are dropped rather than queued.
		if( !awakeF ) return;

		if( setValue > 1.0f) {
			setValue = 1.0f;
		}
		if( setValue < 0.0f ) {
			setValue = 0.0f;
		}

		float width = maxPixel - minPixel;
		// Example: bounds 0 to 200 and a start x of 100 give pos = -100. Progress 0.5 puts the
		// clip x at 0, and progress 1 puts it back at the start x of 100.
		float pos = _startClipRegion.x - width;

		width = width * setValue;

		// Set val
		_panel.baseClipRegion = new Vector4( pos + width, _startClipRegion.y, _startClipRegion.z, _startClipRegion.w );
	}


}
