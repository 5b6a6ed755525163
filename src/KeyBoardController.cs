/*
 * Drives an in-game on-screen keyboard built from a prefab. Open instantiates it, and Init resets
 * text, limit, mode and shift, then slides the panel in with the TweenPosition. Key buttons send
 * their names to ButtonMessageReceiver, which routes them to the back, done, space, shift and
 * mode-change handlers, or inserts them as characters. Every edit goes through the text setter,
 * which also moves the guide line to the end of the label. Done closes the panel with an
 * animation, while an AccountManager.returnTips event destroys it at once.
 */
using UnityEngine;
using System.Collections;

public class KeyBoardController : MonoBehaviour {
	
	private const int KEYBOARD_HEIGHT = 324;
	
	public bool active;
	
	
	public TweenPosition _position;

	public GameObject _alphabetType;
	public GameObject _numberType;
	public UILabel _inputLabel;
	public GameObject _guideLine;
	public GameObject _input;
	int _upperLimit = 0;
	
	/// <summary>
	/// Seconds since the last shift press. Update adds deltaTime every frame, and ShiftKeyAction
	/// compares this value with DOUBLE_CLICK_LIMIT and then resets it.
	/// </summary>
	float _doubleClick;
	private readonly static float DOUBLE_CLICK_LIMIT = 0.25f;
	
	private Shift _shift;
	[SerializeField]
	private UISprite _shiftImage;

	/// <summary>
	/// Indexed by the Shift enum value, so the order must stay ON, OFF, CAPS_LOCK.
	/// </summary>
	readonly private string[] SHIFT_NAME = new string[] {"btn_kyb_shifton", "btn_kyb_shiftoff", "btn_kyb_shiftlock"};
	
	private Mode _mode;

	private enum Mode
	{
		ALPHABET,
		NUMBER
	}

	private enum Shift
	{
		ON,
		OFF,
		CAPS_LOCK
	}

	public string text
	{
		set
		{
			ChangeText(value);
		}
		
		get
		{
			return _inputLabel.text;
		}
	}
	
	void Update()
	{
		_doubleClick += Time.deltaTime;
	}
	
	void OnDestroy()
	{
		// Removes the handler Init added, so the static event no longer calls into a destroyed
		// keyboard.
		AccountManager.returnTips -= ReturnTips;
	}
	
	void Init(string word, int upperLimit, bool hydeInput)
	{
		active = true;
		_position.Play(true);
		text = word;
		_upperLimit = upperLimit;
		name = "keyBoard";
		AccountManager.returnTips += ReturnTips;
		
		SetMode(Mode.ALPHABET);
		
		TipsGUI.SetRenderingRect(GetComponentInChildren<Camera>());
		
		_doubleClick = 0;
		
		// Empty starting text begins with one-shot capitals for the first letter; prefilled text
		// starts in lowercase.
		if (!string.IsNullOrEmpty(word))
		{
			_shift = Shift.OFF;
			_shiftImage.spriteName = SHIFT_NAME[(int)_shift];
		}
		else
		{
			_shift = Shift.ON;
			_shiftImage.spriteName = SHIFT_NAME[(int)_shift];
		}


		// Only hides the input display; typing still updates the label and text.
		if (hydeInput)
		{
			_input.SetActive(false);
		}
	}
	
	public static KeyBoardController Open(string word, int upperLimit, bool hydeInput = false)
	{
		GameObject obj = Resources.Load("Prefab/Item/KeyBoard") as GameObject;
		
		obj = Instantiate(obj, new Vector3(0, 2000, -1 * 10), Quaternion.identity) as GameObject;
		
		KeyBoardController controller = obj.GetComponent<KeyBoardController>();

		controller.Init(word, upperLimit ,hydeInput);
		
		return controller;
	}

	public static KeyBoardController Open(string word, bool hydeInput)
	{
		return Open(word, 30, hydeInput);
	}
	
	public static KeyBoardController Open(bool hydeInput)
	{
		return Open(string.Empty, 30, hydeInput);
	}
	
	public static KeyBoardController Open()
	{
		return Open(string.Empty, 30, false);
	}
	
	public IEnumerator Close()
	{
		_position.Play(false);
		
		// Polls once per second until the tween has moved the panel to y 0 or below, then destroys
		// the whole keyboard object.
		while (_position.transform.localPosition.y > 0)
		{
			yield return new WaitForSeconds(1);
		}
		
		Destroy(gameObject);
	}
	
