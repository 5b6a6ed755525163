/// <summary>
/// Derives the player level from total experience by scanning masterPlayerLvUpTotalExpeLists from
/// the highest entry down for the first threshold (nesExp) the experience reaches, falling back to
/// 1. The progress helpers read entry lv - 1 as level lv's base, and CalcNextExp returns -1 when lv
/// is at or past the table length.
/// </summary>
public class CalcPlayerLv {
	public static int CalcLv()
	{
		return CalcLv(DinosaurLib.DApiReceiverData.playerData.totalExp);
	}

	public static int CalcLv(int exp)
	{
		for (int i = DinosaurLib.DApiReceiverData.masterPlayerLvUpTotalExpeLists.Length - 1; i >= 0; i--)
		{
			if (exp >= DinosaurLib.DApiReceiverData.masterPlayerLvUpTotalExpeLists[i].nesExp)
			{
				return DinosaurLib.DApiReceiverData.masterPlayerLvUpTotalExpeLists[i].level;
			}
		}
		return 1;
	}

	public static int CalcNowExp(int lv)
	{
		return CalcNowExp(lv, DinosaurLib.DApiReceiverData.playerData.totalExp);
	}

	public static int CalcNowExp(int lv, int exp)
	{
		return exp - DinosaurLib.DApiReceiverData.masterPlayerLvUpTotalExpeLists[lv - 1].nesExp;
	}

	public static int CalcNextExp(int lv)
	{
		if (lv >= DinosaurLib.DApiReceiverData.masterPlayerLvUpTotalExpeLists.Length)
		{
			return -1;
		}
		return DinosaurLib.DApiReceiverData.masterPlayerLvUpTotalExpeLists[lv].nesExp - DinosaurLib.DApiReceiverData.masterPlayerLvUpTotalExpeLists[lv - 1].nesExp;
	}
}
