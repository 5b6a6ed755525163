/*
 * Debug command that deletes all PlayerPrefs and clears the asset cache, then quits the
 * application.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace DinosaurLib
{
	public class PlayerDeleteDebug : DebugCommander
	{
		//ユーザー削除
		public const string URL_USER_DEL = "{0}userDelete/{1}/";
		
		private GameObject gameobj;

		public override void Take(){
			// Stores this GameObject so that UserDel can send the Rec message to it once its web
			// request has finished.
			gameobj = this.gameObject;
			Rec();
		}

		void Rec(){
			// データ削除
			PlayerPrefs.DeleteAll ();
			Caching.CleanCache();

			// アプリケーション終了
			Application.Quit ();
		}


		public override string name
        {
            get
            {
                return "player Delete";
            }
        }

		
		public IEnumerator UserDel(int playerId)
		{
			// Fills URL_USER_DEL with the authentication path and the player id, so id 42 gives
			// that path followed by userDelete/42/.
			string url = string.Format(URL_USER_DEL,Setting.DINOSAUR_API_AUTHENTICATION_PATH,playerId);
			DebugPlayMode.Log("url :"+url);
			DApiAccessResult msg = new DApiAccessResult();
			WWW www = new WWW (url);
			yield return www;
	
			gameobj.SendMessage("Rec");
		}
	}
}
