// Stand-in for the unity-webview plug-in: there is no browser, so no page is loaded or shown and
// no script message comes back.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false) { }

	public void LoadURL(string url) { }

	public void EvaluateJS(string js) { }

	public void SetMargins(int left, int top, int right, int bottom) { }

	public void SetVisibility(bool v) { }
}
