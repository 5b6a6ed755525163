/*
 * Base class for the selection menus. It builds buttons from a shared prefab, lays them out in
 * rows under the tween object and sizes the title above them. Subclasses create each button, then
 * call SetButtonImage, SetButtonName and a position method. The position method advances _buttonNo
 * or _upButtonNo, so the next button lands in the next slot. SpawnAnimation slides the whole set
 * in or out, and the static helpers shrink labels and format coin counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class MainSelection : MonoBehaviour
{
	[SerializeField] protected UILabel _titleLabel;
	[SerializeField] protected Transform _titleBg;
	[SerializeField] protected Transform _titleRoot;
	readonly Vector3 TITLE_TEXT_SIZE = new Vector3(27f,27f, 1f);
	readonly Vector3 TITLE_TOPRIGHT_POSITION = new Vector3 (-13f,170f, 0f);
	readonly Vector3 TITLE_CENTER_POSITION = new Vector3 (-105f,220f, 0f);
	readonly Vector3 TITLE_TOPRIGHT_POSITION2 = new Vector3 (-13f,306f, 0f);
	readonly Vector3 TITLE_CENTER_POSITION2 = new Vector3 (-105f,356f, 0f);
	public readonly Vector3 BUTTON_TEXT_SCALE= new Vector3(21f,21f,1f);
	public readonly Vector3 BUTTON_ICON_POSITION= new Vector3(11f,-11f, 0f);
	public readonly Vector3 BUTTON_EGGS_ICON_POSITION= new Vector3(11f,-11f, 0f);
	/// <summary>
	/// Both rows start at x = -124, and the upper row sits 136 units above the lower one.
	/// </summary>
	readonly Vector3 BUTTON_FIRST_POSITION = new Vector3(-124f, 122f, 0f);
	readonly Vector3 UP_BUTTON_FIRST_POSITION = new Vector3 (-124f, 258f, 0f);
	const float BUTTON_EGGS_IMAGE_RATE_OF_MAGNIFICATION = 1.2f;
	public const int BUTTON_WIDTH = 108;
	public const int BUTTON_TEXT_WIDTH = 100;
	const int BUTTON_PADDING = 10;
	protected bool	canAction = false;
	protected int 	_buttonNo = 0;
	protected int 	_upButtonNo = 0;
	[SerializeField] protected TweenPosition 	tweenPosition;
	protected const string buttonPrefabPath = "Prefab/MainPage/Button/MainSelectButton";
	protected const string buttonExPrefabPath = "Prefab/MainPage/Button/MainSelectExButton";
	[SerializeField] protected UIAtlas _prefab;
	const int MarginButtonBackGround_X = 5;
	const int MarginButtonBackGround_Y = 4;
	const int MinBackGroundSize = 200;
	
	/// <summary>
	/// Sets the icon on the button's MainSelectButton and sizes it pixel-perfect to its sprite. It
	/// then offsets the icon by case (egg, jewel pack or default) and lifts the labels above it
	/// through AdjustmentLabel. isJewelPack is ignored when egg is true.
	/// </summary>
	protected void SetButtonImage(GameObject buttonRootObject, UIAtlas useAtlas, string imageName, bool egg = false, bool isJewelPack = false)
	{

		// アイコン
		MainSelectButton buttonHand = buttonRootObject.GetComponent<MainSelectButton>();
		
		buttonHand._icon.atlas = useAtlas;
		buttonHand._icon.spriteName = imageName;
		// rootのdepth + 5にする
		buttonHand._icon.depth = 5;
		buttonHand._icon.pivot = UIWidget.Pivot.TopLeft;
		buttonHand._icon.MakePixelPerfect();
		
		// タマゴのみテクスチャが２倍の大きさになっているので特別対応
		UISprite background = buttonRootObject.transform.Find ("Base").GetComponent<UISprite>();

		if (egg) {
			buttonHand._icon.gameObject.transform.localPosition = new Vector3(7f,-4f, 0f);
		} else if (isJewelPack) {
			buttonHand._icon.gameObject.transform.localPosition = new Vector3(-8f,27f, 0f);
		} else {
			buttonHand._icon.gameObject.transform.localPosition = new Vector3(2f,-2f, 0f);
		}
		buttonHand.AdjustmentLabel ();
	}
	
	protected void SetButtonPostion(GameObject button, int No)
	{
		button.transform.parent = tweenPosition.transform;
		button.transform.localScale = new Vector3(1f,1f,1f);
		// Each slot is BUTTON_WIDTH + BUTTON_PADDING = 118 units left of the previous one. For
		// example, slot 2 sits at x = -124 - 236 = -360, y = 122.
		button.transform.localPosition = BUTTON_FIRST_POSITION + (Vector3.left * (BUTTON_WIDTH + BUTTON_PADDING) * No);
		button.transform.localRotation = new Quaternion(0f,0f,0f,0f);
		// The counter advances whatever No was passed, so callers that pass _buttonNo get
		// consecutive slots.
		_buttonNo++;

	}

	protected void SetUpButtonPostion(GameObject button, int No)
	{
		button.transform.parent = tweenPosition.transform;
		button.transform.localScale = new Vector3(1f,1f,1f);
		// Same spacing as the lower row but 136 units higher, for the upper row that NestSelection
		// fills with egg buttons.
		button.transform.localPosition = UP_BUTTON_FIRST_POSITION + (Vector3.left * (BUTTON_WIDTH + BUTTON_PADDING) * No);
		button.transform.localRotation = new Quaternion(0f,0f,0f,0f);
		_upButtonNo++;
	}

	protected void SetTitle(string title)
	{
		_titleLabel.text = title;
		_titleRoot.localPosition = TITLE_TOPRIGHT_POSITION;
		GameObject background  = _titleLabel.parent.gameObject;
		if (background != null) {
			UISprite backgroundSprite = background.GetComponent<UISprite>();
			// Background width is the label width plus 10, but never below 200: a 250-wide label
			// gives 260, and a 150-wide label gives 200. The label is then centred on the
			// background with integer division, e.g. at x = -130 for width 260.
			int length = _titleLabel.width + BUTTON_PADDING;
			if (MinBackGroundSize < length)	{
				backgroundSprite.width = length;
			} else {
				backgroundSprite.width = MinBackGroundSize;
			}
			_titleLabel.pivot = UIWidget.Pivot.Center;
			_titleLabel.gameObject.transform.localPosition 
				= new Vector3((-backgroundSprite.width / 2), (-backgroundSprite.height / 2), 0f);
		}
	}

	protected void SetTitleAboveTwoIcon(string title)
	{
		_titleLabel.text = title;
		// Same sizing as SetTitle, with the title 136 units higher so it clears the upper row of
		// buttons.
		_titleRoot.localPosition = TITLE_TOPRIGHT_POSITION2;
		GameObject background  = _titleLabel.parent.gameObject;
		if (background != null) {
			UISprite backgroundSprite = background.GetComponent<UISprite>();
			int length = _titleLabel.width + BUTTON_PADDING;
			if (MinBackGroundSize < length)	{
				backgroundSprite.width = length;
			} else {
				backgroundSprite.width = MinBackGroundSize;
			}
			_titleLabel.pivot = UIWidget.Pivot.Center;
			_titleLabel.gameObject.transform.localPosition 
				= new Vector3((-backgroundSprite.width / 2), (-backgroundSprite.height / 2), 0f);
		}
	}

	protected void RemoveButtonPanel()
	{
		UIPanel[] panels;

		// Also finds any UIPanel on this object itself. Only the components are destroyed, not
		// their GameObjects.
		panels = GetComponentsInChildren<UIPanel>();

		foreach (UIPanel panel in panels) {
			Destroy(panel);
		}
	}
	
	protected void SetButtonName(GameObject buttonObject, string name)
	{

		MainSelectButton buttonHand = buttonObject.GetComponent<MainSelectButton>();
		
		buttonHand._underLabel.text = name;
	}

	public static void SetTextSize(UILabel text, int textWidth)
	{
		// 説明ラベルがUIWidgetの幅より大きい時は、UIWidgetに収まるように縮小する
		if ( text.relativeSize.x * text.transform.localScale.x > textWidth) {
			float multi = text.relativeSize.x * text.transform.localScale.x / textWidth;
			text.transform.localScale = new Vector3 (text.transform.localScale.x/multi, 
			                                                 text.transform.localScale.y, 
			                                                 text.transform.localScale.z);
		}
	}

	public IEnumerator SpawnAnimation (bool spawn)
	{
		// Plays the tween forward when spawn is true and in reverse otherwise. The coroutine ends
		// after the tween's duration.
		tweenPosition.Play (spawn);
		yield return new WaitForSeconds (tweenPosition.duration);
	}

	public static string CoinDigit(int num)
	{
		// Below 10000 the number is comma-grouped, so 9999 gives "9,999". Otherwise it is
		// truncated to thousands with a k, so 12345 gives "12k" and 1234567 gives "1,234k".
		if (num < 10000) {
			return string.Format ("{0:#,0}",num);
		}

		return string.Format ("{0:#,0}",(num / 1000)) + "k";
	}

	protected void SetUpFinishButton (GameObject buttonObject, int nesSec, System.DateTime beginData, int speedUpTime = 0)
	{
		MainSelectButton buttonHand = buttonObject.GetComponent<MainSelectButton>();
		buttonHand.SetFinishTimer(nesSec,beginData,speedUpTime);
	}

	/// <summary>
	/// Button kinds passed to the subclasses' tutorial gates.
	/// </summary>
	protected enum Button_Kind {
		INFO,
		SELL,
		MOVE,
		FINISH,
		UPGRADE,
		DINOSAUR,
		BUY_EGG,
		HATCH,
		COLLECT,
		BUY_ANOTHER,
		OK,
		CANCEL,
		MAKE_FOOD,
		BREED,
		EXPLORE,
		CHECK,
		OPTION,
		SHOP,
		FRIEND,
		HISTORY,
		CREATING_SEED,
		GENERATING_SEED,
	};
}
