/*
 * Shows one button that sends a guild search through DApiAccess, with the reply directed to a
 * method named SetGuildBaseInfo on this GameObject.
 */
using UnityEngine;

public class GuildSample : MonoBehaviour {
	
	//-------------------------------------------------------------------------
	// Use this for initialization
	void Start () {
		
	}
	
	//-------------------------------------------------------------------------
	void OnGUI () 
	{
		int diffPosY = 20;
		int posY = 50;
		int height = 17;	

		if (GUI.Button (new Rect (10, posY, 200, height), "SearchGuild")) 
		{
			SearchGuild();
		}
	}	
	
	//-------------------------------------------------------------------------
	/**
	 * ギルド情報を取得する.
	 */
	void SearchGuild ()
	{
		// A new DApiAccess component is added on every press rather than looked up and reused.
		DinosaurLib.DApiAccess dApiAccess = this.gameObject.AddComponent<DinosaurLib.DApiAccess>();
		
		dApiAccess.SetSendMsg (this.gameObject, "SetGuildBaseInfo");
		
		//引数作成
		DinosaurLib.GuildBaseInfoSearch param = new DinosaurLib.GuildBaseInfoSearch ();
		// Search filter: empty name and region, 1 to 50 members, a joining-point minimum of 0, and
		// type false.
		param.guildName = "";
		param.localCountryCode = ""; //地域
		param.memberMin = 1; //ギルド人数下限
		param.memberMax = 50; //ギルド人数上限
		param.necPointMin = 0; //加入必要ポイント下限
		param.type = false; //公開設定
		
		//引数セット
		StartCoroutine (dApiAccess.searchGuild (123, param));
	}
}
