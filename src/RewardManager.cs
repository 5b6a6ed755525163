using System.Collections.Generic;
using DinosaurLib;

/// <summary>
/// 報酬管理: turns the acq* fields of a goal, a league or guild prize or a ranking prize into a
/// list of rewards, and credits such a list to playerData.
/// </summary>
public class RewardManager
{
	public class Reward
	{
		/// <summary>
		/// The number indexes GoalRewardDialog.ICON_NAME (coin, jewel, food, exp).
		/// </summary>
		public enum Type
		{
			coin,
			jewel,
			food,
			exp,
			stone
		}

		public Type type;
		/// <summary>量 (for a stone, how many)</summary>
		public int value;
		/// <summary>石のID, for a stone</summary>
		public int aValue;

		public Reward(Type type, int value, int aValue = 0)
		{
			this.type = type;
			this.value = value;
			this.aValue = aValue;
		}
	}

	public static List<Reward> GetGoalReward(MasterGoal master)
	{
		return MakeRewards(master.acqCoin, master.acqJewel, master.acqFood, master.acqExp, null);
	}

	public static List<Reward> GetGoalReward(GiftReceiveData prize)
	{
		return MakeRewards(prize.acqCoin, prize.acqJewel, prize.acqFood, prize.acqExp, prize.acqStones);
	}

	public static List<Reward> GetGoalReward(MastermRankingPrize prize)
	{
		return MakeRewards(prize.acqCoin, prize.acqJewel, prize.acqFood, prize.acqExp, null);
	}

	/// <summary>
	/// Only amounts above 0 make a reward, in icon order, stones last.
	/// </summary>
	private static List<Reward> MakeRewards(int coin, int jewel, int food, int exp, GiftStoneData[] stones)
	{
		List<Reward> rewards = new List<Reward>();
		int[] values = { coin, jewel, food, exp };
		for (int i = 0; i < values.Length; i++)
		{
			if (values[i] > 0)
			{
				rewards.Add(new Reward((Reward.Type)i, values[i]));
			}
		}
		if (stones != null)
		{
			foreach (GiftStoneData stone in stones)
			{
				rewards.Add(new Reward(Reward.Type.stone, stone.count, stone.stoneId));
			}
		}
		return rewards;
	}

	/// <summary>
	/// 報酬の受け取り: adds each reward to playerData and records the jewels received under kind
	/// and masterId.
	/// </summary>
	public static void GetReward(List<Reward> rewards, EffectMeasureManager.JewelAddKind kind = EffectMeasureManager.JewelAddKind.None, int masterId = 0)
	{
		PlayerStatusInfo status = DApiReceiverData.playerData.statusInfo;
		int jewels = 0;
		foreach (Reward reward in rewards)
		{
			switch (reward.type)
			{
			case Reward.Type.coin:
				status.coins += reward.value;
				break;
			case Reward.Type.jewel:
				status.jewels += reward.value;
				jewels += reward.value;
				break;
			case Reward.Type.food:
				status.foods += reward.value;
				break;
			case Reward.Type.exp:
				DApiReceiverData.playerData.totalExp += reward.value;
				break;
			case Reward.Type.stone:
				StoneUtil.AddStone(reward.aValue, reward.value);
				break;
			}
		}
		EffectMeasureManager.AddJewelAddData(masterId, kind, jewels);
	}
}
