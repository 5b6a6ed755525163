/*
 * Wraps the system TouchScreenKeyboard in a prefab-backed singleton. Open instantiates the prefab,
 * whose Awake stores it as the static instance, and then opens the native keyboard on that
 * instance. Update copies the keyboard text into inputText each frame until the keyboard reports
 * done. CloseKeyBoard then drops the keyboard reference and clears active. Reading text gives the
 * input cut to LIMIT characters with its spaces removed.
 */
using UnityEngine;

public class IosKeyBoardController : MonoBehaviour {

    private TouchScreenKeyboard keyboard;

    private static IosKeyBoardController instance;

    public bool active;

    /// <summary>
    /// Maximum characters kept by the text getter; a 14-character input keeps only its first 10.
    /// </summary>
    public const int LIMIT = 10;

    string inputText = string.Empty;

    public string text
    {
        set
        {
            ChangeText(value);
        }

        get
        {
            return GetInputText();
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (keyboard != null)
        {
            if (keyboard.done)
            {
                CloseKeyBoard();
            }
            else
            {
                // Text is sampled only while the keyboard is open, so after done or CloseKeyBoard
                // the last copy stays in inputText.
                inputText = keyboard.text;
            }
        }
    }

    public static IosKeyBoardController Open(string word, TouchScreenKeyboardType touchType = TouchScreenKeyboardType.ASCIICapable)
    {
        DebugPlayMode.Log("IosKeyBoardController open");

        GameObject obj = Resources.Load("Prefab/Item/IosKeyBoard") as GameObject;

        obj = Instantiate(obj, new Vector3(0, 2000, -1 * 10), Quaternion.identity) as GameObject;

        IosKeyBoardController controller = obj.GetComponent<IosKeyBoardController>();

        // If the prefab is active, Instantiate runs Awake before returning, so instance already
        // refers to the new object here.
        instance.keyboard = TouchScreenKeyboard.Open(word, touchType, false, false, false);
        instance.active = true;

        return instance;
    }

    public static IosKeyBoardController Open(TouchScreenKeyboardType touchType = TouchScreenKeyboardType.ASCIICapable)
    {
        return Open(string.Empty, touchType);
    }

    public static void CloseKeyBoard()
    {
        DebugPlayMode.Log("IosKeyBoardController close");
        instance.active = false;
        instance.keyboard = null;
    }


    /// <summary>
    /// Checks the whole raw input, not the truncated getter value; null or only spaces gives true.
    /// </summary>
    public bool NoneWardCheck()
    {
        if (inputText == null)
        {
            return true;
        }

        var val = inputText.Replace(" ", string.Empty);

        return (val.Length == 0) ? true : false;

    }

    void ChangeText(string value)
    {
        inputText = value;
    }

    /// <summary>
    /// Truncation happens before spaces are removed. "ab cdefghijkl" (13 chars) is cut to "ab
    /// cdefghi" and returned as "abcdefghi", 9 characters.
    /// </summary>
    string GetInputText()
    {
        string text = string.Empty;

        if (inputText.Length <= LIMIT)
        {
            text = inputText;
        }
        else
        {
            text = inputText.Substring(0, LIMIT);
        }

        text = text.Replace(" ", string.Empty);

        return text;

    }
}
