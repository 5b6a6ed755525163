/*
 * Progress bar built on UI Images: setting value stores it and writes it to the foreground fill
 * amount, and color choices load a texture from Resources and wrap it in a new sprite. The
 * background starts hidden in Awake and is shown by SetBackGroundImage or ShowBackGroundImage.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity2D 版　プログレスバー　クラス
/// Image.fillAmountを指定する
/// progress は ０～１
/// 
/// </summary>
public class Unity2DProgressBar : MonoBehaviour
{
	/// <summary>
	/// プログレスバー色　リソース名
	/// </summary>
	public static readonly string[] PROGRESBAR_FORGROUND_SPRITE_NAME = {   "Unity2dImage/Icon_Sim_Main_PF1" 
																		,  	"Unity2dImage/Icon_Sim_Main_PF2" 
																		,  	"Unity2dImage/Icon_Sim_Main_PF3"};
	
	/// <summary>
	/// プログレスバー色
	/// </summary>
	public enum PROGRESSBAR_COLOR
	{
		GREEN 		,  // PF1
		BLUE 		,  // PF2
		AGING	  		// PF3
	};

	
	[SerializeField]
	private Image _foreground;
	[SerializeField]
	private Image _background;
	
	/// <summary>
	/// Last value given, returned by the value getter even when no foreground is assigned.
	/// </summary>
	private float progress;
	
	/// <summary>
	/// 現在の値
	/// </summary>
	/// <value>The value.</value>
	public float value
	{
		get { return progress; }
		set { SetValue(value); }
	}


	public Image foregroundWidget
	{
		get { return _foreground; }
		set { SetForeground(value); }
	}
	
	
	void Awake()
	{
		if (_background != null) {
			_background.gameObject.SetActive(false);
		}
	}
	
	void SetForeground( Image value )
	{ 

		_foreground = value;
	}
	
	void SetValue( float value )
	{ 
		progress = value;
		if (_foreground != null) {
			_foreground.fillAmount = value;
		}
	}
	
	
	/// <summary>
	/// 　表示する色を変更する
	/// </summary>
	/// <param name="color">Color.</param>
	public void SetImage(PROGRESSBAR_COLOR color)
	{
		// The color's int value indexes the path array, so BLUE, value 1, loads the second path;
		// the enum order must match the array.
		Texture2D texture = Resources.Load(PROGRESBAR_FORGROUND_SPRITE_NAME[(int)color]) as Texture2D;
		// The rect covers the whole texture, with a centered pivot and 100 pixels per unit.
		Rect rect = new Rect(0, 0, texture.width, texture.height);  
		Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100.0f, 1, SpriteMeshType.FullRect);

		if(_foreground != null)
		{
			_foreground.sprite = sprite;
		}
	}
	
	/// <summary>
	/// 背景の表示を更新する
	/// </summary>
	/// <param name="color">Color.</param>
	public void SetBackGroundImage(PROGRESSBAR_COLOR color)
	{
		// Uses the same path array as the foreground, so background and foreground share the three
		// textures.
		Texture2D texture = Resources.Load(PROGRESBAR_FORGROUND_SPRITE_NAME[(int)color]) as Texture2D;
		Rect rect = new Rect(0, 0, texture.width, texture.height);  
		Sprite sprite = Sprite.Create(texture, rect, new Vector2(0.5f, 0.5f), 100.0f, 1, SpriteMeshType.FullRect);
		
		if(_background != null)
		{
			_background.sprite = sprite;	
			// Fill is forced to 1 so the background shows in full regardless of the current
			// progress.
			_background.fillAmount = 1.0f;
			_background.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 背景を表示する
	/// </summary>
	public void ShowBackGroundImage()
	{
		if(_background != null)
		{
			if(_background.gameObject.activeSelf == false)
			{
				_background.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 背景を隠す
	/// </summary>
	public void HideBackGroundImage()
	{
		if(_background != null)
		{
			_background.gameObject.SetActive(false);
		}
	}

}
