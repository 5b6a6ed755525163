// Stand-in for NGUI's root, anchor, camera (event system), text helpers and localization. There is
// no screen to fit and no touch but the one a test sets; Localization has no string table loaded,
// so Get answers the key.
using System.Text.RegularExpressions;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { Bottom, Center }

	public Camera uiCamera;
	public Side side = Side.Center;
	public Vector2 pixelOffset = Vector2.zero;
}

public class UICamera : MonoBehaviour
{
	/// A touch (or the mouse) as NGUI tracks it.
	public class MouseOrTouch
	{
		public Vector2 totalDelta;
	}

	/// The touch whose event is being sent (null outside of one).
	public static MouseOrTouch currentTouch;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static Camera currentCamera;
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left }

	static readonly Regex Symbol = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?(?:b|i|u|s|c|sub|sup|url)|url=[^\]]*)\]");

	/// The text without NGUI's markup: colours ([rrggbb], [-]), styles ([b], [/b]...) and links.
	public static string StripSymbols(string text)
	{
		return text == null ? null : Symbol.Replace(text, string.Empty);
	}
}

public static class Localization
{
	public static string language = "English";

	public static string Get(string key) { return key; }
}
