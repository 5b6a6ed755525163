/*
 * Builds localized local-notification texts for game events and passes them to PlatformManager to
 * schedule or cancel. Per-event notifications are keyed by the string form of a DateTime, so
 * cancelling needs the same DateTime that was used to schedule. Energy and arena-end reminders use
 * fixed keys instead. Six of the ten event types schedule nothing when their Option toggle is off.
 */
using UnityEngine;
using DinosaurLib;
public class NotificationSetting
{
    /// <summary>
    ///通知送信タイミング追加時は宣言追加してください。
    ///</summary>
    public enum   NOTIFICATION_TYPE
    { 
        EGG,               //NT_01卵孵化
        BREED,             //NT_02品種
        HABITAT,           //NT_03ハビタット 
        EXPLORE,           //NT_04探索
        GIFT,              //NT_05プレゼント
        STORAGE,           //NT_06保管
        EVOLUTION,         //NT_07進化
        SHRINE,            //NT_08マジックシュライン
        
        /// <summary>
        ///v.1.3.X 対応
        ///</summary>
        MELRANOR_MANSION,       //NT_09アランの館
        SEINE_GENERATING,   //NT010生成
    }

    private const string EneryKey = "EneryKey";
    private const string ArenaGlobalEndKey = "ArenaGlobalEndKey";

    /// <summary>
    /// 通知送信　開始
    /// </summary>
    /// <param name="type">種別</param>
    /// <param name="time">何秒後か</param>
    /// <param name="key">ログを消す際の再送時刻</param>
	public static void SetLocalNotification(NOTIFICATION_TYPE type,int time,System.DateTime key,int masterNo=0,int storageLevel=0)
    {

        Debug.Log("SetLocalNotification type:" + type.ToString() + " key:" + key.ToString());

        DinoDateTime.SetLastPlayTime();

        // DateTime.ToString follows the current culture, so scheduling and cancelling must run
        // under the same culture to produce matching key strings.
        string keyStr=key.ToString();
        string dispStr=string.Empty;
        switch (type)
        {
            case NOTIFICATION_TYPE.BREED:
                // Returning here schedules nothing and leaves any earlier notification stored
                // under this key untouched.
                if (!Option.GetOption(Option.OPTION_TYPE.BREED_NOTIFICATION_ENABLED)) return;
                dispStr = Localization.Get("BreedNotificationText");
                break;

            case NOTIFICATION_TYPE.EVOLUTION:
                dispStr = Localization.Get("EvolutionNotificationText");
                break;

            case NOTIFICATION_TYPE.SHRINE:
				// masterNo is 1-based: masterNo 3 reads element 2. The default 0 would index -1,
				// so callers must pass it for this type and the other name-based types.
				string name = DApiReceiverData.masterMagicTemples[masterNo - 1].name;
                dispStr = string.Format(Localization.Get("ShrineNotificationText"), name);
                break;

            case NOTIFICATION_TYPE.EGG:
                if (!Option.GetOption(Option.OPTION_TYPE.EGGS_NOTIFICATION_ENABLED)) return;
                dispStr = Localization.Get("EggNotificationText");
                break;

            case NOTIFICATION_TYPE.EXPLORE:
                if (!Option.GetOption(Option.OPTION_TYPE.EXPLORE_NOTIFICATION_ENABLED)) return;
                dispStr = Localization.Get("ExploreNotificationText");
                break;
            
            case NOTIFICATION_TYPE.GIFT:
                if (!Option.GetOption(Option.OPTION_TYPE.GIFT_NOTIFICATION_ENABLED)) return;
                dispStr = Localization.Get("GiftNotificationText");
                break;

            case NOTIFICATION_TYPE.HABITAT:
                if (!Option.GetOption(Option.OPTION_TYPE.HABITATS_NOTIFICATION_ENABLED)) return;
                string hname = DApiReceiverData.masterHabitatLists[masterNo - 1].name;
                dispStr = string.Format(Localization.Get("HabitatNotificationText"), hname);
                break;

            case NOTIFICATION_TYPE.STORAGE:
                if (!Option.GetOption(Option.OPTION_TYPE.HABITATS_NOTIFICATION_ENABLED)) return;
                string sname = DApiReceiverData.masterStorages[masterNo - 1].name;
                // The storage level is format argument 0 and the storage name argument 1, so the
                // localized text must place them in that order.
                dispStr = string.Format(Localization.Get("StorageNotificationText"), storageLevel, sname);
                break;

            case NOTIFICATION_TYPE.SEINE_GENERATING:
                string genename = DApiReceiverData.masterSeinegenerations[masterNo - 1].name;
                dispStr = string.Format(Localization.Get("SeineGeneratingNotificationText"), genename);
                break;
            case NOTIFICATION_TYPE.MELRANOR_MANSION:
                string alanname = DApiReceiverData.masterMelranorMansions[masterNo - 1].name;
                dispStr = string.Format(Localization.Get("MelranorMansionNotificationText"), alanname);
                break;
 
             
        }

        // PlatformManager stores the returned notification id under keyStr, which is how
        // CancelLocalNotification finds it later.
        PlatformManager.SetLocalNotification(dispStr, time, keyStr);
		
	}

    /// <summary>
    /// ローカル通知送信　解除
    /// </summary>
    /// <param name="key">キー　ログを消す際の再送時刻</param>
	public static void CancelLocalNotification(System.DateTime key)
	{
		// Must produce the same string as in SetLocalNotification, or no stored id is found and
		// nothing is cancelled.
		string keyStr=key.ToString();
        PlatformManager.CancelLocalNotification(keyStr);
	}

    /// <summary>
    /// エネルギー催促　開始
    /// </summary>
    /// <param name="time">何秒後か</param>
	public static void SetLocalEnegyNotification(int time)
	{
		
        // With the fixed EneryKey, cancelling needs no argument, but scheduling again replaces the
        // stored id for that key.
        PlatformManager.SetLocalNotification(Localization.Get("EnergyNotificationText"), time, EneryKey);


		
	}

    /// <summary>
    /// エネルギー催促　解除
    /// </summary>
	public static void CancelLocalEnegyNotification()
	{
		PlatformManager.CancelLocalNotification(EneryKey);
	}

    /// <summary>
    /// アリーナ大戦バトル終了　開始
    /// </summary>
    /// <param name="time">何秒後か</param>
	public static void SetLocalArenaGlobalEndKeyNotification(int time)
	{
		// Uses its own fixed key, so arena and energy reminders can be cancelled independently.
		PlatformManager.SetLocalNotification(Localization.Get("ArenaBattleEndNotification"), time, ArenaGlobalEndKey);
	}

    /// <summary>
    /// アリーナ大戦バトル終了　解除
    /// </summary>
	public static void CancelLocalArenaGlobalEndKeyNotification()
	{
		PlatformManager.CancelLocalNotification(ArenaGlobalEndKey);
	}
}
