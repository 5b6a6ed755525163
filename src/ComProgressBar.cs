/*
 * Shows a fill fraction by moving an NGUI panel's clip region across a foreground sprite. Setting
 * `value` stores the fraction and recomputes the clip immediately. Replacing the sprite through
 * `foregroundWidget` does not recompute anything until the next value is set.
 */
using UnityEngine;

public class ComProgressBar : MonoBehaviour {
	// パネル
	[SerializeField] private UIPanel _panel;

	// 背景
	[SerializeField] private UISprite _background;

	// 前景
	[SerializeField] private UISprite _foreground;

	// 位置
	private float progress = 0f;

	public float value
	{
		get { return progress; }
		set { SetValue(value); }
	}

	public UISprite foregroundWidget
	{
		get
		{
			return _foreground;
		}
		set
		{
			// Swapping the sprite leaves the current clip region as it is.
			SetForeground(value);
		}
	}

	// スタート
	void Start ()
	{
	}

	private void SetForeground(UISprite value)
	{
		_foreground = value;
	}

	// 値をセットする
	private void SetValue(float value)
	{
		progress = value;
		// Values above 1 are capped at 1, but no lower bound is applied.
		if( progress > 1.0f )
		{
			progress = 1.0f;
		}

		// foregroundのwith/height
		float width = ( _foreground.width * _foreground.transform.localScale.x );
		float height = ( _foreground.height * _foreground.transform.localScale.y );

		// progresの切り抜き幅を計算
		float p_width = width * progress;

		// foregroundのクリッピングのサイズと、位置を決める
		if( _foreground.pivot == UIWidget.Pivot.Center )
		{
			// center pivot
			_panel.baseClipRegion = new Vector4( -(width - p_width), 0.0f, width, height );
		}
		else
		{
			// Pivots other than center shift the region by half the size. Example: width 200 at
			// progress 0.25 gives p_width 50 and x = -150 + 100 = -50, with y at -height/2.
			float half_width = ( width / 2 );
			float half_height = ( height / 2 );

			_panel.baseClipRegion = new Vector4( -(width - p_width) + half_width, -half_height, width, height );
		}
	}
}
