/*
 * Loads per-dinosaur battle data from text assets under Resources and keeps measurement records
 * and the game end time in PlayerPrefs. The Set…Data loaders read an asset, fold CRLF to LF, split
 * it into lines and match line i to array element i by position, parsing semicolon-separated
 * integers. The effect loaders size their result from DApiReceiverData.dinosaurMasters and return
 * lists of effect names instead of writing fields. EffectMeasureDataSaveToDevice writes each
 * EffectMeasureData field as LitJson text under a fixed key, and EffectMeasureDataReadFromDevice
 * reads the same keys back with matching types.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace DinosaurLib
{
public class DinoStorageDataAccess
{
    public const string DEFAULTVALUE = "";

    /// <summary>
    /// Kept with the Resources prefix and extension; GetTipsInfo strips both before calling
    /// Resources.Load.
    /// </summary>
    public const string TIPS_INFO_FILE_PATH = "/Resources/Files/tipsInfo.txt";

    /// <summary>
    /// Resources-relative paths without extension, as Resources.Load expects; in each asset, line i
    /// belongs to dinosaur i.
    /// </summary>
    public const string MOTION_DINOSAUR_FILE_PATH = "Files/dinosaur_motion";

	public const string MOTION_NORMAL_ATTACK_DINOSAUR_FILE_PATH = "Files/dinosaur_normal_attack_motion";

	public const string MOTION_SKILL_ATTACK_DINOSAUR_FILE_PATH = "Files/dinosaur_skill_attack_motion";

	public const string NORMAL_ATTACK_EFFECT_FILE_PATH = "Files/dinosaur_normal_attack_effect";

	public const string SKILL_ATTACK_EFFECT_FILE_PATH = "Files/dinosaur_skill_attack_effect";

	public const string NORMAL_ATTACK_SE = "Files/dinosaur_skill_attack_se";

    /// <summary>
    /// PlayerPrefs keys for the measurement records; a field must be saved and read under the same
    /// key, or its value lands in the wrong type or is not restored.
    /// </summary>
    public const string KEY_MEMBERSHIPSTMEASUREINTOTAL = "KEY_MEMBERSHIPSTMEASUREINTOTAL";
    public const string KEY_EFFECTMEASURECOINJEWELS = "KEY_EFFECTMEASURECOINJEWELS";
    public const string KEY_EFFECTMEASUREBILLINGS = "KEY_EFFECTMEASUREBILLINGS";
    public const string KEY_EFFECTMEASUREDINOSAUR_SELLS = "KEY_EFFECTMEASUREDINOSAUR_SELLS";
    public const string KEY_EFFECTMEASUREGOALS = "KEY_EFFECTMEASUREGOALS";
    public const string KEY_EFFECTMEASUREEGGS = "KEY_EFFECTMEASUREEGGS";
	public const string KEY_EFFECTMEASURE_BATTLE = "KEY_EFFECTMEASURE_BATTLE";
    public const string KEY_EFFECTMEASURE_FOOD = "KEY_EFFECTMEASURE_FOOD";
	public const string KEY_EFFECT_EVOLUTION_LAB = "KEY_EFFECT_EVOLUTION_LAB";
	public const string KEY_EFFECT_COLLECTION_REWARD = "KEY_EFFECT_COLLECTION_REWARD";
    public const string KEY_EFFECTMEASURE_TICKET = "KEY_EFFECTMEASURE_TICKET";
    public const string KEY_EFFECT_DAILY_BONUSE = "KEY_EFFECT_DAILY_BONUSE";
	public const string KEY_EFFECT_JEWEL_ADD = "KEY_EFFECT_JEWEL_ADD";
    /// <summary>
    /// Holds the end time as the text written by SetGameEndDatetime.
    /// </summary>
    public const string KEY_GAME_END_DATETIME = "KEY_GAME_END_DATETIME";
	public const string KEY_TEMP_RECEIPT = "KEY_TEMP_RECEIPT";

    public static List<string> GetTipsInfo()
    {
        List<string> tipsInfos = new List<string>();

        // Reads through Resources.Load, using the path under Resources without its extension.
        TextAsset tipsData = Resources.Load(Path.ChangeExtension(TIPS_INFO_FILE_PATH.Substring("/Resources/".Length), null)) as TextAsset;
        // Example: the constant becomes "Files/tipsInfo.txt" once the prefix is cut and
        // "Files/tipsInfo" once the extension is dropped. If no such asset exists, tipsData is
        // null and reading .text throws.
        StringReader reader = new StringReader(tipsData.text);

        // Peek returns -1 only at the end of the text, so every line, blank ones included, is
        // added in file order.
        while (reader.Peek() != -1)
        {
            string line = reader.ReadLine();
            tipsInfos.Add(line);
            DebugPlayMode.Log("TipsInfo:" + line);
        }
        reader.Close();

        return tipsInfos;

    }

    public static void SetMotionDinoData(MasterDinosaur[] masterDinosaurs)
    {
        if (masterDinosaurs == null)
        {
	        return;
        }

        TextAsset data = Resources.Load(MOTION_DINOSAUR_FILE_PATH) as TextAsset;
        // CRLF is folded to LF so files saved either way split alike; a trailing newline yields a
        // final empty string, which the loop treats as the end.
        string[] motionStrs = data.text.Replace("\r\n", "\n").Split(new string[]{ "\n" }, StringSplitOptions.None);

        for (int i = 0; i < motionStrs.Length; i++)
        {
            string motionStr = motionStrs[i];

	        // Stops at the first empty line or once every dinosaur has a line, so lines past the
	        // array length or after a blank line are ignored.
	        if(motionStr.Length == 0 ||
	           masterDinosaurs.Length <= i )
	        {
		        break;
	        }

	        string[] csvData = motionStr.Split(';');
	        masterDinosaurs[i].motion = new Motion();
	        // Eleven slots each, so a line holds at most 22 numbers; a 23rd would index past the
	        // array and throw.
	        masterDinosaurs[i].motion.startFlame = new int[11];
	        masterDinosaurs[i].motion.endFlame = new int[11];

	        for ( int j = 0; j < csvData.Length;j++)
	        {
		        // Values alternate start, end: "0;10;11;20" gives startFlame {0,11,…} and endFlame
		        // {10,20,…}, with unused slots left at 0. A non-numeric field makes Int32.Parse
		        // throw FormatException.
		        int k = j/2;
		        if(j%2==0)
		        { 
			        masterDinosaurs[i].motion.startFlame[k] = System.Int32.Parse(csvData[j]);
		        }
		        else
		        {
			        masterDinosaurs[i].motion.endFlame[k] = System.Int32.Parse(csvData[j]);
		        }
	        }
        }
    }

	public static void SetAttackNormalFrameDinoData(MasterDinosaur[] masterDinosaurs)
    {
        if (masterDinosaurs == null)
        {
	        return;
        }

        TextAsset data = Resources.Load(MOTION_NORMAL_ATTACK_DINOSAUR_FILE_PATH) as TextAsset;
        string[] motionStrs = data.text.Replace("\r\n", "\n").Split(new string[]{ "\n" }, StringSplitOptions.None);
	
        for(int i = 0;i<motionStrs.Length;i++)
        {
	        string motionStr = motionStrs[i];
	        if(motionStr.Length == 0 ||
	        	masterDinosaurs.Length <= i )
	        {
		        break;
	        }
			string[] csvData = motionStr.Split(';');
			// Sized to the line, so any count fits: "5;12;30" gives {5,12,30}.
			masterDinosaurs[i].normalAttackFrame = new int[csvData.Length];

			for ( int j = 0; j < csvData.Length;j++)
			{
				masterDinosaurs[i].normalAttackFrame[j] = System.Int32.Parse(csvData[j]);
			}
        }
    }

	public static void SetAttackSkillFrameData(MasterDinosaur[] masterDinosaurs)
    {
        if (masterDinosaurs == null)
        {
	        return;
        }

        TextAsset data = Resources.Load(MOTION_SKILL_ATTACK_DINOSAUR_FILE_PATH) as TextAsset;
        string[] motionStrs = data.text.Replace("\r\n", "\n").Split(new string[]{ "\n" }, StringSplitOptions.None);
		
        for(int i = 0;i<motionStrs.Length;i++)
        {
	        string motionStr = motionStrs[i];
	        if(   motionStr.Length == 0
                || masterDinosaurs.Length <= i )
	        {
		        break;
	        }

            // A dinosaur without battleSkill gets no frames, but continue rather than break keeps
            // later lines aligned with their dinosaurs.
            if(masterDinosaurs[i].battleSkill == null)
            {
                continue;
            }

			string[] csvData = motionStr.Split(';');
	        // Only the first skill detail receives frames; mSkillDetail needs at least one element
	        // whenever battleSkill is set.
	        masterDinosaurs[i].battleSkill.mSkillDetail[0].skillFrame = new int[csvData.Length];
			for ( int j = 0; j < csvData.Length;j++)
			{
				masterDinosaurs[i].battleSkill.mSkillDetail[0].skillFrame[j] = System.Int32.Parse(csvData[j]);
			}
        }
    }

	public static object[] SetAttackNormalEffect()
	{
		// One slot per master dinosaur; slots past the last non-empty line stay null rather than
		// holding an empty list.
		object[] dinosaurEffects = new object[DApiReceiverData.dinosaurMasters.Length];
		
		TextAsset data = Resources.Load(NORMAL_ATTACK_EFFECT_FILE_PATH) as TextAsset;
		string[] motionStrs = data.text.Replace("\r\n", "\n").Split(new string[]{ "\n" }, StringSplitOptions.None);
		
		for(int i = 0;i< DApiReceiverData.dinosaurMasters.Length; i++)
		{
			// The line count is checked first so motionStrs[i] is never read past the end.
			if(motionStrs.Length <= i ||
				motionStrs[i].Length == 0 )
			{
				break;
			}
			string motionStr = motionStrs[i];
			string[] csvData = motionStr.Split(';');
			List<string> dinoEffect = new  List<string>();
			for ( int j = 0; j < csvData.Length;j++)
			{
				// Fields of two characters or fewer are dropped: "ef01;;x" gives the list
				// ["ef01"].
				if(csvData[j].Length > 2)
				{
					dinoEffect.Add(csvData[j]);
				}
			}
			// Each slot holds a List<string> boxed as object, which callers cast back.
			dinosaurEffects[i] = dinoEffect;
		}
		
		return dinosaurEffects;
	}

	public static void  SetAttackNormalSE(MasterDinosaur[] masterDinosaurs)
	{

		if (masterDinosaurs == null)
		{
			return;
		}
		
		TextAsset data = Resources.Load(NORMAL_ATTACK_SE) as TextAsset;
		string[] motionStrs = data.text.Replace("\r\n", "\n").Split(new string[]{ "\n" }, StringSplitOptions.None);
		
		for(int i = 0;i<motionStrs.Length;i++)
		{
			string motionStr = motionStrs[i];
			if(motionStr.Length == 0 ||
			   masterDinosaurs.Length <= i )
			{
				break;
			}
			
			// As with skill frames, dinosaurs without battleSkill are skipped while the line index
			// still advances.
			if(masterDinosaurs[i].battleSkill == null)
			{
				continue;
			}
			
			// The whole line is one integer; any other text on it makes Parse throw.
			masterDinosaurs[i].normalAttackSE =  System.Int32.Parse(motionStr);
		}
	}

	public static object[] SetAttackSkillEffect()
	{
		// Same layout and filtering as SetAttackNormalEffect, reading the skill effect asset.
		object[] dinosaurEffects = new object[DApiReceiverData.dinosaurMasters.Length];
		
		TextAsset data = Resources.Load(SKILL_ATTACK_EFFECT_FILE_PATH) as TextAsset;
		string[] motionStrs = data.text.Replace("\r\n", "\n").Split(new string[]{ "\n" }, StringSplitOptions.None);
		
		for(int i = 0;i< DApiReceiverData.dinosaurMasters.Length; i++)
		{
			if(   motionStrs.Length <= i
				|| motionStrs[i].Length == 0 )
			{
				break;
			}
			string motionStr = motionStrs[i];
			string[] csvData = motionStr.Split(';');
			List<string> dinoEffect = new  List<string>();
			for ( int j = 0; j < csvData.Length;j++)
			{
				if(csvData[j].Length > 2)
				{
					dinoEffect.Add(csvData[j]);
				}
			}
			dinosaurEffects[i] = dinoEffect;
		}
		
		return dinosaurEffects;
	}

    public static void SetGameEndDatetime(DateTime time)
    {
        DebugPlayMode.Log("SetGameEndDatetime time:" + time);
        // ToString uses the current culture's format and the reader parses with DateTime.Parse
        // under the current culture, so the round trip relies on the culture being the same at
        // save and load.
        PlayerPrefs.SetString(KEY_GAME_END_DATETIME, time.ToString());
    }

    public static DateTime GetGameEndDatetime()
    {
        // Returned when the key is absent (GetString yields an empty string, which Parse rejects)
        // or the stored text does not parse.
        DateTime endDatetime = new DateTime(2000, 1, 1);
        try
        {
            endDatetime = DateTime.Parse(PlayerPrefs.GetString(KEY_GAME_END_DATETIME));
        }
        catch (Exception e)
        {
            DebugPlayMode.Log("GetGameEndDatetime error e:" + e.ToString());
        }

        return endDatetime;
    }

    public static void SetPlayerPrefsData(string key, object saveData)
    {
        if (saveData != null)
        {
            // A null value writes nothing, so an earlier entry under the key stays in place.
            string saveDataJson = LitJson.JsonMapper.ToJson(saveData);
            saveDataJson = dataExchange(saveDataJson);
            PlayerPrefs.SetString(key, saveDataJson);
        }
        else
        {
            DebugPlayMode.Log("SetPlayerPrefsData saveData null");
        }
    }

    public static void EffectMeasureDataSaveToDevice()
    {
        // Adding a field means adding it here and to EffectMeasureDataReadFromDevice with the same
        // key.
        SetPlayerPrefsData(KEY_MEMBERSHIPSTMEASUREINTOTAL, EffectMeasureData.memberShipStMeasureInTotal);
        SetPlayerPrefsData(KEY_EFFECTMEASURECOINJEWELS, EffectMeasureData.effectMeasureCoinJewels);
        SetPlayerPrefsData(KEY_EFFECTMEASUREBILLINGS, EffectMeasureData.effectMeasureBillings);
        SetPlayerPrefsData(KEY_EFFECTMEASUREDINOSAUR_SELLS, EffectMeasureData.effectMeasureDinosaurSells);
        SetPlayerPrefsData(KEY_EFFECTMEASUREGOALS, EffectMeasureData.effctMeasureGoals);
        SetPlayerPrefsData(KEY_EFFECTMEASUREEGGS, EffectMeasureData.effectMeasureEggs);
        SetPlayerPrefsData(KEY_EFFECTMEASURE_BATTLE, EffectMeasureData.effectMeasureBattleInfos);
        SetPlayerPrefsData(KEY_EFFECTMEASURE_FOOD, EffectMeasureData.effectMeasureFoods);
        SetPlayerPrefsData(KEY_EFFECT_EVOLUTION_LAB,EffectMeasureData.effectEvolutionLabs );
        SetPlayerPrefsData(KEY_EFFECT_COLLECTION_REWARD,EffectMeasureData.effectCollectionRewards );
        SetPlayerPrefsData(KEY_EFFECTMEASURE_TICKET, EffectMeasureData.effectMeasureTickets);
        SetPlayerPrefsData(KEY_EFFECT_DAILY_BONUSE, EffectMeasureData.effectMeasureDailyBonuses);
		SetPlayerPrefsData(KEY_EFFECT_JEWEL_ADD,EffectMeasureData.effectMeasureJewelAdds );
    }

    private static void PlayerPrefsSaveGeneric(string key, object saveLists)
    {
        // A fresh object of the runtime type is built only to test that the type is an IList; a
        // type without a parameterless constructor makes Activator throw.
        Type type = saveLists.GetType();
        IList list = Activator.CreateInstance(type) as IList;
        if (list == null) return;
        list = (IList)saveLists;

        // An empty list writes nothing, leaving any earlier entry under the key.
        if (list.Count > 0)
        {
            string json = LitJson.JsonMapper.ToJson(list);
            PlayerPrefs.SetString(key, json); 
        }
    }

    /// <summary>
    /// セーブしたデータの読み込み
    /// </summary>
    public static void EffectMeasureDataReadFromDevice(int dinosaurCnt)
    {
        // Cleared first, so a field whose key is absent or empty keeps the state dinosaurClear
        // leaves it in.
        EffectMeasureData.dinosaurClear();

        object obj;

        // Each read names the type the field was saved as; a null result keeps the field as it is.
        obj = PlayerPrefsRead<EffectMeasureInTotal>(KEY_MEMBERSHIPSTMEASUREINTOTAL);
        if (obj != null) EffectMeasureData.memberShipStMeasureInTotal = (EffectMeasureInTotal)obj;

        obj = PlayerPrefsRead<List<EffectMeasureCoinJewel>>(KEY_EFFECTMEASURECOINJEWELS);
        if (obj != null) EffectMeasureData.effectMeasureCoinJewels = (List<EffectMeasureCoinJewel>)obj;

        obj = PlayerPrefsRead<List<EffectMeasureBilling>>(KEY_EFFECTMEASUREBILLINGS);
        if (obj != null) EffectMeasureData.effectMeasureBillings = (List<EffectMeasureBilling>)obj;

        obj = PlayerPrefsRead<List<EffectMeasureDinosaurSell>>(KEY_EFFECTMEASUREDINOSAUR_SELLS);
        if (obj != null) EffectMeasureData.effectMeasureDinosaurSells = (List<EffectMeasureDinosaurSell>)obj;

        obj = PlayerPrefsRead<List<EffectMeasureGoal>>(KEY_EFFECTMEASUREGOALS);
        if (obj != null) EffectMeasureData.effctMeasureGoals = (List<EffectMeasureGoal>)obj;

        obj = PlayerPrefsRead<List<EffectMeasureEgg>>(KEY_EFFECTMEASUREEGGS);
        if (obj != null) EffectMeasureData.effectMeasureEggs = (List<EffectMeasureEgg>)obj;

		obj = PlayerPrefsRead<List<EffectMeasureBattleInfo>>(KEY_EFFECTMEASURE_BATTLE);
		if (obj != null) EffectMeasureData.effectMeasureBattleInfos = (List<EffectMeasureBattleInfo>)obj;

	    obj = PlayerPrefsRead<List<EffectMeasureFood>>(KEY_EFFECTMEASURE_FOOD);
	    if (obj != null) EffectMeasureData.effectMeasureFoods = (List<EffectMeasureFood>)obj;

        obj = PlayerPrefsRead<List<EffectMeasureLab>>(KEY_EFFECT_EVOLUTION_LAB);
        if (obj != null) EffectMeasureData.effectEvolutionLabs = (List<EffectMeasureLab>)obj;

        obj = PlayerPrefsRead<List<EffectCollectionReward>>(KEY_EFFECT_COLLECTION_REWARD);
        if (obj != null) EffectMeasureData.effectCollectionRewards = (List<EffectCollectionReward>)obj;

        obj = PlayerPrefsRead<List<EffectMeasureTicket>>(KEY_EFFECTMEASURE_TICKET);
        if (obj != null) EffectMeasureData.effectMeasureTickets = (List<EffectMeasureTicket>)obj;

        obj = PlayerPrefsRead<List<EffectMeasureDailyBonuse>>(KEY_EFFECT_DAILY_BONUSE);
        if (obj != null) EffectMeasureData.effectMeasureDailyBonuses = (List<EffectMeasureDailyBonuse>)obj;

		obj = PlayerPrefsRead<List<EffectMeasureJewelAdd>>(KEY_EFFECT_JEWEL_ADD);
		if (obj != null) EffectMeasureData.effectMeasureJewelAdds = (List<EffectMeasureJewelAdd>)obj;
    }

    private static T PlayerPrefsRead<T>(string key)
    {
        object obj = null;
        string str = PlayerPrefs.GetString(key, string.Empty);
        // An absent key falls back to string.Empty, so no parse runs and null is returned for
        // these class types; malformed JSON makes LitJson throw, and nothing here catches it.
        if (str.Length > 0) obj = LitJson.JsonMapper.ToObject<T>(str);
        return (T)obj;
    }

    private static string dataExchange(string str)
    {
        // Returns the text unchanged, so stored values are plain LitJson output.
        return str;
    }
}
}