	void ChangeText(string value)
	{
		_inputLabel.text = value;
		
		if (_inputLabel.text.Length != 0)
		{
			// relativeSize.x times the label scale gives the rendered text width, so the guide
			// line sits just past the last character at a fixed y of 30.
			float length = _inputLabel.relativeSize.x * _inputLabel.transform.localScale.x;

			Vector3 position = new Vector3(_inputLabel.transform.localPosition.x + length,
			                               30, 0);
			
			_guideLine.transform.localPosition = position;
		}
		else
		{
			Vector3 position = new Vector3(_inputLabel.transform.localPosition.x, 30, 0);
			_guideLine.transform.localPosition = position;
		}
	}
	
	void BackKeyAction()
	{
		if (text.Length > 0)
		{
			text = text.Substring(0, text.Length - 1);

			// Deleting back to empty re-arms one-shot shift, unless caps lock is held.
			if (text.Length == 0 && _shift != Shift.CAPS_LOCK)
			{
				_shift = Shift.ON;
				_shiftImage.spriteName = SHIFT_NAME[(int)_shift];
			}
		}
	}
	
	void DoneKeyAction()
	{
		active = false;
		StartCoroutine(Close());
	}
	
	void ShiftKeyAction()
	{
		// Two presses within 0.25 s lock caps whatever the current state. Otherwise OFF becomes
		// ON, and ON or CAPS_LOCK become OFF.
		if (_doubleClick < DOUBLE_CLICK_LIMIT)
		{
			_shift = Shift.CAPS_LOCK;
			_shiftImage.spriteName = SHIFT_NAME[(int)_shift];
		}
		else if (_shift == Shift.OFF)
		{
			_shift = Shift.ON;
			_shiftImage.spriteName = SHIFT_NAME[(int)_shift];
		}
		else
		{
			_shift = Shift.OFF;
			_shiftImage.spriteName = SHIFT_NAME[(int)_shift];
		}
		
		_doubleClick = 0;
	}
	
	void SpeceKeyAction()
	{
		if (_shift == Shift.OFF)
		{
			if (text.Length < _upperLimit || text == null)
			{
				text +=" ";
			}
		}
		else
		{
			if (text.Length < _upperLimit)
			{
				text += " ";
				
				// Only ON is one-shot, so the space uses it up, while CAPS_LOCK stays.
				if (_shift == Shift.ON)
				{
					_shift = Shift.OFF;
					_shiftImage.spriteName = SHIFT_NAME[(int)_shift];
				}
			}
		}
	}
	
	void NormalKeyAction(string pushed)
	{
		if (_shift == Shift.OFF) // Shift off version
		{
			string buttonHeadChar = pushed;
			
			DebugPlayMode.Log(pushed);
			
			if (text.Length < _upperLimit || text == null)
			{
				text += buttonHeadChar;
			}
		}
		else // Shift on version
		{
			string buttonHeadChar = pushed;

			// Input stops growing at _upperLimit characters; with the default 30, the 31st press
			// adds nothing and leaves shift as it was.
			if (text.Length < _upperLimit)
			{
				text += buttonHeadChar.ToUpper();
				
				if (_shift == Shift.ON)
				{
					_shift = Shift.OFF;
					_shiftImage.spriteName = SHIFT_NAME[(int)_shift];
				}
			}
		}
	}
	
	void ButtonMessageReceiver(string buttonName)
	{
		switch (buttonName)
		{
		case "done":
			DoneKeyAction();
			break;
		case "back":
			BackKeyAction();
			break;
		case "space":
			SpeceKeyAction();
			break;
		case "shift":
			ShiftKeyAction();
			break;
		case "change":
			// Mode switching only swaps which key set is visible; text and shift state are kept.
			if (_mode == Mode.ALPHABET)
			{
				SetMode (Mode.NUMBER);
			}
			else
			{
				SetMode (Mode.ALPHABET);
			}
			break;
		// Any other button name is inserted as text, upper-cased when shift is ON or CAPS_LOCK.
		default:
			NormalKeyAction(buttonName);
			break;
		}
	}

	void SetMode(Mode mode)
	{
		if (mode == Mode.ALPHABET)
		{
			_alphabetType.SetActive(true);
			_numberType.SetActive(false);
		}
		else
		{
			_numberType.SetActive(true);
			_alphabetType.SetActive(false);
		}
		
		_mode = mode;
	}
	
	public bool NoneWardCheck()
	{
		if (text == null)
		{
			return true;
		}

		var val = text.Replace(" ", string.Empty);

		return (val.Length == 0) ? true : false;

	}

	/// <summary>
	/// Every returnTips kind destroys the keyboard immediately, skipping the close tween and
	/// without clearing active.
	/// </summary>
	void ReturnTips(AccountManager.ActionRetureKind kind)
	{
		GameObject.Destroy(gameObject);
	}
}
