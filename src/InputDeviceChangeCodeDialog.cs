/*
 * Drives a three-step device transfer: the player types a code and a password on a numeric
 * keyboard, a status-2 reply to a mode-1 request shows the account's name and level for
 * confirmation, and a status-1 reply to a mode-2 request shows the result window, whose OK button
 * quits the app. ChangeInput, ChangeConfirm and ChangeResult each switch to one of the three
 * windows and hide the other two. Replies come back to ConfirmReceiver or DeviceChangeReceiver,
 * named as strings to DApiAccess.SetSendMsg, and any failure sets isRetry and returns to input.
 * The announce label belongs to another object; its text is saved on enable and restored on Back.
 */
using UnityEngine;
using System;
using System.Collections;

using DinosaurLib ;


public class InputDeviceChangeCodeDialog : MonoBehaviour {

	//===================================================================================

	KeyBoardController			keyBoardController ;
	IosKeyBoardController		iosKeyBoardController ;

//====================================================================================


	public const string PB_PATH = "Prefab/Setting/InputDeviceChangeCodeDialog";


    [SerializeField]
    UILabel                     underAnnounce;

	/// <summary>
	/// Text the borrowed announce label held when the dialog was enabled, written back on Back so
	/// the caller's message returns.
	/// </summary>
	string						underAnnouncePrev ;

	[SerializeField]
    GameObject                  inputWindow ;

    [SerializeField]
    UILabel                     codeLabel;
    [SerializeField]
    UILabel                     passwardLabel;
    [SerializeField]
    UILabel                     instructLabel ;
	[SerializeField]
	GameObject					inputOkButton ;

	
	[SerializeField]
	GameObject					confirmWindow ;

    [SerializeField]
    UILabel                     playerNameLabel;
    [SerializeField]
    UILabel                     levelLabel;


	[SerializeField]
	GameObject					resultWindow ;


    [SerializeField]
    GameObject                  backButton;



    string                      deviceChangeCode = "c" ;
    string                      deviceChangePassward = "p" ;

	/// <summary>
	/// Set after any failed reply and never cleared here, so every later ChangeInput shows the red
	/// instruction and the retry message.
	/// </summary>
	bool						isRetry = false ;


    /// <summary>
    /// Label that keyboard text is copied into, picked by which input frame was tapped;
    /// ShowKeyBoard always runs after it is assigned, so Update never reads it while null.
    /// </summary>
    UILabel                     inputLabel;

    /// <summary>
    /// Last validity pushed to the OK button, so the button is only touched when the result flips.
    /// </summary>
    bool                        isValidCodeAndPassward ;

	void Start() {

		CameraRevise.Revise( GetComponent<UIRoot>() );
	}

	void OnEnable() {

		// The announce text must be saved before ChangeInput overwrites it.
		underAnnouncePrev = underAnnounce.text ;
		ChangeInput() ;
	}



	/// <summary>
	/// The label is assigned before activation because SetActive(true) runs OnEnable, which reads
	/// that label; on an object that is already active OnEnable does not run again.
	/// </summary>
	public void Initalize( GameObject announce ) {
		underAnnounce = announce.GetComponentInChildren<UILabel>() ;

		gameObject.SetActive( true );		
	}

    void Update() {
        
        // While the iOS keyboard is open, its text is mirrored into the chosen label each frame,
        // and validity is rechecked so the OK button follows typing.
        if( iosKeyBoardController && iosKeyBoardController.active ) {
            inputLabel.text = iosKeyBoardController.text ;
            UpdateCodeAndPasswardValid() ;
        }
    }

    void UpdateCodeAndPasswardValid( bool isForceUpdate = false ) {

        // Valid only means both labels are non-empty; no format is checked.
        bool        value = ( codeLabel.text != string.Empty ) && ( passwardLabel.text != string.Empty ) ;

        // The forced path re-applies the button state even when it has not changed, as after
        // ChangeInput clears both fields while the stored flag is already false.
        if( value != isValidCodeAndPassward || isForceUpdate ) {
            isValidCodeAndPassward = value ;

            // Disabling the collider is what blocks taps; the colour change below only reflects
            // the state.
            inputOkButton.GetComponent<Collider>().enabled = isValidCodeAndPassward;

            inputOkButton.GetComponent<ButtonBase>().InitColorRegister( Color.white ) ;
            inputOkButton.GetComponent<ButtonBase>().ChangeColor( !isValidCodeAndPassward );
        }
    }


	public void ButtonMessageReceiver (String buttonName){

        switch( buttonName ) {

            // Both frames open the same numeric keyboard; only the label that receives the text
            // differs.
            case "CodeInputFrame":
                inputLabel = codeLabel ;
                ShowKeyBoard();
                break ;
            case "PassInputFrame":
                inputLabel = passwardLabel ;
                ShowKeyBoard();
                break ;


            case "InputOkButton" :
                // The input window is hidden before the request starts; a failed reply brings it
                // back through ChangeInput.
                inputWindow.SetActive( false );

                StartCoroutine( Confirm() ) ;
                break ;


            case "ConfirmOkButton":
                confirmWindow.SetActive( false );
                
                StartCoroutine( DeviceChange() ) ;
                break ;



            // Once a transfer has completed, the app quits instead of going back to the settings
            // screen.
            case "ResultOkButton" :
            	resultWindow.SetActive( false );
            	Application.Quit() ;

            	break ;
                

            case "BackButton" :

				// Destroy takes effect at the end of the frame, so the DeviceChange lookup below
				// still runs in this call after the root is queued for removal.
				underAnnounce.text = underAnnouncePrev;

                Destroy( gameObject.transform.root.gameObject ) ;

            	FindObjectOfType<DeviceChange>().BackToDeviceChange() ;
                break ;

            default:
                DebugPlayMode.LogError( "ERROR: InputDeviceChangeCodeDialog.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング" );
                break;
		}
	}

