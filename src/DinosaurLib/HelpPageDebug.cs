/*
 * Debug command that creates a new GameObject with a WebViewObject, loads a fixed web page with
 * zero margins and makes the view visible.
 */
using UnityEngine;
namespace DinosaurLib
{
    public class HelpPageDebug : DebugCommander
    {
        public override void Take()
        {
            string url = "http://www.google.com/";
            WebViewObject webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
            webViewObject.Init(
                (msg) =>
                {
                    // A clicked message from the page hides the view, but the object stays in the
                    // scene, so each Take adds another one.
                    if (msg == "clicked")
                    {
                        webViewObject.SetVisibility(false);
                    }
                },
                false,
                string.Empty,
                null,
                null,
                false);
            webViewObject.LoadURL(url);
            webViewObject.SetMargins(0, 0, 0, 0);
            webViewObject.SetVisibility(true);
        }
        public override string name
        {
            get
            {
                return "Open Help Page";
            }
        }
    }
}
