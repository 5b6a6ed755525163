/*
 * Static helpers shared across the game. GetLanguage reads the device language code and feeds
 * SetImageLanguage and OrdinalNumber, while the mail, remaining-time and unit helpers fill
 * Localization templates or format numbers. Other helpers deep-copy objects through
 * BinaryFormatter, gzip byte arrays with SharpZipLib, draw weighted random results, check and
 * clean user text, and build SpriteStudio prefab paths that are loaded through Resources. The last
 * helpers read and change DApiReceiverData.playerData, so that object must already be set.
 */
using LitJson;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace DinosaurLib
{
    /// <summary>
    /// Utilityクラス
    /// </summary>
    public static class Util
    {
        #region public変数
        // 重力加速度
        public const float AccelerationOfGravity = 9.8f;

        /// <summary>
        /// コロン文字の置換文字列
        /// </summary>
        private static string COLON_R_CHAR = ";058;";

        public const float ONE_MOTION_TIME = 0.0333f;

        private const int K_UNIT_VALUE = 100000;
        private const int M_UNIT_VALUE = 1000000;
        #endregion
        #region 言語
        /// <summary>
        /// 言語
        /// static string Util.BR    '<br>'
        /// "aa<br>bb"
        /// </summary>
        public enum Language : int
        {
            English = 1,
            Japanese = 2,
        }

        /// <summary>
        /// 端末の言語を取得する
        /// </summary>
        /// <returns>言語ID</returns>
        public static Util.Language GetLanguage() 
        {
			// Only the exact code "JA" selects Japanese; the switch compares case-sensitively, so
			// "ja", any other code, or null falls to English.
			Util.Language language = Util.Language.English;
			
			string langCode = PlatformManager.GetLocalLanguageCode();
			switch (langCode) {
			case "JA":
				language = Util.Language.Japanese;
				break;
			default:
				break;
			}

			return language;
        }

        /// <summary>
        /// 言語ごとの画像名を設定する
        /// </summary>
        /// <param name="imgName"></param>
        /// <returns></returns>
        public static string SetImageLanguage(string imgName)
        {
            // Appends a suffix chosen by GetLanguage: "title" becomes "title_JP" on a Japanese
            // device and "title_EN" on every other device.
            Util.Language language = GetLanguage();
            string language_imgName = imgName;

            if (language == Util.Language.Japanese) {
                language_imgName += "_JP";
            }else{
                language_imgName += "_EN";
            }

            return language_imgName;
        }
        #endregion

        /// <summary>
        /// generic でメモリストリーム渡して Deserialize する
        /// </summary>
        public static T CloneDeep<T>(T target)
        {

            // Serializing and reading back yields an independent object graph; every type
            // reachable from target must be marked Serializable, otherwise BinaryFormatter throws
            // a SerializationException.
            object res = null;
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(stream, target);

                // Rewinding is required: after Serialize the stream sits at its end, and
                // Deserialize would find nothing to read.
                stream.Position = 0;
                res = bf.Deserialize(stream);
            }

            return (T)res;
        }

        /// <summary>
        /// CSVファイル(リリースノートなど)から改行コードで
        /// 区切られた情報をすべて入れた配列文字列を返す
        /// </summary>
        /// <param name="csvFile"></param>
        /// <returns></returns>
        public static string[] GetArrayTipsInfo(string rawData)
        {
            // Splits only on the running platform's Environment.NewLine, and
            // StringSplitOptions.None keeps empty entries: with "\n" as NewLine, "a\n\nb\n" yields
            // "a", an empty entry, "b" and a final empty entry. Line breaks that differ from that
            // NewLine are not split on.
            string[] datasByLine = rawData.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);
            return datasByLine;
        }

        /// <summary>
        /// ロード時に分けるアセットバンドルクラス
        /// 有効になっているとBaseからコモンを呼んでしまう
        /// 2016/12/12現在無効にしたので新規にコモンを使う場合は
        /// baseからコモンを呼んでいるか確認してください
        /// </summary>
        public static int osJudgment()
        {
            int osMode;

            //端末がAndroidかiOSか
            if (Application.platform == RuntimePlatform.Android)
            {

                osMode = 2;
            }
            else
            {
                osMode = 1;
            }
			osMode = 2;
			
            return osMode;
        }

        /// <summary>
        /// URLに付加する文字を返す
        /// </summary>
        public static string GetOsString()
        {
            // Any platform other than Android, including the editor and desktop players, reports
            // "iOS".
            string str = string.Empty;

            //端末がAndroidかiOSか
            if (Application.platform == RuntimePlatform.Android)
            {
                str = "Android";
            }
            else
            {
                str = "iOS";
            }

            return str;
        }

        /// <summary>
        /// 端末がAndroidかiOSか
        /// 今の端末の反対側を返す
        /// </summary>
        public static string GetOtherOsString()
        {
            // Mirror of GetOsString: Android gets "iOS", and every other platform, the editor
            // included, gets "Android".
            string str = string.Empty;

            //端末がAndroidかiOSか
            if (Application.platform == RuntimePlatform.Android)
            {
                str = "iOS";
            }
            else
            {
                str = "Android";
            }

            return str;
        }

        /// <summary>
        /// URLエンコード
        /// jsonにそのまま入れると、タイム表記がすれ違うので、
        /// ;058;にしておいて後で：にする
        /// </summary>
        public static string DColonReplace(string rawData)
        {
            // Every colon becomes the COLON_R_CHAR marker, so "12:30:05" turns into
            // "12;058;30;058;05".
            string str = rawData.Replace(":", Util.COLON_R_CHAR);
            return str;
        }

        /// <summary>
        /// gzip圧縮
        /// </summary>
        public static byte[] CompressGZip(byte[] source)
        {
            byte[] data = null;
            using (MemoryStream ms = new MemoryStream())
            {
                using (GZipOutputStream gzip = new GZipOutputStream(ms))
                {
                    // 圧縮
                    gzip.Write(source, 0, source.Length);
                    // Close must come before ToArray so the last compressed block and the gzip
                    // trailer are flushed into ms; a MemoryStream still allows ToArray after it is
                    // closed.
                    gzip.Close();

                    // 圧縮データ格納
                    data = ms.ToArray();
                }
            }

            return data;
        }

        /// <summary>
        /// gzip解凍
        /// </summary>
        public static byte[] UnGZip(byte[] source)
        {
            byte[] data = null;

            // 解凍先ストリーム
            MemoryStream ms = new MemoryStream(source);
            MemoryStream outms = new MemoryStream();
            using (GZipInputStream gzip = new GZipInputStream(ms))
            {
                // Reads in 100-byte chunks until Read returns 0 at the end of the data, appending
                // each chunk to outms, so the output size is not limited by the buffer.
                byte[] buff = new byte[100];
                int len = -1;

                // 解凍
                while ((len = gzip.Read(buff, 0, buff.Length)) != 0)
                {
                    outms.Write(buff, 0, len);
                }
                data = outms.ToArray();
            }

            return data;
        }

        /// <summary>
        /// 中身がなかったらリストで送らないように
        /// </summary>
        public static string ListConvertJson<T>(object source)
        {
            string json = string.Empty;

            //渡されたリストのがgenericかどうか
            if (typeof(List<>).IsAssignableFrom(source.GetType().GetGenericTypeDefinition()))
            {
                // The cast throws InvalidCastException unless T matches the list's element type
                // exactly.
                List<T> list = (List<T>)source;

                // For example, an empty List<int> gives string.Empty, while one holding 1 and 2
                // gives "[1,2]".
                if (list.Count > 0)
                {
                    json = JsonMapper.ToJson(source);
                }
            }

            return json;
        }

        /// <summary>
        /// string型を荒っぽく数字にする
        /// 英単語の場合のエラー回避　保存してあったデータがダメになることを防ぐ
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static int GetNumberFromString(string source)
        {
            int total = 0;
            // Keeps only ASCII digits, in order, and drops every other character: "a1b2c3" gives
            // 123, "abc" gives 0, and full-width digits are ignored. A null source throws in
            // foreach, and a long run of digits can overflow int.
            foreach (Char c in source)
            {
                if ('0' <= c && c <= '9')
                {
                    total *= 10;
                    string str = c.ToString();
                    total += int.Parse(str);

                }
            }
            return total;
        }

        /// <summary>
        /// 改行コードを読み込ませたデータに変換
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string ReplaceNewLine(string source)
        {
            string str = source;

            return str;
        }

        /// <summary>
        /// 指定文字キャラクターを改行文字に変換
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string ReplaceBRNewLine(string source)
        {
            string str = source;
            // Replaces each BR marker with the platform newline, so "aa<br>bb" becomes "aa", a
            // NewLine, then "bb"; BR is a mutable static field, so reassigning it changes what is
            // replaced.
            str = source.Replace(BR, System.Environment.NewLine);
            return str;
        }

        /// <summary>
        /// 指定文字キャラクターを改行コードに変換
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string ReplaceLineCodeLine(string source)
        {
            string str = source;
            // Each "\n" becomes Environment.NewLine; where NewLine is already "\n", the text comes
            // back unchanged.
            str = source.Replace(LineCode, System.Environment.NewLine);
            return str;
        }

        /// <summary>
        /// 数値を3桁カンマの文字列に変換する
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ReplaceValueData(this int value)
        {
            // The "#,0" pattern groups thousands with the current culture's separator and keeps at
            // least one digit: 1234567 gives "1,234,567", -1500 gives "-1,500" and 0 gives "0".
            return string.Format("{0:#,0}", value);
        }

        /// <summary>
        /// 確率を求める
        /// </summary>
        public static bool JudgmentProbability(float value)
        {
            //マイナスは常に失敗
            if (value < 0)
            {
                return false;
            }
			// value is a percentage with one decimal place: it is scaled to tenths of a percent,
			// truncated, and compared with a draw from 0 to 999. For 12.34, rat is 123, so 123 of
			// 1000 draws succeed (12.3%); 100 or more always succeeds, and values under 0.1 never
			// do.
			int rat = (int)(value * 10);
            int rate = UnityEngine.Random.Range(0, 1000);
			
			return rate < rat ? true : false;
        }

        /// <summary>
        /// 確率を求める(複数確率に対応)
        /// datas: アイテム種類、アイテムIDのリスト
        /// probabilities: アイテムの確率リスト
        /// </summary>
        public static int MultipleJudgmentProbability(int[] datas, int[] probabilities)
        {
            int sum = 0; //合計
            for (int i = 0; i < probabilities.Length; i++)
            {
                sum += probabilities[i];
            }
            // Builds one slot per unit of weight, each slot holding its item: datas {10, 20} with
            // probabilities {3, 1} gives {10, 10, 10, 20}, so 10 is picked 3 times in 4. datas
            // must be at least as long as probabilities.
            int[] rates = new int[sum];
            int pos = 0;
            for (int i = 0; i < probabilities.Length; i++)
            {
                for (int j = 0; j < probabilities[i]; j++)
                {
                    rates[pos] = datas[i];
                    pos++;
                }
            }
            // When all weights are 0, the array is empty and 0 is returned instead of indexing it.
            if (sum == 0)
            {
                return 0;
            }
            // The int overload of Random.Range excludes the upper bound, so rate is always a valid
            // index from 0 to sum - 1.
            int rate = UnityEngine.Random.Range(0, sum);

            return rates[rate];
        }

        /// <summary>
        /// int型の配列をカンマ区切りの文字列に変換する
        /// </summary>
        /// <param name="intArray">配列</param>
        /// <returns>カンマ区切り文字列</returns>
        public static string ConvertIntArrayToStr(int[] intArray)
        {
            StringBuilder strBuf = new StringBuilder();
            for (int i = 0; i < intArray.Length; i++)
            {
                // A comma goes before every element except the first, which works because each
                // number adds at least one character: {4, 5, 6} gives "4,5,6", and an empty array
                // gives an empty string.
                if (0 < strBuf.Length)
                {
                    strBuf.Append(",");
                }
                strBuf.Append(intArray[i].ToString());
            }
            return strBuf.ToString();
        }

        /// <summary>
        ///SecondをTimeに変換 (0.5sec)
        /// </summary>
        public static int[] DivideTime(float second)
        {
            // Returns { seconds, minutes, hours, days }. For 90061.5 seconds, days is 1 and the
            // remainder 3661 gives hours 1; then 90061.5 % 3600, truncated to 61, gives minutes 1
            // and seconds 1. The fraction is dropped.
            int[] times = new int[4];
            for (int i = 0; i < times.Length; i++)
            {
                times[i] = 0;
            }
            //日付
            times[3] = (int)(second / 86400f);
            int mod = (int)(second % 86400f);
            //時間
            times[2] = mod / 3600;
            mod = (int)(second % 3600f);
            //分
            times[1] = mod / 60;
            //秒
            times[0] = mod % 60;

            return times;
        }

        #region 計算関係
        public static double ToRoundDown(double dValue, int iDigits)
        {
            // Truncates toward zero at iDigits decimal places: (1.239, 2) gives 1.23, and (-1.239,
            // 2) gives -1.23 because Ceiling is used for negatives. The result is a double, so it
            // may not print as exactly those digits.
            double dCoef = System.Math.Pow(10, iDigits);

            return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef :
                                System.Math.Ceiling(dValue * dCoef) / dCoef;
        }
        #endregion
        #region メール送信
        /// <summary>
        /// 運営に報告メールを送る
        /// </summary>
        public static void SendMail()
        {
            string text = string.Empty;
            // Builds one labelled line per device and account value, inserts the block at {0} of
            // the localized ManagementMailInfo text, then hands the recipient, title and body to
            // UnityFriendInvite.SendShowEmail.
            text += string.Format("UID: {0}\n", AccountManager.GetStoragePlayerId());
            text += string.Format("UTC Time: {0}\n", DinoDateTime.GetDinosaurPstTime(false));
            text += string.Format("Version: {0}\n", PlatformManager.GetAppVersion());
            text += string.Format("Platform: {0}\n", Util.GetOsString());
            text += string.Format("OsInfo: {0}\n", PlatformManager.GetOsInfo());
            text += string.Format("Language: {0}\n", PlatformManager.GetLocalLanguageCode());
            text += string.Format("CountryCode: {0}", PlatformManager.GetLocalCountryCode());

            string body = string.Format(Localization.Get("ManagementMailInfo"), text);

            UnityFriendInvite.SendShowEmail("support@mail.example", Localization.Get("ManagementMailTitle"), body);
        }

        /// <summary>
        /// 運営に報告メールを送る エラーコード付き
        /// </summary>
        public static void SendErrorMail(string errorCode)
        {
            string text = string.Empty;
            // Same block as SendMail, except that the CountryCode line gains a newline and an
            // Error Code line is appended last.
            text += string.Format("UID: {0}\n", AccountManager.GetStoragePlayerId());
            text += string.Format("UTC Time: {0}\n", DinoDateTime.GetDinosaurPstTime(false));
            text += string.Format("Version: {0}\n", PlatformManager.GetAppVersion());
            text += string.Format("Platform: {0}\n", Util.GetOsString());
            text += string.Format("OsInfo: {0}\n", PlatformManager.GetOsInfo());
            text += string.Format("Language: {0}\n", PlatformManager.GetLocalLanguageCode());
            text += string.Format("CountryCode: {0}\n", PlatformManager.GetLocalCountryCode());
            text += string.Format("Error Code: {0}", errorCode);

            string body = string.Format(Localization.Get("ManagementMailInfo"), text);

            UnityFriendInvite.SendShowEmail("support@mail.example", Localization.Get("ManagementMailTitle"), body);
        }
        #endregion
        #region 順位取得
        public static string OrdinalNumber(this int number)
        {
            // Japanese devices get the bare number. Otherwise, numbers ending in 11 to 13 take
            // "th" (111 gives "111th"), and the rest take a suffix by last digit: 21 gives "21st",
            // 102 gives "102nd", 53 gives "53rd" and 40 gives "40th".
            Util.Language language = GetLanguage();
            string str = string.Empty;

            //日本語は順位の後に単位がつかない
            if (language == Util.Language.Japanese)
            {
                str = number.ToString();
                return str;
            }

            switch (number % 100)
            {
                case 11:
                case 12:
                case 13:
                    str = number + "th";
                    break;
            }

            if (str.Length == 0)
            {
                // A negative number gives a negative remainder in C#, so -1 falls to default and
                // becomes "-1th".
                switch (number % 10)
                {
                    case 1:
                        str = number + "st";
                        break;
                    case 2:
                        str = number + "nd";
                        break;
                    case 3:
                        str = number + "rd";
                        break;
                    default:
                        str = number + "th";
                        break;
                }
            }

            return str;
        }
        #endregion

        #region 単位取得
        public static string ChangeUnit(long value, bool mode = false)
        {
            string sumValueText = string.Empty;
            string unit = string.Empty;
            // From one million up, values show in millions with fewer decimals as they grow:
            // 1,234,567 gives "1.235 M", 12,345,678 gives "12.35 M", 123,456,789 gives "123.5 M"
            // and 1,234,567,890 gives "1,235 M".
            if (1000000 <= value)
            {
                unit = "M";
                //パフォーマンスの単位は100万で割る
                double convertValue =  (double)value / 1000000;
                //何も指定がないと小数点第三位まで
                string performanceText = string.Empty + string.Format("{0:0.###} {1}", convertValue, unit);
                if (1000000000 <= value)
                {//10億以上は整数
                    performanceText = string.Empty + string.Format("{0:#,0} {1}", convertValue, unit);
                }
                else if (100000000 <= value)
                {//1億以上は小数点第1位
                    performanceText = string.Empty + string.Format("{0:0.#} {1}", convertValue, unit);
                }
                else if (10000000 <= value)
                {//1000万以上は小数点第2位
                    performanceText = string.Empty + string.Format("{0:0.##} {1}", convertValue, unit);
                }
                sumValueText = performanceText;
            }
            else if (100000 <= value && !mode)
            {
                unit = "K";
                //パフォーマンスの単位は1000で割る
                double convertValue = (double)value / 1000;
                //小数点第三位まで
                string performanceText = string.Empty + string.Format("{0:0.###} {1}", convertValue, unit);
                sumValueText = performanceText;
            }
            else
            {
                //それ以下はそのまま表示
                sumValueText = string.Empty + string.Format("{0:#,0}{1}", value, unit);
            }
            return sumValueText;
        }

        public static string StrRemainingTime(int remainingTime)
        {
            string strTime = string.Empty;
            if (remainingTime > 0)
            {
                // 残り日数
                int day = remainingTime / DinoDateTime.OneDaySec;

                if (0 < day)
                {
                    int hour = (remainingTime - (day * DinoDateTime.OneDaySec)) / 3600;
                    if (hour < 0)
                    {
                        hour = 0;
                    }
                    strTime = string.Format(Localization.Get("ArenaBattleSeasonInfoDay"), day, hour);
                }
                else
                {
                    // 残り時間
                    int hour = remainingTime / 3600;
                    int minute = (remainingTime - (3600 * hour)) / 60;
                    int sec = remainingTime - (3600 * hour) - (minute * 60);
                    strTime = string.Format(Localization.Get("ArenaBattleSeasonInfoHour"), hour.ToString("D2"), minute.ToString("D2"), sec.ToString("D2"));
                }
            }
            else
            {
                // Zero or negative time fills the hour template with "00" for all three fields.
                strTime = string.Format(Localization.Get("ArenaBattleSeasonInfoHour"), "00", "00", "00");
            }
            return strTime;
        }
        #endregion

        #region 文字入力のチェック
        /// <summary>
        /// Each of these four characters, [, ], { and }, makes UserInputErrorcheck reject the
        /// input.
        /// </summary>
        public const string InputErrorChar = "[]{}";

        //改行コードを置き換える
        public static string BR = "<br>";
        /// <summary>
        /// These are static rather than const, so they can be reassigned at run time, and the
        /// replace helpers above then use the new values.
        /// </summary>
        public static string LineCode = "\n";
        public static string WinLineCode = "\r\n";
        /// <summary>
        /// 入力文字の制限チェック
        /// 使用可能な場合はtrue,NGの場合はfalseを返す
        /// </summary>
        public static bool UserInputErrorcheck(string input)
        {
            // Stops at the first forbidden character found: "a{b" returns false and "abc" returns
            // true. input must not be null, since IndexOf is called on it.
            bool errorFlg = true;

            char[] chr = InputErrorChar.ToCharArray();

            foreach (char c in chr)
            {
                //使用不可文字を検索
                if (0 <= input.IndexOf(c.ToString()))
                {
                    errorFlg = false;
                    break;
                }
            }

            return errorFlg;
        }

        /// <summary>
        /// 入力文字の文字数制限チェック
        /// </summary>
        public static bool UserInputMaxLengthCheck(string input, int maxLength)
        {

            bool resultFlg = true;
            //入力文字がMAX文字を超えていないか確認
            if (input.Length > maxLength)
            {
                resultFlg = false;
            }

            return resultFlg;
        }

        /// <summary>
        /// 入力された文字の中から改行コードを削除する
        /// </summary>
        public static string UserInputDeleteNewLine(string input)
        {
            string sendText = input;
            //改行コードカット
            if ((sendText != null) && (sendText.Length > 0))
            {
                // "\r\n" is removed before "\n" so that a Windows break leaves no stray "\r". A
                // lone "\r" inside the text is kept, and Trim then strips the outer whitespace.
                // Null or empty input comes back as given.
                sendText = sendText.Replace(WinLineCode, string.Empty);
                sendText = sendText.Replace(LineCode, string.Empty);
                sendText = sendText.Trim();
            }
            return sendText;
        }

        #endregion

        #region 卵
        /// <summary>
        /// 卵を出現させるためのアトラスを返す
        /// </summary>
        public static int GetEggsItemAtlasIndex(int charaId)
        {
            // Character IDs of 147 and above use atlas 2; every lower ID, including 0 and
            // negatives, uses atlas 1.
            int index = 1;
            if (charaId >= 147)
            {
                index = 2;
            }
            return index;
        }
        #endregion
        #region Animationファイル作成
        /// <summary>
        /// SpriteStudioのファイル参照区分
        /// </summary>
        public enum SSFileKind : int
        {
            DragonRGBA = 1,              //キャラ用
            CharacterCutIn = 2,          //カットイン用
            Eff_Waterfall = 3,//エフェクトカットイン用
            Effect = 4,
        }


        /// <summary>
        /// キャラのアニメーションプレファブを作成する
        /// </summary>
        public static SsAnimation MakeCharaSsAnimation(SSFileKind fileKind, int charaId, Dinosaur.Generation generation)
        {
            string str = string.Empty;
            string strFolderName = string.Empty;
            string strFileName = string.Empty;
            // 微調整のキャラはフォルダが違いアニメーション名が違うため改めて分類

            switch (fileKind)
            {
                // Each ID range picks a folder; any ID outside 1 to 177, including 0, negatives
                // and IDs above 186, falls to FIXChr178_186.
                case SSFileKind.DragonRGBA:
                    if (charaId >= 1 && charaId <= 14)
                    {
                        strFolderName = "FIXChr001_014";
                    }
                    else if (charaId >= 15 && charaId <= 29)
                    {
                        strFolderName = "FIXChr015_029";
                    }
                    else if (charaId >= 30 && charaId <= 41)
                    {
                        strFolderName = "FIXChr030_041";
                    }
                    else if (charaId >= 42 && charaId <= 53)
                    {
                        strFolderName = "FIXChr042_053";
                    }
                    else if (charaId >= 54 && charaId <= 67)
                    {
                        strFolderName = "FIXChr054_067";
                    }
                    else if (charaId >= 68 && charaId <= 83)
                    {
                        strFolderName = "FIXChr068_083";
                    }
                    else if (charaId >= 84 && charaId <= 99)
                    {
                        strFolderName = "FIXChr084_099";
                    }
                    else if (charaId >= 100 && charaId <= 115)
                    {
                        strFolderName = "FIXChr100_115";
                    }
                    else if (charaId >= 116 && charaId <= 129)
                    {
                        strFolderName = "FIXChr116_129";
                    }
                    else if (charaId >= 130 && charaId <= 143)
                    {
                        strFolderName = "FIXChr130_143";
                    }
                    else if (charaId >= 144 && charaId <= 155)
                    {
                        strFolderName = "FIXChr144_155";
                    }
                    else if (charaId >= 156 && charaId <= 166)
                    {
                        strFolderName = "FIXChr156_166";
                    }
                    else if (charaId >= 167 && charaId <= 177)
                    {
                        strFolderName = "FIXChr167_177";
                    }
                    else
                    {
                        strFolderName = "FIXChr178_186";
                    }

                    strFileName = Dinosaur.GetAnimationFormat(generation, charaId);
                    str = "Prefab/SpriteStudio/DragonRGBA/" + strFolderName + "/assets/" + strFileName;
                    break;

                case SSFileKind.CharacterCutIn:
                    // ID 45 is split by generation: the first generation uses
                    // CutIn_Chr001-1_045-1, and any other generation uses CutIn_Chr045-2_089-2.
                    // IDs outside 1 to 166 fall to the last folder.
                    if (charaId >= 1 && charaId <= 44)
                    {
                        strFolderName = "CutIn_Chr001-1_045-1";
                    }
                    else if (charaId == 45)
                    {
                        if (generation == Dinosaur.Generation.GENERATION_1ST)
                        {
                            strFolderName = "CutIn_Chr001-1_045-1";
                        }
                        else
                        {
                            strFolderName = "CutIn_Chr045-2_089-2";
                        }
                    }
                    else if (charaId >= 46 && charaId <= 89)
                    {
                        strFolderName = "CutIn_Chr045-2_089-2";
                    }
                    else if (charaId >= 90 && charaId <= 132)
                    {
                        strFolderName = "CutIn_Chr090-1_132-2";
                    }
                    else if (charaId >= 133 && charaId <= 166)
                    {
                        strFolderName = "CutIn_Chr133-1_166-2";
                    }
                    else
                    {
                        strFolderName = "CutIn_Chr167-1_186-2";
                    }
                    strFileName = CutinSkillPath(charaId, generation);
                    str = "Prefab/SpriteStudio/CharacterCutIn/" + strFolderName + "/assets/" + strFileName;
                    break;

                // Eff_Waterfall and Effect land here: an error is logged and str stays empty, yet
                // Resources.Load is still called.
                default:
                    DebugPlayMode.LogError("MakeCharaSsAnimation ssFileError");
                    break;
            }

            // キャラのアニメーション情報取得
            SsAnimation ssa = (SsAnimation)Resources.Load(str, typeof(SsAnimation));
            return ssa;
        }

        /// <summary>
        /// アニメーションプレファブを作成する
        /// </summary>
        public static SsAnimation MakeSsAnimation(string filePath)
        {
            string str = string.Empty;

            // filePath is relative to Prefab/SpriteStudio/ inside a Resources folder and is given
            // without a file extension, as Resources.Load requires.
            str = "Prefab/SpriteStudio/" + filePath;

            // キャラのアニメーション情報取得
            SsAnimation ssa = (SsAnimation)Resources.Load(str, typeof(SsAnimation));
            return ssa;
        }

        /// <summary>
        /// スキルカットインのファイル命名
        /// </summary>
        /// <param name="id"></param>
        /// <param name="generation"></param>
        /// <returns></returns>
        private static string CutinSkillPath(int id, Dinosaur.Generation generation)
        {
            switch (generation)
            {
                case Dinosaur.Generation.GENERATION_1ST:
                    // "d3" pads the ID to at least three digits: ID 7 gives
                    // "CutIn_Chr007_1st_ssa", while 1234 keeps all four digits.
                    return string.Format("CutIn_Chr{0:d3}_1st_ssa", id);

                case Dinosaur.Generation.GENERATION_2ND:
                    return string.Format("CutIn_Chr{0:d3}_2nd_ssa", id);

                default:
                    // For any other generation null is returned; the caller's string concatenation
                    // then treats it as empty, leaving a path that ends in "/assets/".
                    DebugPlayMode.LogError("NON CutinSkillPath");
                    return null;
            }
        }
        #endregion

        #region その他
        // 重なりチェック用コード(プレイヤーID + ローカル時刻 "yyyy-MM-dd HH:mm:ss.fff" + 乱数0-999)
        public static string MakeOverlapCode()
        {
            // Two codes from the same player stamped in the same millisecond are equal only when
            // both draws match, a 1 in 1000 chance; DApiReceiverData.playerData must be set.
            int rdm = UnityEngine.Random.Range(0, 1000);
            DateTime dateTime = DateTime.Now;
            // ユーザのローカル時刻
            string repDate = dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
            string overlapCode = string.Format("{0}_{1}_{2}", DApiReceiverData.playerData.playerNo, repDate, rdm);
            return overlapCode;
        }

        /// <summary>
        /// 卵の一覧に登録する
        /// </summary>
        public static void AddHavingStorageEggs(int eggId)
        {
            // Creates the list on first use. IDs are appended without a duplicate check, so adding
            // the same eggId twice stores it twice. DApiReceiverData.playerData itself must not be
            // null.
            if (DApiReceiverData.playerData.havingStorageEggs == null)
            {
                DApiReceiverData.playerData.havingStorageEggs = new List<int>();
            }

            DApiReceiverData.playerData.havingStorageEggs.Add(eggId);
        }
        #endregion
    }
}
