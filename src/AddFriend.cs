/*
 * Builds the panel of friend-invite, ID-entry and official-page buttons, and sends the player to
 * external pages. Awake turns the saved player id into text, encrypts it, Base64-encodes and
 * URL-escapes it into euid, and starts or reactivates the Facebook SDK. Start picks the Japanese
 * or English button set by language and places it in slots taken from the Japanese buttons,
 * depending on friendInviteAccess. It then hides the other set. ButtonMessageReceiver sends the
 * plain id with os on invite buttons and euid on ID buttons, so Awake must run before an ID button
 * is pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using DinosaurLib;
using System;
using System.Security.Cryptography;
using System.Text;
using Facebook.Unity;

public class AddFriend : MonoBehaviour
{
 
	public UIAnchor topAnchor;
	private static string uid;
	static string sKy = "YOUR_32_BYTE_KEY_PLACEHOLDER____";
	static string sIV = "YOUR_32_BYTE_IV_PLACEHOLDER_____";
	/// <summary>
	/// Stays empty until Awake fills it; the ID buttons append it to their page address as is.
	/// </summary>
	string euid = string.Empty;
	string os = "android";
	

	[SerializeField]private GameObject _officialTwitter;
	[SerializeField]private GameObject _friendinvite;
	[SerializeField]private GameObject _idinsert;
	[SerializeField]private GameObject _friendinvitebig;
	[SerializeField]private GameObject _officialFacebook;
	[SerializeField]private GameObject _friendinviteen;
	[SerializeField]private GameObject _idinserten;
	[SerializeField]private GameObject _friendinvitebigen;
	static Dictionary<string, int> hoe;

	private void Awake ()
	{
		// PlayerPrefs.GetInt returns 0 when the key is absent, so a missing id is still turned
		// into text and encrypted.
		uid = PlayerPrefs.GetInt("SAVE_PLAYER_ID").Parse();
		// Base64 output can hold +, / and =, which EscapeURL encodes so the value survives as a
		// query parameter.
		euid = WWW.EscapeURL( EncryptRJ256(sKy, sIV, uid));
		if (!FB.IsInitialized) {
			// InitCallback runs when initialization ends; OnHideUnity is called when the SDK hides
			// or shows the game and pauses time by setting the time scale to 0.
			FB.Init (this.InitCallback, this.OnHideUnity);
		} else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp ();
		}
	}
	private  void InitCallback ()
	{
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			FB.ActivateApp ();
		} else {
			Debug.LogWarning("Failed to Initialize FacebookSDK");
		}
	}
	
	private  void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

    void Start ()
	{
		// Three layout slots are captured from the Japanese buttons' current x and y; any button
		// later placed from them gets z 0.
		Vector3 officialtwitter, firientvite, idinsert;
		officialtwitter = new Vector3 (_officialTwitter.transform.localPosition.x, _officialTwitter.transform.localPosition.y);
		firientvite = new Vector3 (_friendinvite.transform.localPosition.x, _friendinvite.transform.localPosition.y);
		idinsert = new Vector3 (_idinsert.transform.localPosition.x, _idinsert.transform.localPosition.y);
		//言語の初期化
		if (Util.GetLanguage () == Util.Language.Japanese) {
			Debug.LogWarning ("Japanese Init");
			if (DApiReceiverData.playerData.friendInviteAccess) {
				// With invite access the small invite button is dropped. The big one takes the
				// official page's slot, the ID button keeps its own slot, and the official page
				// button moves to the fixed point (-269, -761).
				firientvite = idinsert;
				idinsert = new Vector3 (-269, -761);
				_friendinvitebig.transform.localPosition = officialtwitter;
				_idinsert.transform.localPosition = firientvite;
				_officialTwitter.transform.localPosition = idinsert;
				_friendinvite.SetActive (false);
			} else {
				// Without invite access each button goes back to its own slot and the big invite
				// button is hidden.
				_officialTwitter.transform.localPosition = officialtwitter;
				_friendinvite.transform.localPosition = firientvite;
				_idinsert.transform.localPosition = idinsert;
				_friendinvitebig.SetActive (false);
			}
			_officialFacebook.gameObject.SetActive (false);
			_friendinviteen.gameObject.SetActive (false);
			_idinserten.gameObject.SetActive (false);
			_friendinvitebigen.gameObject.SetActive (false);
		} else {
			Debug.LogWarning ("English Init");
			if (DApiReceiverData.playerData.friendInviteAccess) {
				firientvite = idinsert;
				idinsert = new Vector3 (-269, -761);
				// The English set follows the same rules but is placed into the Japanese buttons'
				// slots, with the Facebook button taking the Twitter button's place.
				_friendinvitebigen.transform.localPosition = officialtwitter;
				_idinserten.transform.localPosition = firientvite;
				_officialFacebook.transform.localPosition = idinsert;
				_friendinviteen.SetActive (false);
			} else {
				_officialFacebook.transform.localPosition = officialtwitter;
				_friendinviteen.transform.localPosition = firientvite;
				_idinserten.transform.localPosition = idinsert;
				_friendinvitebigen.SetActive (false);
			}
			_officialTwitter.gameObject.SetActive (false);
			_friendinvite.gameObject.SetActive (false);
			_idinsert.gameObject.SetActive (false);
			_friendinvitebig.SetActive (false);
		}

		Debug.Log (euid);
    }

	private  void Update ()
	{
		 
	}

    void OnEnable()
    {
        topAnchor.enabled = true;
		
    }

    #region ButtonMessageReceiver

    /// <summary>
    /// The small and big invite buttons of one language open the same page, and the Japanese and
    /// English variants differ only in page_id. Unknown names are only logged.
    /// </summary>
    public void ButtonMessageReceiver(string buttonName)
    {
        switch (buttonName)
        {
        	case "OfficialTwitter":
				Application.OpenURL("https://twitter.com/example_game_app");
				break;
			case "OfficialFacebook":
				Application.OpenURL("https://www.facebook.com/example-game-page/");
				break;
			case "FriendInvite":
				Application.OpenURL("http://wiki.game-site.example/?page_id=447&id="+PlayerPrefs.GetInt("SAVE_PLAYER_ID").Parse()+"&os="+os);
				break;
			case "FriendInviteEN":
				Application.OpenURL("http://wiki.game-site.example/?page_id=570&id="+PlayerPrefs.GetInt("SAVE_PLAYER_ID").Parse()+"&os="+os);
				break;
			case "FriendInviteBig":
				Application.OpenURL("http://wiki.game-site.example/?page_id=447&id="+PlayerPrefs.GetInt("SAVE_PLAYER_ID").Parse()+"&os="+os);
				break;
			case "FriendInviteBigEN":
				Application.OpenURL("http://wiki.game-site.example/?page_id=570&id="+PlayerPrefs.GetInt("SAVE_PLAYER_ID").Parse()+"&os="+os);
				break;
			case "IDInsert":
				Application.OpenURL("http://wiki.game-site.example/?page_id=455&id="+euid);
				break;
			case "IDInsertEN":
				Application.OpenURL("http://wiki.game-site.example/?page_id=574&id="+euid);
				break;
       	default:
            DebugPlayMode.LogError("ERROR: FriendApplication.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
            break;
        }
    }

    #endregion


	/// <summary>
	/// Encrypts text with Rijndael in CBC mode with PKCS7 padding and a 256-bit block, a block size
	/// AES does not offer, and returns Base64. Key and IV are the UTF-8 bytes of the given strings,
	/// so each must encode to 32 bytes to match KeySize and BlockSize. Example: "12345" is 5 bytes
	/// and is padded to one 32-byte block, which gives 44 Base64 characters.
	/// </summary>
	public static string EncryptRJ256( string prm_key, string prm_iv, string prm_text_to_encrypt)
	{
		
		string SToEncrypt = prm_text_to_encrypt;
		
		RijndaelManaged RijndaelCipher = new RijndaelManaged();
		
		RijndaelCipher.Padding = PaddingMode.PKCS7;
		RijndaelCipher.Mode = CipherMode.CBC;
		RijndaelCipher.KeySize = 256;
		RijndaelCipher.BlockSize = 256;
		
		byte[] plainText;
		byte[] EncryptedData;
		byte[] Key = new byte [0];
		byte[] IV = new byte [0];
		Key = Encoding.UTF8.GetBytes(prm_key);
		IV = Encoding.UTF8.GetBytes(prm_iv);
		
		ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(Key, IV);
		
		System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream();
		
		CryptoStream csEncrypt = new CryptoStream(msEncrypt, Encryptor, CryptoStreamMode.Write);
		
		plainText = System.Text.Encoding.UTF8.GetBytes(SToEncrypt);
		csEncrypt.Write(plainText, 0, plainText.Length);
		// FlushFinalBlock writes the padded last block; without it the output would lack its final
		// block.
		csEncrypt.FlushFinalBlock();
		
		
		
		EncryptedData = msEncrypt.ToArray();
		return Convert.ToBase64String(EncryptedData);
		
		
	}
	
	
}
