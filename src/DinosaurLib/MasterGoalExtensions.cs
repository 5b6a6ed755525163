/*
 * Extension helpers that read a goal's player progress through GoalsDirector: whether the goal
 * should be shown, its finish state, its player record and the jewel cost of skipping it, plus an
 * int-to-string helper. IsActive also writes progress for area-discovery goals.
 */
using UnityEngine;

namespace DinosaurLib
{
public static class MasterGoalExtensions
{
	//このパノプリを表示すべきかを返す
	public static bool IsActive(this MasterGoal master)
	{
		PlayerGoalInfo pInfo = GoalsDirector.GetPlayerGoalInfoFromMasterGoal(master);
		if (pInfo == null)
			return false;
		
		if(master.type == (int)GoalsType.GOALS_DB_FIND_AREA)
		{
			if(pInfo.finish == 0)
			{
				// Side effect: an area-find goal still at 0 becomes 2 and raises the main GUI
				// flag, even when a later check makes IsActive return false.
				pInfo.finish = 2;
				GoalsDirector.SetMainGuiGoalCheckFlag(true);
			}
		}
		bool result1 = GoalsDirector.CheckReleaseGoal(master.parentId);					//親解放チェック
		int lv = CalcPlayerLv.CalcLv();
		// Example: releaseArea 3 and level 10 pass with clearAreaId 3 and lv 10, and fail with
		// either value one lower.
		bool result2 = DApiReceiverData.playerData.clearAreaId >= master.releaseArea  &&
			lv >= master.level;						//レベル解放チェック
		bool result3 = GoalsDirector.CheckMaxLevelGoal(master,pInfo,lv);				//レベル進捗チェック
		bool result4 = GoalsDirector.CheckExpandGoal(master);							// エリア解放チェック
		bool result5 = GoalsDirector.CheckLeagueIdGoal(master,pInfo);					// リーグ解放チェック

		return result1 && result2 && result3 && result4 && result5
			&& pInfo.finish != 1;//必須の解放条件とインフォ未取得以外
	}

	//パノプリの状態を返す 0-未発見 1-報酬受け取り済み 2-発見登録直後 3-報酬受け取り直後 4-未達
	public static int GetGoalFinishNo(this MasterGoal master)
	{
		int ret = 0;
		PlayerGoalInfo pInfo = GoalsDirector.GetPlayerGoalInfoFromMasterGoal(master);
		if(pInfo != null)
		{
			ret = pInfo.finish;
		}
		return ret;
	}

	public static PlayerGoalInfo GetPlayerData(this MasterGoal master)
	{
		return GoalsDirector.GetPlayerGoalInfoFromMasterGoal(master);
	}

	//パノプリをスキップするために必要なジュエルを返す
	public static int CalcSkipJewel(this MasterGoal master)
	{
        PlayerGoalInfo pInfo = GoalsDirector.GetPlayerGoalInfoFromMasterGoal(master);
        // Needs player info and a non-zero master.count. Integer math multiplies first: skipJewel
        // 10, count 4, pInfo.count 1 gives 10*3/4 = 30/4 = 7.
        return master.skipJewel * (int)(master.count - pInfo.count) / (int)(master.count);
	}

	//呼び出されたときに、引数を文字にして返す
	public static string Parse(this int data)
	{
		return data.ToString();
	}
}
}
