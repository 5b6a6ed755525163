/*
 * Shows a fraction from 0 to 1 by sliding the clip rectangle of a UIPanel over the foreground
 * instead of resizing the sprite. Init stores the colour mode and full size, and every value
 * change goes through SetProgress, which clamps the value, moves the clip window and caches the
 * value that _finishProgress reads back. Init must run first, because SetProgress uses _fullSize
 * and progressBarType.
 */
using UnityEngine;

public class DinosaurProgressBar : MonoBehaviour
{
	public enum PROGRESSBAR_COLOR
	{
		GREEN = 0,
		BLUE = 1,
		TIPS_GREEN = 2
	}

	[SerializeField]
	private UIPanel _panel;

	[SerializeField]
	private UISprite _Background;

	[SerializeField]
	private UISprite _foreground;

	[SerializeField]
	private Vector2 defaultSize = new Vector2(190f, 21f);

	private Vector2 _fullSize;

	private float _panelValue;

	private PROGRESSBAR_COLOR progressBarType;

	/// <summary>
	/// These offsets are added to the clip position, and the TIPS pair applies only in TIPS_GREEN
	/// mode.
	/// </summary>
	private const int TOP_PATTING = 4;

	private const int LEFT_PATTING = 4;

	private const int TIPS_TOP_PATTING = 15;

	private const int TIPS_LEFT_PATTING = 20;

	private static readonly Vector2 TIPS_PROGRESSBAR_SIZE = new Vector2(484f, 22f);

	/// <summary>
	/// Indexed by the PROGRESSBAR_COLOR value, so the order must match the enum.
	/// </summary>
	private readonly string[] PROGRESBAR_FORGROUND_SPRITE_NAME = new string[3]
	{
		"icon_main_progressbar_foreground_green",
		"icon_main_progressbar_foreground_blue",
		"icon_tips_progressbar_foreground"
	};

	public float _finishProgress
	{
		get
		{
			return _panelValue;
		}
		set
		{
			SetProgress(value);
		}
	}

	/// <summary>
	/// Stores the colour mode and the bar size (range), then shows setValue.
	/// </summary>
	public void Init(Vector2 range, float setValue, PROGRESSBAR_COLOR foregroundColor = PROGRESSBAR_COLOR.GREEN)
	{
		progressBarType = foregroundColor;
		_fullSize = range;
		SetProgress(setValue);
	}

	public void Init(float setValue, PROGRESSBAR_COLOR forgroundColor = PROGRESSBAR_COLOR.GREEN)
	{
		Init(new Vector2(defaultSize.x, defaultSize.y), setValue, forgroundColor);
	}

	/// <summary>
	/// Changes only the sprite; the padding mode chosen in Init stays as it was, and Init itself
	/// doesn't set the sprite.
	/// </summary>
	public void SetProgressBarColor(PROGRESSBAR_COLOR progressBarColor)
	{
		_foreground.GetComponent<UISprite>().spriteName = PROGRESBAR_FORGROUND_SPRITE_NAME[(int)progressBarColor];
	}

	private void SetProgress(float setValue)
	{
		if (setValue > 1f)
		{
			setValue = 1f;
		}
		if (setValue < 0f)
		{
			setValue = 0f;
		}
		// The clip window is as wide as the bar, and at value v its centre moves left by
		// width*(1-v). Example: width 190 and v 0.25 give 95 - 142.5 = -47.5, plus 4 padding, so
		// the right edge sits at 51.5, which is 47.5 units (a quarter of 190) past x 4.
		float clipCenterX = _fullSize.x / 2f - _fullSize.x * (1f - setValue);
		if (progressBarType == PROGRESSBAR_COLOR.TIPS_GREEN)
		{
			_panel.clipRange = new Vector4(clipCenterX + TIPS_LEFT_PATTING, _fullSize.y / -2f - TIPS_TOP_PATTING, _fullSize.x, _fullSize.y);
		}
		else
		{
			_panel.clipRange = new Vector4(clipCenterX + LEFT_PATTING, _fullSize.y / -2f, _fullSize.x, _fullSize.y);
		}
		// The clamped value is stored, so the getter never returns a value outside 0 to 1.
		_panelValue = setValue;
	}
}
