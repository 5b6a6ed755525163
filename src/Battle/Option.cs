using UnityEngine;

namespace Battle
{
	public class Option
	{
		//optionのキー
		public enum BUTTLE_EFFECT
		{	
			SKILL, 			//スキル
			BUTTLE,			//バトルアニメ
			STAGE,			//ステージ背景
		};

		/// <summary>
		/// GetKey fills this with the enum name, e.g. SKILL gives "BUTTLE_OPTION_SKILL"; renaming
		/// an enum member loses the saved value.
		/// </summary>
		public const string BUTTLE_OPTION_PREFS_FORMAT = "BUTTLE_OPTION_{0}";
		
		/// <summary>
		/// オプションの設定値を変更
		/// </summary>
		/// <param name="type"></param>
		/// <param name="on"></param>
		public static void SetOption(BUTTLE_EFFECT type,bool on)
		{
			var key = GetKey(type);
			PlayerPrefs.SetInt(key, on?1:0);
		}
		
		/// <summary>
		/// オプションの設定値を取得
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static bool GetOption(BUTTLE_EFFECT type)
		{
			var key = GetKey(type);
			// A missing key reads as 0, so every effect is off until first set.
			int set = PlayerPrefs.GetInt(key, 0);
			// Only 1 counts as on; any other stored value reads as off.
			return set == 1 ? true : false;
		}

		public static string GetKey(BUTTLE_EFFECT type)
		{
			string key = string.Format(BUTTLE_OPTION_PREFS_FORMAT, type.ToString());
			return key;
		}

	}
}
