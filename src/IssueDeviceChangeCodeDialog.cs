/*
 * Issues a transfer code for the current player: a password typed on the keyboard is checked every
 * frame against a 4-to-12 letters-or-digits pattern, and OK sends the stored player id and that
 * password through DApiAccess.GetDeviceChangeCode. A DeviceChangeCodeData reply fills the result
 * window with the returned code, the typed password and the expiry in local time; any other reply
 * re-shows the input window. Back and the result OK both restore the borrowed announce text,
 * destroy the dialog's root and hand control back to DeviceChange.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text.RegularExpressions;

using DinosaurLib ;


public class IssueDeviceChangeCodeDialog : MonoBehaviour {

    KeyBoardController          keyBoardController;
    IosKeyBoardController       iosKeyBoardController;

    public const string PB_PATH = "Prefab/Setting/IssueDeviceChangeCodeDialog";

    [SerializeField]
    UILabel                     underAnnounce;

    [SerializeField]
    GameObject                  inputWindow;
    [SerializeField]
    UILabel                     passwardLabel;
    [SerializeField]
    UILabel                     instructLabel;
    [SerializeField]
	GameObject					inputOkButton ;

    [SerializeField]
    GameObject                  resultWindow;
    [SerializeField]
    UILabel                     codeValueLabel;
    [SerializeField]
    UILabel                     passwardValueLabel;
    [SerializeField]
    UILabel                     untilValueLabel;

    /// <summary>
    /// Last validity applied to the instruction colour and OK button, so they are only touched when
    /// the result flips.
    /// </summary>
    bool                        isValidPassward ;
    string                      underAnnouncePrev;

	void Start() {

		CameraRevise.Revise( GetComponent<UIRoot>() );
	}

    /// <summary>
    /// Clears the field and forces a validity refresh, so the OK button starts disabled because an
    /// empty password fails the pattern.
    /// </summary>
    void OnEnable() {

        passwardLabel.text = string.Empty;

        // The caller's announce text is saved before being replaced, and is restored by either
        // exit button.
        underAnnouncePrev = underAnnounce.text;
        underAnnounce.text = "パスワード入力してください(仮設定)" ;


        UpdatePasswardValid( true );

        inputWindow.SetActive( true );
        resultWindow.SetActive( false );
    }


    /// <summary>
    /// The label is set before activation because SetActive(true) triggers OnEnable, which reads
    /// it.
    /// </summary>
    public void Initalize( GameObject announce ) {

        underAnnounce = announce.GetComponentInChildren<UILabel>();

        gameObject.SetActive( true );		
    }


    void Update() {

        if( iosKeyBoardController && iosKeyBoardController.active ) {
            passwardLabel.text = iosKeyBoardController.text ;
        }

        // Unlike the input dialog, validity is checked every frame even with no keyboard open.
        UpdatePasswardValid() ;
    }


    void UpdatePasswardValid( bool isForceUpdate = false ) {

        // The whole text must be 4 to 12 ASCII letters or digits: "ab12" passes, while "abc" (too
        // short) and "ab-12" fail.
        bool        value = Regex.Match(passwardLabel.text, @"^[a-zA-Z0-9]{4,12}$" ).Success;

        if( value != isValidPassward || isForceUpdate ) {
            isValidPassward = value ;

            instructLabel.color = isValidPassward ? Color.black : Color.red ;
            inputOkButton.GetComponent<Collider>().enabled = isValidPassward;

            inputOkButton.GetComponent<ButtonBase>().InitColorRegister( Color.white ) ;
            inputOkButton.GetComponent<ButtonBase>().ChangeColor( !isValidPassward );
        }
    }




	public void ButtonMessageReceiver (String buttonName){

        switch( buttonName ) {

            case "InputFrame" :
                ShowKeyBoard() ;
                break ;

			case "InputOkButton" :
				// The input window is hidden before the request; only a reply without code data
				// brings it back.
				inputWindow.SetActive( false );

                Issue() ;
                break ;


            // Same handling as BackButton: restore the announce text, destroy the root, return to
            // DeviceChange.
            case "ResultOkButton" :
                underAnnounce.text = underAnnouncePrev;
            	Destroy( gameObject.transform.root.gameObject ) ;

            	FindObjectOfType<DeviceChange>().BackToDeviceChange() ;
            	break ;



			case "BackButton" :

            	underAnnounce.text = underAnnouncePrev;

            	Destroy( gameObject.transform.root.gameObject ) ;

            	FindObjectOfType<DeviceChange>().BackToDeviceChange() ;
				break ;



            default:
                DebugPlayMode.LogError( "ERROR: IssueDeviceChangeCodeDialog.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング" );
                break;
		}
	}


    void ShowKeyBoard() {

        iosKeyBoardController = IosKeyBoardController.Open( TouchScreenKeyboardType.NumberPad ) ;
    }
    
    
    void Issue() {

        StartCoroutine( IssueDeviceChangeCode() ) ;
    }



    IEnumerator IssueDeviceChangeCode() {

        DApiAccess cAccess = gameObject.AddComponent<DApiAccess>() ;

        cAccess.SetSendMsg( gameObject, "IssueDeviceChangeCodeReceiver" ) ;

        // The player id comes from AccountManager storage, not from any input.
        yield return StartCoroutine( cAccess.GetDeviceChangeCode( AccountManager.GetStoragePlayerId(), passwardLabel.text ) ) ;
    }

    void IssueDeviceChangeCodeReceiver( DApiAccessResult p ) {

        string log = String.Format( "IssueDeviceChangeCodeReceiver code:{0} p:{1}", p.code, p.msg );
        DebugPlayMode.Log( log ) ;

        // On failure only the input window returns; the typed password stays and no retry message
        // is shown.
        if( !( p.apiObjData is DeviceChangeCodeData ) ) {
            inputWindow.SetActive( true );
            return ;
        }

        DeviceChangeCodeData    deviceChangeCodeData = (DeviceChangeCodeData) p.apiObjData ;

        ChangeResult( deviceChangeCodeData ) ;
    }



    void ChangeResult( DeviceChangeCodeData deviceChangeCodeData ) {


        inputWindow.SetActive( false );
        resultWindow.SetActive( true );

        codeValueLabel.text = deviceChangeCodeData.continueId ;
        // The shown password is the one typed here, since the reply carries only the code and
        // date.
        passwardValueLabel.text = passwardLabel.text ;
        // The expiry is shown in the device's local time, formatted with a 24-hour clock.
        untilValueLabel.text = deviceChangeCodeData.continueDate.ToLocalTime().ToString("yyyy/MM/dd HH:mm:ss") ;
    }
}
