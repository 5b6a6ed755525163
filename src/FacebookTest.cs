/*
 * Requests the friends list with 200-pixel picture fields from the Facebook Graph API, appending
 * an access token, and parses the response text into the static data field with LitJson.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class FacebookTest : MonoBehaviour {
	public static Data		data;
	
	public static IEnumerator GetFriendsList()
	{
		string jsonString;
		string url		= "https://graph.facebook.com/me/friends?fields=picture.width(200).height(200)&locale=en_US&access_token=";
		url				+= GetAccesstokenTest();
		
		WWW					www			= new WWW(url);
		DebugPlayMode.Log ("now processing: facebook graph adi");
		
		// Must be driven as a coroutine; data keeps its old value until the request completes.
		yield return www;
		
		jsonString		= www.text;
		data			= JsonMapper.ToObject<Data>(jsonString);
	}

	static string GetAccesstokenTest()
	{
		return "YOUR_ACCESS_TOKEN";
	}

	public static void CreateFaceAtlas()
	{
		UIAtlas		atlas	= new UIAtlas();
	}
}