    void ShowKeyBoard() {

        // Each tap opens a new keyboard and replaces the stored controller.
        iosKeyBoardController = IosKeyBoardController.Open( TouchScreenKeyboardType.NumberPad ) ;
    }


    void ChangeInput() {

        codeLabel.text = string.Empty;
        passwardLabel.text = string.Empty;
        UpdateCodeAndPasswardValid( true );

        // Color.clear hides the instruction on first entry, red shows it after a failure, and the
        // announce text picks its retry or normal message by the same flag.
        instructLabel.color = ( isRetry ) ? Color.red : Color.clear ;
        underAnnounce.text = ( isRetry ) ? "入力が間違えているか期限切れです。確認または問い合わせして下さい(仮設定)" : "引き継ぎIDとパスワードを入力してください(仮設定)" ;


        inputWindow.SetActive( true );
        confirmWindow.SetActive( false );
        resultWindow.SetActive( false );
    }


    IEnumerator Confirm() {

        // A new DApiAccess component is added for each request, and its reply is sent to the
        // method named in SetSendMsg.
        DApiAccess cAccess = gameObject.AddComponent<DApiAccess>() ;

        cAccess.SetSendMsg( gameObject, "ConfirmReceiver" ) ;

        // Mode 1 sends the password, then the code, with the auth token.
        yield return StartCoroutine( cAccess.GetDeviceChange( 1, passwardLabel.text, codeLabel.text, AccountManager.GetAuthenticationToken() ) ) ;
    }


    void ConfirmReceiver( DApiAccessResult p ) {

        string log = String.Format( "DeviceChangeReceiver code:{0} p:{1}", p.code, p.msg );
        DebugPlayMode.Log( log ) ;

        // The as cast yields null for a missing or differently typed payload, which then takes the
        // retry path.
        DeviceChangeData    deviceChangeData = p.apiObjData as DeviceChangeData ;

        // Only status 2 moves on to the confirm window. Any other status, or a failed request,
        // goes back to input with both fields cleared.
        if( deviceChangeData != null && deviceChangeData.status == 2 ) {
            ChangeConfirm( deviceChangeData ) ;
        }
        else {
            isRetry = true ;
            ChangeInput() ;
        }
    }

    
    void ChangeConfirm( DeviceChangeData deviceChangeData ) {


		underAnnounce.text = "引き継ぎ中は前端末でアクセスしないでください(仮設定)" ;


        playerNameLabel.text = deviceChangeData.nickName ;
        // The level is derived from total experience, e.g. a CalcLv result of 12 shows "Lv12".
        levelLabel.text = "Lv" + CalcPlayerLv.CalcLv( deviceChangeData.totalExp ).ToString() ;

        inputWindow.SetActive( false );
        confirmWindow.SetActive( true );
        resultWindow.SetActive( false );
    }



    IEnumerator DeviceChange() {

        DApiAccess cAccess = gameObject.AddComponent<DApiAccess>() ;

        cAccess.SetSendMsg( gameObject, "DeviceChangeReceiver" ) ;

        // Same call as Confirm with mode 2, reusing the texts that are still in both labels.
        yield return StartCoroutine( cAccess.GetDeviceChange( 2, passwardLabel.text, codeLabel.text, AccountManager.GetAuthenticationToken() ) ) ;
    }



    /// <summary>
    /// Only status 1 (moved to this device) shows the result window. Any other status, or a failed
    /// request, goes back to input with both fields cleared, as ConfirmReceiver does.
    /// </summary>
    void DeviceChangeReceiver( DApiAccessResult p ) {

        // The log prefix matches the one ConfirmReceiver writes, so both replies log under the
        // same name.
        string log = String.Format( "DeviceChangeReceiver code:{0} p:{1}", p.code, p.msg );
        DebugPlayMode.Log( log ) ;

        DeviceChangeData    deviceChangeData = p.apiObjData as DeviceChangeData ;

        if( deviceChangeData != null && deviceChangeData.status == 1 ) {
            ChangeResult( deviceChangeData ) ;
        }
        else {
            isRetry = true ;
            ChangeInput() ;
        }
    }
    

    /// <summary>
    /// Back is hidden, so the result OK button, which quits, is the only way out; the settings
    /// screen's other banners are hidden as well.
    /// </summary>
    void ChangeResult( DeviceChangeData deviceChangeData ) {


        backButton.SetActive( false ) ;

		// 他のバナーリンクは一旦消し
		FindObjectOfType<MainSettingUI>().HideOtherBg() ;


        inputWindow.SetActive( false );
        confirmWindow.SetActive( false );
        resultWindow.SetActive( true );
    }
}
