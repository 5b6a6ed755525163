/*
 * Shows a web page over the settings screen. LaunchPage hides the tab controls, shows a back
 * button and builds a WebViewObject child. ClosePage restores the controls and destroys that page.
 * Only the most recent page is held in _currentPage.
 */
using UnityEngine;

public class WebViewManager : MonoBehaviour
{
    private WebViewObject _currentPage;

    [SerializeField]
    private GameObject _tabItems;

    [SerializeField]
    private GameObject _tabContainer;

    [SerializeField]
    private GameObject _closeButton;

    [SerializeField]
    private GameObject _backButton;

    public void LaunchPage( string url, Vector4 margin )
    {
        _tabItems.SetActive( false );
        _tabContainer.SetActive( false );
        _closeButton.SetActive( false );
        _backButton.SetActive( true );

        MakeWebView( url, margin );
    }

    public void ClosePage()
    {
        _tabItems.SetActive( true );
        _tabContainer.SetActive( true );
        _closeButton.SetActive( true );
        _backButton.SetActive( false );

        Destroy( _currentPage.gameObject );
    }
    public void MakeWebView( string url, Vector4 margin )
    {
        var go = new GameObject();
        go.transform.parent = this.transform;
        var webViewObject = go.AddComponent<WebViewObject>();

        _currentPage = webViewObject;

        webViewObject.Init(
            (msg) => 
            {
                Debug.Log(msg);
            },
            false,
            string.Empty,
            null,
            null,
            false);

        webViewObject.LoadURL(url);

        // Margins are given in hundredths of the screen. On a 1920-pixel-wide screen, view_width
        // is 19, so a margin.x of 5 gives a 95-pixel left margin. Integer division and the int
        // casts drop any fractions.
        var view_width = Screen.width / 100;
        var view_height = Screen.height / 100;

        webViewObject.SetMargins(
            view_width * (int)margin.x,
            view_height * (int)margin.y,
            view_width * (int)margin.z,
            view_height * (int)margin.w);

        webViewObject.SetVisibility(true);
    }
}
