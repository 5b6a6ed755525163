/*
 * Turns a settings screen into a scrolling text reader. Show hides the tab controls, shows a back
 * button and saves the current title and footer. It then clears the table and fills it from a text
 * resource chosen by document type and device language. Hide restores the controls and the saved
 * texts. Terms documents go through BuildLabelWithExecString, which makes a label per segment and
 * turns the marker segment into a link button rooted at the settings UI given to SetReference.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextScrollView : MonoBehaviour
{

    [SerializeField]
    private GameObject _tabContainer;

    [SerializeField]
    private GameObject _tabItems;

    [SerializeField]
    private GameObject _backButton;

    [SerializeField]
    private GameObject _closeButton;

    /// <summary>
    /// Set through SetReference and used as the root of the link button, so it must be set before
    /// Show is called for the terms.
    /// </summary>
    private MainSettingUI _settingRef;

    [SerializeField]
    private UILabel _title;

    [SerializeField]
    private UILabel _footer;

    [SerializeField]
    private UITable _table;

    [SerializeField]
    private GameObject _labelPrefab;
    
    [SerializeField]
    private GameObject _labelButtonPrefab;

    [SerializeField]
    private UIScrollView _scrollView;

    [SerializeField]
    private UIScrollBar _scrollBar;

    public enum TextType
    {
        PrivacyPolicy = 0,
        TermsOfContract,
        PrepaidVirtualCurrency,
    };

    private string _previousTitle = string.Empty;
    private string _previousFooter = string.Empty;

    void Start()
    {
        // Alphabetic sorting lets the zero-padded object names decide the paragraph order.
        _table.sorting = UITable.Sorting.Alphabetic;
    }

    public void SetReference( MainSettingUI setRef )
    {
        _settingRef = setRef;
    }

    public void Show( TextType type )
    {
        // Saved so Hide can put back the title and footer that Show overwrites.
        _previousTitle = _title.text;
        _previousFooter = _footer.text;
        _tabContainer.SetActive( false );
        _tabItems.SetActive( false );
        _backButton.SetActive( true );
        _closeButton.SetActive( false );

        var panel = GetComponent< UIPanel >();

        // Forces the panel to refresh now so that the width and height read below are current.
        panel.SetDirty();
        panel.Update();

        NGUITools.DestroyChildren( _table.transform );

        _scrollView.ResetPosition();

        // Prefab widths are set before any labels are instantiated, so each new label wraps 20
        // units inside the panel width.
        _labelPrefab.GetComponent< UILabel >().width = ( int )panel.width - 20;
        _labelButtonPrefab.GetComponent< UILabel >().width = ( int )panel.width - 20;

        _scrollBar.foregroundWidget.height = ( int )panel.height * 5;
        _scrollBar.backgroundWidget.height = ( int )panel.height * 5;
        _scrollBar.ForceUpdate();

        _footer.text = "© Jalnorix, Inc. All rights reserved.";
        
        TextAsset tempText = null;
        
        switch( type )
        {
            case TextType.PrivacyPolicy:
                _title.text = Localization.Get( "SettingPrivacy" );

                // Any language code other than JA gets the English file.
                if( PlatformManager.GetLocalLanguageCode() == "JA" )
                {
                    TextUtil.LoadTextToUITable( _table, _labelPrefab, Resources.Load< TextAsset >( "Files/PrivacyPolicyJP" ), '&' );
                }
                else
                {
                    TextUtil.LoadTextToUITable( _table, _labelPrefab, Resources.Load< TextAsset >( "Files/PrivacyPolicyEN" ), '&' );    
                }

                break;

            case TextType.TermsOfContract:

                _title.text = Localization.Get( "SettingTerms" );

                if( PlatformManager.GetLocalLanguageCode() == "JA" )
                {
                    tempText = Resources.Load<TextAsset>("Files/TermsOfContractJPAndroid");
                    
                    TextUtil.AddLabelObjectToUITable( _table, BuildLabelWithExecString( tempText, '&' ) );
                }
                else
                {
                    tempText = Resources.Load<TextAsset>("Files/TermsOfContractENAndroid");

                    TextUtil.AddLabelObjectToUITable( _table, BuildLabelWithExecString( tempText, '&' ) );
                }

                break;

            // This type loads the same file for every language.
            case TextType.PrepaidVirtualCurrency:
                _title.text = Localization.Get( "SettingPrepaid" );
                TextUtil.LoadTextToUITable( _table, _labelPrefab, Resources.Load< TextAsset >( "Files/PrepaidVirtualCurrencyJP" ), '&' );

                break;
        }

        // Reset again after filling, because the content size has changed.
        _scrollView.ResetPosition();
    }

    private GameObject[] BuildLabelWithExecString( TextAsset tAsset, char delimiter )
    {
        string[] contents = tAsset.ToString().Split( delimiter );

        List<GameObject> returnObjects = new List<GameObject>();
        
        for( int i = 0; i < contents.Length; i++ )
        {
            GameObject newObj = null;

            // Only a segment exactly equal to ExecMethod, with no surrounding spaces or newlines,
            // becomes the link button; every other segment becomes plain text.
            if( contents[i] == "ExecMethod" )
            {
                newObj = ( GameObject )Instantiate( _labelButtonPrefab );
                newObj.GetComponent<ButtonBase>()._root = _settingRef.gameObject;
                newObj.name = "PrivacyTextButton";
                newObj.GetComponent< UILabel >().color = Color.blue;
                UILabel labelComponent = newObj.GetComponent< UILabel >();
                string textContent = Localization.Get( "ContractPrivacyPolicyLink" );
                newObj.GetComponent< UILabel >().text = textContent;
                labelComponent.text = textContent;
            }
            else
            {
                newObj = ( GameObject )Instantiate( _labelPrefab );
                newObj.name = string.Empty;
                newObj.GetComponent< UILabel >().text = contents[i];
            }

            // The three-digit position prefix keeps the text order under the table's alphabetic
            // sort. For example, if the third segment is the marker, it is named
            // 003PrivacyTextButton, while plain segments are named just 001, 002 and so on.
            newObj.name = string.Format( "{0:D3}", ( i + 1 ) ) + newObj.name;
            returnObjects.Add( newObj );
        }

        return returnObjects.ToArray();
    }

    public void Hide()
    {
        _tabContainer.SetActive( true );
        _tabItems.SetActive( true );
        _backButton.SetActive( false );
        _closeButton.SetActive( true );

        _title.text = _previousTitle;
        _footer.text = _previousFooter;

        _scrollView.ResetPosition();
    }
}
