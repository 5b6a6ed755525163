namespace DinosaurLib
{
	/// <summary>
	/// 恐竜の属性 (血統). The number is the master dinosaurAttributeId and names the icon sprites;
	/// the epic bloodlines are 8 to 17 (DinoMasterDataUtil).
	/// </summary>
	public enum EnumDinosaurAttribute
	{
		FIRE = 1,
		LEAF = 2,
		EARTH = 3,
		LIGHTNING = 4,
		WATER = 5,
		BRIGHTNESS = 6,
		DARK = 7,
		EPIC = 8,
		BIRTHSTONE = 9,
		SPRING = 10,
		SUMMER = 11,
		AUTUMN = 12,
		WINTER = 13,
		GALAXY = 14,
		ZODIAC = 15,
		SUN = 16,
		MOON = 17
	}

	/// <summary>
	/// One motion of a dinosaur: the index into Motion.startFlame and endFlame (11 each), in the
	/// column order of Resources/Files/dinosaur_motion.
	/// </summary>
	public enum EnumMotionDinosaur
	{
		BattleAttack,
		BattleChara,
		BattleMove,
		BattleWait,
		SimDiaChara,
		SimDiaMove,
		SimDiaWait,
		SimHabiChara,
		SimHabiMove,
		SimHabiWait,
		Sleeping
	}

	/// <summary>
	/// Asset bundle items; the dinosaur ones have one slot per dinosaur.
	/// </summary>
	public enum EnumItemId
	{
		DINOSAUR,
		DINOSAUR_RGBA
	}

	/// <summary>
	/// 餌の種類, the master foodKind (FeedAnimation takes 2 as the attribute food).
	/// </summary>
	public enum FoodKind
	{
		Normal = 1,
		Attribute = 2
	}

	/// <summary>
	/// 課金アイテムの種類, compared with the master appkind.
	/// </summary>
	public enum PurchaseKind
	{
		Normal = 1,
		StartPack = 2,
		LimitedTime = 3
	}

	/// <summary>
	/// What a free gift to a friend holds; the number goes into the setSendGift path.
	/// </summary>
	public enum SendGiftKind
	{
		Jewel = 1,
		Stone = 2
	}

	/// <summary>
	/// The code of a server reply that succeeded.
	/// </summary>
	public enum ReceiverCode
	{
		RECEIVER_CODE_OK = 1
	}

	/// <summary>
	/// Goal types of the goal master that GoalsDirector.GOAL_TYPE does not list: a found area
	/// counts as found when it is shown. GOAL_TYPE stops at 69 and resumes at 73.
	/// </summary>
	public enum GoalsType
	{
		GOALS_DB_FIND_AREA = 70
	}

	/// <summary>
	/// expansionInfo.status as ShopGUI and DinoDataInit write it: 1 while building, 2 once done.
	/// </summary>
	public enum ExpansionState
	{
		End = 2
	}

	/// <summary>
	/// Friend status as the server keeps it in PlayerFriendData.status: 0 denied, 1 applying,
	/// 2 friend, 3 a request waiting for this player's answer.
	/// </summary>
	public static class PlayerFriendStatus
	{
		public const int Denial = 0;
		public const int Friend = 2;

		public enum FR_STATUS
		{
			FRIEND = 2,
			REQUEST_WAITING = 3
		}
	}

	/// <summary>
	/// Stones of one kind, by level; StoneKind indexes StoneData.stoneDetail (level - 1).
	/// </summary>
	public class StoneManager
	{
		public enum StoneKind
		{
			Lv1 = 0,
			Lv4 = 3
		}
	}
}
