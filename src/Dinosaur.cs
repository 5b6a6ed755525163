/*
 * Wraps a spawned dinosaur sprite object and gathers static helpers that read the global master
 * and player tables in DApiReceiverData. Level comes from experience (exp / 4 + 1), and generation
 * comes from level. The generation then picks which animation and icon name format is used.
 * MakeDinosaur(DinosaurData) builds the object through MakeDinosaur(id, lv) and then stores cData,
 * which GetLevel and ChangeGeneration read. Master-table lookups index by id - 1, so ids are taken
 * to start at 1 with no gaps. The team helpers walk the first five battleMemberData slots and
 * leave out any slot whose dragonId falls in the year 2000.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

/// <summary>
/// 恐竜.
/// </summary>
public class Dinosaur : MonoBehaviour
{
	/// <summary>
	/// CalcGeneration only ever returns the first two values; the third is still accepted by
	/// GetSsAssetString and compared against in CheckGenerationSize.
	/// </summary>
	public enum Generation
	{
		GENERATION_1ST = 1, ///< 第一世代.
		GENERATION_2ND = 2,	///< 第二世代.
		GENERATION_3RD = 3,	///< 第三世代.
	}
	
	public enum Direction
	{
		DIRECTION_LEFT,  ///< 左向.
		DIRECTION_RIGHT, ///< 右向.
	}
	
    public enum AttributeIconStatus
    {
        SmallIcon,
        BigIcon,
        Thumbnail,
        League,
        Battle,
        ShopIcon,
        MelranorMansion,
        Breeding,
        Food,
    }

	/// <summary>
	/// 恐竜データ.
	/// </summary>
	public DinosaurLib.DinosaurData cData;

	/// <summary>
	/// マスターデータ.
	/// </summary>
	public DinosaurLib.MasterDinosaur cMaster; 
	
	/// <summary>
	/// 恐竜の向き.
	/// </summary>
	public Direction eDirection;
	
	/// <summary>
	/// 現在何本目の線路にいるか.
	/// </summary>
	public int iLineNum;
	
	/// <summary>
	/// 恐竜アニメーション用クラス.
	/// </summary>
	private DinosaurAnimation cAnimation;
    
    /// <summary>
    /// 恐竜移動用クラス.
    /// </summary>
    private DinosaurLineMove cMove;
	
	/// <summary>
	/// 恐竜のプレハブへのパス.
	/// </summary>
	private const string DINOSAUR_PREFAB_PATH = "Prefab/Dragon/SsDragon";
	
	/// <summary>
	/// Set by MakeDinosaur from the starting level, and updated by ChangeGeneration when the level
	/// reaches exactly 4.
	/// </summary>
	public Generation eGeneration;
	public const int DINOSAUR_LV_2ND = 4;      ///< 2世代に成るには最低4レベル必要.
	public const int DINOSAUR_LV_3RD = 7;      ///< 3世代に成るには最低7レベル必要.
	/// <summary>
	/// {0:d3} pads the id to three digits, so id 7 gives Chr007_1st_ssa; GetSsAssetString and
	/// GetAnimationFormat fill these in.
	/// </summary>
	public const string DINOSAUR_1ST = "Chr{0:d3}_1st_ssa"; ///< 1世代のフォーマット.
	public const string DINOSAUR_2ND = "Chr{0:d3}_2nd_ssa"; ///< 2世代のフォーマット.


    /// <summary>
    /// Selects one of the four icon name formats in DinosaurIconName, where Battle2nd is handled by
    /// the default branch.
    /// </summary>
    public enum DinoStatus
    {
        Sim1St,
        Sim2nd,
        Battle1St,
        Battle2nd
    }

    /// <summary>
    /// Icon ids are padded to three digits: dinosaur 12 in its first sim form gives
    /// Icon_Chr_012Sim1st.
    /// </summary>
    private const string ICON_SIM_FORMAT_1ST = "Icon_Chr_{0:d3}Sim1st";
    private const string ICON_SIM_FORMAT_2ND = "Icon_Chr_{0:d3}Sim2nd";
    
    private const string ICON_BATTLE_FORMAT_1ST = "Icon_Chr_{0:d3}Battle1st";
    private const string ICON_BATTLE_FORMAT_2ND = "Icon_Chr_{0:d3}Battle2nd";

    /// <summary>
    /// Attribute formats insert the id without padding, so attribute 3 as a small icon gives
    /// Icon_Cmm_SmallElement3; AttributeIconName chooses among them.
    /// </summary>
    private const string ATTRIBUTE_ICON_ELEMENT = "Icon_Cmm_SmallElement{0}";
    private const string ATTRIBUTE_ICON_BIG_ELEMENT = "Icon_Cmm_BigElement{0}";
    private const string ATTRIBUTE_ICON_SHOP_ELEMENT = "Icon_Sim_Shop_Element{0}";
    private const string ATTRIBUTE_ICON_THUMBNAIL = "Bg_Cmm_Thumbnail{0}";
    private const string ATTRIBUTE_ICON_BATTLE_ELEMENT = "Icon_Battle_Battle_Element{0}";
    private const string ATTRIBUTE_ICON_LEAGUE = "Icon_Battle_Mlt_ChrElement{0}";
    private const string ATTRIBUTE_ICON_MELRANOR_ELEMENT = "Icon_Sim_IEO_Element{0}";
    private const string ATTRIBUTE_ICON_BREEDING = "Icon_Sim_BrdH_BreedElement{0}";
    private const string ATTRIBUTE_ICON_FOOD = "Icon_Sim_Cmm_IconElementFood{0}";

	public const string EGG_ICON = "Egg{0:d3}"; ///< エッグアイコンのフォーマット.
	/// <summary>
	/// Two-digit padding: treasure 5 gives Icon_Battle_Battle_DropTreasureBox05.
	/// </summary>
	public const string TREASURE_ICON = "Icon_Battle_Battle_DropTreasureBox{0:d2}"; ///< ターレアボックスアイコンのフォーマット.
	public const string STONE_ICON = "Icon_Battle_Battle_DropStone{0:d2}"; ///< ストーンアイコンのフォーマット.
	public const string DINOSAUR_ICON_NAME_FORMAT = "Card_IconElement{0}";

	/// <summary>
	/// Floor for GetCapDragonLv; temples can only raise the cap above this value.
	/// </summary>
	public const int DEFAULT_CAP_DRAGON_LV = 10;

	/// <summary>
	/// 恐竜のレベルを返す.
	/// </summary>
	/// <returns>恐竜のレベル.</returns>
	public uint GetLevel()
	{
		// Needs cData to be set; exp 10 gives 10 / 4 + 1 = 3.
		return (uint)CalcDinosaurLv(cData.exp);
	}

	/// <summary>
	/// 第二世代になるレベルに達したらアニメーションを差し替える.
	/// </summary>
	public void ChangeGeneration()
	{
		// Acts only when the level is exactly 4 (exp 12 to 15), so a call at any other level
		// leaves the sprite untouched.
		if (GetLevel() == DINOSAUR_LV_2ND)
		{
			Dinosaur dino = gameObject.GetComponent<Dinosaur>();
			Generation gene = CalcGeneration((int)GetLevel());
			dino.eGeneration = gene;

			// The sprite is paused, rebuilt from cMaster.id for the new generation, and then given
			// the SimHabiMove motion, so cMaster must already be set.
			SsSprite ss = dino.GetComponent<SsSprite>();
			ss.Pause();
			ss.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, cMaster.id, gene);
			ss.GetComponent<DinosaurAnimation>().SetMotionData(EnumMotionDinosaur.SimHabiMove);
		}
	}
	
	/// <summary>
	/// 与えられた恐竜IDとレベルに応じたキャラの恐竜を作成する.
	/// </summary>
	/// <param name="id">恐竜ID.</param>
	/// <param name="lv">レベル.</param>
	public static Dinosaur MakeDinosaur(int id, int lv)
	{
		// paramから世代を割り出す
		Generation gene = CalcGeneration(lv);
		
		// 恐竜の作成
		GameObject obj = Instantiate(Resources.Load(DINOSAUR_PREFAB_PATH)) as GameObject;
		// The prefab must already carry SsSprite and DinosaurAnimation, since both are fetched
		// below with GetComponent rather than added.
		Dinosaur dino = obj.AddComponent<Dinosaur>();
		dino.eGeneration = gene;

		// アニメーションを作成してセットする
		SsSprite ss = dino.GetComponent<SsSprite>();
		ss.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, id, gene);
		// Master entries are looked up at id - 1, so id 1 is element 0.
		dino.cMaster     = DApiReceiverData.dinosaurMasters[id-1];
		
		// 恐竜の動きをセットアップ
        dino.cAnimation = dino.GetComponent<DinosaurAnimation>();

		// Master情報をセット
		dino.cMaster = DApiReceiverData.dinosaurMasters[id-1];

        // Runs last, once the sprite animation and cMaster are in place; cData is left unset by
        // this overload.
        dino.cAnimation.Initalize(id);

		return dino;
	}

	/// <summary>
	/// 恐竜を作成する.
	/// </summary>
	/// <returns>The dinosaur.</returns>
	/// <param name="dinosaurData">Dinosaur data.</param>
	public static Dinosaur MakeDinosaur(DinosaurLib.DinosaurData dinosaurData)
	{
		// The saved experience decides the starting level and so the generation; cData is stored
		// only after the object exists, because the level overload does not set it.
		Dinosaur dino = MakeDinosaur(dinosaurData.dinosaurMasId, Dinosaur.CalcDinosaurLv(dinosaurData.exp));
		dino.cData = dinosaurData;
		
		return dino;
	}
	
    /// <summary>
    /// 恐竜のレベル算出
    /// </summary>
    /// <param name="exp">経験値</param>
    /// <returns>恐竜のレベル</returns>
    public static int CalcDinosaurLv(int exp)
    {
        // Integer division: exp 0 to 3 gives level 1, exp 12 gives level 4, and exp 27 gives level
        // 7.
        return exp / 4 + 1;
    }
    
    /// <summary>
    /// 恐竜の世代算出.
    /// </summary>
    /// <returns>恐竜の世代.</returns>
    /// <param name="lv">恐竜レベル.</param>
    public static Generation CalcGeneration(int lv) {
        // Level 3 gives the first generation; level 4 and every higher level, 7 included, give the
        // second.
        if(lv < DINOSAUR_LV_2ND) {
            return Generation.GENERATION_1ST;
        }
        
        return Generation.GENERATION_2ND;
    }
    
    public static Generation CalcGenerationFromExp(int exp)
    {
        // exp 12 becomes level 4 and so the second generation.
        int lv = CalcDinosaurLv(exp);
        return CalcGeneration(lv);
    }
	
	/// <summary>
	/// 恐竜IDから恐竜のパスを返す.
	/// </summary>
	/// <returns>恐竜ゲームオブジェクトのパス.</returns>
	/// <param name="id">恐竜ID.</param>
	/// <param name="generation">第何世代か.</param>
	public static string DinosaurPath(int id, Generation generation)
	{
		string ret = string.Empty;

		return ret;
	}
	
    /// <summary>
    /// Bundleファイルから読み込める画像アトラスのパス.
    /// </summary>
    /// <returns>画像アトラスのパス.</returns>
    /// <param name="id">恐竜ID.</param>
    /// <param name="generation">恐竜の世代.</param>
    public static string GetSsAssetString(int id, Generation generation)
    {
        // The second and third generations share the second-generation format, so id 5 at
        // GENERATION_2ND gives Chr005_2nd_ssa. A value outside the enum members logs an error and
        // yields null.
        switch(generation) {
        case Generation.GENERATION_1ST:
            return string.Format(DINOSAUR_1ST, id);
        case Generation.GENERATION_2ND:
        //fall through
        case Generation.GENERATION_3RD:
            return string.Format(DINOSAUR_2ND, id);
        default:
            DebugPlayMode.LogError("NON GENERATION");
            return null;
        }
    }

    public static string GetSsAssetString(int id, int exp)
    {
        // exp 0 to 11 picks the first-generation asset, and exp 12 and above pick the second.
        Generation generation = CalcGenerationFromExp(exp);
        return GetSsAssetString(id, generation);
    }
	
	public static string AttributeIconName( int attributeId, AttributeIconStatus status )
	{
		string attributeIconName = string.Empty;
		
		// Each status maps to one format; Thumbnail, and any value no branch matches, falls to the
		// thumbnail format at the end.
		if (status == AttributeIconStatus.SmallIcon) {
			attributeIconName = string.Format(ATTRIBUTE_ICON_ELEMENT, attributeId);
		}
		else if (status == AttributeIconStatus.BigIcon)
		{
			attributeIconName = string.Format(ATTRIBUTE_ICON_BIG_ELEMENT, attributeId);
		}
		else if (status == AttributeIconStatus.League)
		{
			attributeIconName = string.Format(ATTRIBUTE_ICON_LEAGUE, attributeId);
		}
		else if (status == AttributeIconStatus.Battle)
		{
			attributeIconName = string.Format(ATTRIBUTE_ICON_BATTLE_ELEMENT, attributeId);
		}
        else if (status == AttributeIconStatus.ShopIcon)
        {
            attributeIconName = string.Format(ATTRIBUTE_ICON_SHOP_ELEMENT, attributeId);
        }
        else if (status == AttributeIconStatus.MelranorMansion)
        {
            attributeIconName = string.Format(ATTRIBUTE_ICON_MELRANOR_ELEMENT, attributeId);
        }
        else if (status == AttributeIconStatus.Breeding)
        {
            attributeIconName = string.Format(ATTRIBUTE_ICON_BREEDING, attributeId);
        }
        else if(status == AttributeIconStatus.Food)
        {
            attributeIconName = string.Format(ATTRIBUTE_ICON_FOOD, attributeId);
        }
		else {
			attributeIconName = string.Format(ATTRIBUTE_ICON_THUMBNAIL, attributeId);
		}
		
		return attributeIconName;
	}

	public static string DinosaurIconName(int dinosaurId, DinoStatus generation)
	{
		string iconName = string.Empty;
		
		// Battle2nd, and any value not covered by a case, uses the second battle format.
		switch(generation) {
		case DinoStatus.Sim1St:
            iconName = string.Format(ICON_SIM_FORMAT_1ST, dinosaurId);
			break;
		case DinoStatus.Sim2nd:
            iconName = string.Format(ICON_SIM_FORMAT_2ND, dinosaurId);
			break;
		case DinoStatus.Battle1St:
			iconName = string.Format(ICON_BATTLE_FORMAT_1ST, dinosaurId);
			break;
		default:
			iconName = string.Format(ICON_BATTLE_FORMAT_2ND, dinosaurId);
			break;
		}
		
		return iconName;
	}

    public static Vector3 CheckGenerationSize(DinosaurLib.DinosaurData dino)
    {
        DinosaurLib.MasterDinosaur dmaster = DApiReceiverData.dinosaurMasters[dino.dinosaurMasId - 1];
        // The scale is 1.3 for attribute id 5 and 1.5 for all others. It is applied only when
        // CalcGeneration returns the third generation; otherwise the result is Vector3.one.
        float yajirushiScale = (dmaster.dinosaurAttributeId == 5 ? 1.3f : 1.5f);
        return (CalcGeneration(Dinosaur.CalcDinosaurLv(dino.exp)) != Dinosaur.Generation.GENERATION_3RD ? Vector3.one : Vector3.one * yajirushiScale);
    }

	public static int GetAttributeId(int dinoMst)
	{
		return DApiReceiverData.dinosaurMasters[dinoMst-1].dinosaurAttributeId;
	}

	public static BattleSkill GetSkill(int dinoMst)
	{
		// dinoMst is a master id looked up at dinoMst - 1; the result is the master's battleSkill,
		// or null when it has none.
		if(DApiReceiverData.dinosaurMasters[dinoMst-1].battleSkill == null) return null;
		return DApiReceiverData.dinosaurMasters[dinoMst-1].battleSkill;
	}

	public static BattleLeaderSkill GetLeaderSkill(int dinoMst)
	{
        if (DApiReceiverData.dinosaurMasters[dinoMst-1].battleLeaderSkill == null) return null;
        return DApiReceiverData.dinosaurMasters[dinoMst-1].battleLeaderSkill;
    }
	
	/// <summary>
	/// A linear scan with no early exit, so with duplicate no values the last match wins; returns
	/// null when nothing matches.
	/// </summary>
	public static DinosaurData GetDinosaurData(DateTime no)
	{
		DinosaurData dinosaur = null;
		
		for (int i = 0; i < DApiReceiverData.dinosaurDatas.Count; i++)
		{
			DinosaurData dinosaurD = (DinosaurData)DApiReceiverData.dinosaurDatas[i];
			
			if (dinosaurD.no == no) {
				dinosaur = dinosaurD;
			}
		}
		
		return dinosaur;
	}
	
	public static bool CheckTeam(DateTime no)
	{
		bool team = false;
        
		// Assumes battleMemberData has at least five slots; a slot whose dragonId is in the year
		// 2000 is skipped before the comparison.
		for (int i = 0; i < 5; i++) {
            if(DApiReceiverData.playerData.battleMemberData[i].dragonId.Year == 2000)
            {
                continue;
            }
			if (DApiReceiverData.playerData.battleMemberData[i].dragonId == no) {
				team = true;
				break;
			}
		}
		
		return team;		
	}
	
	public static double CalAverageBattleMemberRarity()
	{
		double rarity = 0;
		int count = 0;
		
		// Averages rarity over the non-skipped slots with masterId above 0, so rarities 3 and 4
		// give 3.5; with no such slot the result is 0.
		for (int i = 0; i < 5; i++) {
            if(DApiReceiverData.playerData.battleMemberData[i].dragonId.Year == 2000)
            {
                continue;
            }
			if (DApiReceiverData.playerData.battleMemberData[i].masterId > 0) {
				MasterDinosaur mDino = GetMasterData(DApiReceiverData.playerData.battleMemberData[i].masterId);
				
				rarity += mDino.rarity;
				++count;
			}
		}
		
		if (count > 0) {
			rarity /= count;
		}
		
		return rarity;		
	}
	
	public static DinosaurData GetLeaderDragon()
	{
		DinosaurData leader = null;
		
		// Returns the dinosaur of the first slot flagged as leader, looked up by dragonId; null
		// when no slot is a leader or the lookup finds nothing.
		for (int i = 0; i < 5; i++) {
            if(DApiReceiverData.playerData.battleMemberData[i].dragonId.Year == 2000)
            {
                continue;
            }
			if (DApiReceiverData.playerData.battleMemberData[i].leader) {
				leader = GetDinosaurData(DApiReceiverData.playerData.battleMemberData[i].dragonId);
				break;
			}
		}
		
		return leader;
	}
	
	public static int GetBattleMemberCount()
	{
		int count = 0;
		
		for (int i = 0; i < 5; i++) {
            if(DApiReceiverData.playerData.battleMemberData[i].dragonId.Year == 2000)
            {
                continue;
            }
			
			// Counts every slot whose dragonId is not in the year 2000, so the result ranges from
			// 0 to 5.
			++count;
		}
		
		return count;
	}
	
	public static bool GetBattleMemberBusy()
	{
		bool ret = false;
		
		for (int i = 0; i < 5; i++) {
            if(DApiReceiverData.playerData.battleMemberData[i].dragonId.Year == 2000)
            {
                continue;
            }
			
			// Every non-skipped slot must resolve through GetDinosaurData, because the result is
			// read without a null check. The first member whose status is not 1 makes the result
			// true.
			DinosaurData dinosaur = GetDinosaurData(DApiReceiverData.playerData.battleMemberData[i].dragonId);
			if (dinosaur.status != 1) {
				ret = true;
				break;
			}
		}
		
		return ret;
	}
	
	public static bool IsLeaderDragon(DinosaurData doragon)
	{
		bool ret = false;
		
		for (int i = 0; i < 5; i++) {
            if(DApiReceiverData.playerData.battleMemberData[i].dragonId.Year == 2000)
            {
                continue;
            }
			
			// Both conditions must hold on the same slot: the dinosaur's no matches and that slot
			// carries the leader flag.
			if (DApiReceiverData.playerData.battleMemberData[i].dragonId == doragon.no && DApiReceiverData.playerData.battleMemberData[i].leader) {
				ret = true;
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// 世代、IDからssアセット名.
	/// </summary>
	/// <returns>The animation format.</returns>
	/// <param name="ration">世代.</param>
	/// <param name="id">世代ID.</param>
	public static string GetAnimationFormat(Generation ration, int id)
    {
        // Only GENERATION_2ND selects the second format; every other value, the third generation
        // included, uses the first-generation one.
        string format = DINOSAUR_1ST;
        if (ration == Generation.GENERATION_2ND) {
            format = DINOSAUR_2ND;
        }

		format = string.Format(format, id);

		return format;
	}

    public static MasterDinosaur GetMasterData(int id)
    {
        // The index is id - 1, so an id of 0 or above the table's length throws.
        return DApiReceiverData.dinosaurMasters[id-1];
    }

	/// <summary>
	/// Eggのアイコン名を返す.
	/// </summary>
	/// <returns>The egg name.</returns>
	/// <param name="id">エッグID.</param>
	public static string GetEggName(int id)
	{
		// Three-digit padding: egg 4 gives Egg004.
		return string.Format(EGG_ICON, id);
	}
	
	/// <summary>
	/// ターレアアイコン名を返す.
	/// </summary>
	/// <returns>The treasure name.</returns>
	/// <param name="id">ターレアID.</param>
	public static string GetTreasureName(int id)
	{
		return string.Format(TREASURE_ICON, id);
	}
	
	/// <summary>
	/// ストーンアイコンを返す.
	/// </summary>
	/// <returns>The stone name.</returns>
    /// <param name="id">ストーンID.</param>
	public static string GetStoneName(int id)
	{
		// Two-digit padding, like the treasure icon: stone 12 gives
		// Icon_Battle_Battle_DropStone12.
		return string.Format(STONE_ICON, id);
	}

    public static int NeedFood(int dragonId, int level)
    {
        // Looks up the master at dragonId - 1 and uses the overload below.
        MasterDinosaur d = DApiReceiverData.dinosaurMasters[dragonId - 1];
        return NeedFood(d, level);
    }

    public static int NeedFood(MasterDinosaur md, int level)
    {
        int needFood = 0;
        // The table path needs both arrays to be non-empty, with non-zero first entries and equal
        // lengths; otherwise the food cost doubles each level, starting from initFeedValue.
        if (md.lvUpNecFoodLV.Length > 0
            && md.lvUpNecFoodLV[0] != 0
            && md.lvUpNecFoodValue.Length > 0
            && md.lvUpNecFoodValue[0] != 0
            && md.lvUpNecFoodLV.Length == md.lvUpNecFoodValue.Length)
        {
            int lv = 1;
            int next = 0;
            // Level 1 costs initFeedValue. Segment i multiplies the previous cost by
            // lvUpNecFoodValue[i] for each level below the next boundary lvUpNecFoodLV[i + 1], and
            // the last segment has no upper limit. lvUpNecFoodLV[0] itself is only checked for
            // non-zero. Example: levels {1, 5}, values {2, 1.5}, initFeedValue 10, level 6 gives
            // 20, 40 and 80 for levels 2 to 4, then 120 and 180 for levels 5 and 6.
            for (int i = 0; i < md.lvUpNecFoodLV.Length; ++i)
            {
                if (i + 1 < md.lvUpNecFoodLV.Length)
                {
                    next = md.lvUpNecFoodLV[i + 1];
                }
                else
                {
                    next = int.MaxValue;
                }

                while (lv <= level)
                {
                    if (lv == 1)
                    {
                        needFood = md.initFeedValue;
                        ++lv;
                    }
                    else if (lv < next)
                    {
                        // Rounded after each step, with halves going away from zero (2.5 becomes
                        // 3), and the rounded value feeds the next level.
                        needFood = (int)Math.Round(needFood * md.lvUpNecFoodValue[i], MidpointRounding.AwayFromZero);
                        ++lv;
                    }
                    else
                    {
                        break;
                    }
                }

                // Once lv has passed the requested level, later segments are skipped. A level
                // below 1 never enters the loop and returns 0.
                if (level < lv)
                {
                    break;
                }
            }
        }
        else
        {
            // initFeedValue 10 at level 4 gives 10 * 2^3 = 80; level 0 gives 2^-1, which casts to
            // 0, so the result is 0.
            needFood = md.initFeedValue * (int)Mathf.Pow(2, level - 1);
        }

        return needFood;
    }

    public static bool JudgmentAppearanceDragon(int dragonId, int playerLevel, int clearAreaId)
    {
        bool ret = true;
        MasterDinosaur d = DApiReceiverData.dinosaurMasters[dragonId - 1];
        // The two limits are checked separately: the dragon appears only when the cleared area
        // reaches releaseArea and the player level reaches the master's level.
        if (clearAreaId < d.releaseArea)
        {
            ret = false;
        }
        if (playerLevel < d.level)
        {
            ret = false;
        }
        return ret;
    }

    public static bool leaderSkillAllow(int dragonId, int lv)
    {
        bool ret = false;
        MasterDinosaur d = DApiReceiverData.dinosaurMasters[dragonId - 1];
        // Needs the level to reach leaderSkillAllowLv and a leader skill id above 0.
        if (d.leaderSkillAllowLv <= lv && d.battleLeaderSkillId > 0)
        {
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// 恐竜図鑑に登録済みの恐竜の数をカウントします。
    /// </summary>
    /// <returns>登録数</returns>
    public static int CountDragonCollection()
    {
        int count = 0;
        if (DApiReceiverData.playerData.dinosaurCollections == null)
        {
            return 0;
        }
        // Only positive entries count as registered; UpdateCollectionReward reads the same entries
        // as levels per master id.
        foreach (int d in DApiReceiverData.playerData.dinosaurCollections)
        {
            if (d > 0)
            {
                ++count;
            }
        }
        return count;
    }

    public static MasterCollectionReward UpdateCollectionReward()
    {
        IEnumerable<MasterCollectionReward> mcrs = DApiReceiverData.masterCollectionRewards;
        int[] dc = DApiReceiverData.playerData.dinosaurCollections;
        int[] cr = DApiReceiverData.playerData.collectionReward;

        MasterCollectionReward nearest = null;
        if (mcrs != null)
        {
            int limit;
            int count;
            int l;
            foreach (MasterCollectionReward m in mcrs)
            {
                // Rewards already marked in collectionReward are skipped. A reward is complete
                // when every required dragon has a positive collection level at least equal to its
                // required level, so a reward with no required dragons is complete at once.
                if (cr[m.id - 1] == 0)
                {
                    limit = m.needDragons.Length;
                    count = 0;
                    l = 0;
                    for (int i = 0; i < m.needDragons.Length; ++i)
                    {
                        l = dc[m.needDragons[i].dragonId - 1];
                        if (0 < l && m.needDragons[i].level <= l)
                        {
                            ++count;
                        }
                    }
                    if (count == limit)
                    {
                        // Marks the reward in playerData.collectionReward so later calls skip it.
                        // Every newly completed reward is marked, but only the first in
                        // enumeration order is returned.
                        DApiReceiverData.playerData.collectionReward[m.id - 1] = 1;
                        if (nearest == null)
                        {
                            nearest = m;
                        }
                    }
                }
            }
        }
        return nearest;
    }

    /// <returns><c>true</c>, if breed hint boost was ised, <c>false</c> otherwise.</returns>
    /// <param name="dinosaurMasId">Dinosaur mas identifier.</param>
    public static bool IsBreedHintBoost(int dinosaurMasId)
    {
        float boostRemainTime = 0f;
        MasterBreedingBoostHint[] masterBreedingBoostHints = DApiReceiverData.masterBreedingBoostHints;
        // The first hint whose resultDragonId matches supplies the remaining time. With no match
        // the time stays 0, which the overload can never accept, so the result is false.
        for (int i = 0; i < masterBreedingBoostHints.Length; i++)
        {
   		    if(dinosaurMasId == masterBreedingBoostHints[i].resultDragonId)
   		    {
   			    boostRemainTime = masterBreedingBoostHints[i].boostRemainTime;
                break;
   		    }
   	    }
        
        return IsBreedHintBoost(dinosaurMasId, boostRemainTime);
    }

    public static bool IsBreedHintBoost(int dinosaurMasId, float boostRemainTime)
    {
        DateTime now = DinoDateTime.GetDinosaurPstTime(false);
        if (DApiReceiverData.playerData.breedHintBoosts == null)
        {
            return false;
        }
        // Boost state is indexed by master id - 1. The boost is active while 0 < seconds since
        // boostBeginDateTime <= boostRemainTime. A boost begun 100 s ago with 3600 s remaining is
        // active; one with a begin time in the future is not.
        DateTime activeTime = DApiReceiverData.playerData.breedHintBoosts[dinosaurMasId-1].boostBeginDateTime;
        float time = (float)(now - activeTime).TotalSeconds;

        return ((time <= 0 || boostRemainTime < time) ? false : true);
    }

    /// <summary>
    /// boostUpRateからboostUpに応じたブースト率を算出して返します。
    /// </summary>
    /// <returns></returns>
    /// <param name="dinosaurMasId">Dinosaur mas identifier.</param>
    public static float GetBoostUpRate(int dinosaurMasId)
    {
        float boostUpRate = 0f;
        // The player's boost level is read at dinosaurMasId - 1. The first matching master hint
        // supplies the rates, and 0 is returned when none matches.
        int boostUp = DApiReceiverData.playerData.breedHintBoosts[dinosaurMasId-1].boostUp;
        
        foreach (MasterBreedingBoostHint mb in DApiReceiverData.masterBreedingBoostHints)
        {
            if (mb.resultDragonId == dinosaurMasId)
            {
                boostUpRate = GetBoostUpRate(mb.boostUpRate, mb.boostUpgradeRate, boostUp);
                break;
            }
        }

        return boostUpRate;
    }

    public static float GetBoostUpRate(int boostUpRate, int boostUpgradeRate, int boostUp)
    {
        // Each boost level above 1 adds boostUpgradeRate: rate 10, upgrade 5 and boostUp 3 give 10
        // + 5 * 2 = 20, while boostUp 1 gives the base rate.
        return boostUpRate + (float)boostUpgradeRate * (boostUp - 1);
    }

    public static bool IsBreedRateUpTicketBoost(int dinosaurMasId)
    {
        MasterDinosaur dinosaur = DApiAccess.getMasterDinosaurFromId(dinosaurMasId, DApiReceiverData.dinosaurMasters);
        return IsBreedRateUpTicketBoostByRareLevel(dinosaur.rareLevel);
    }

    public static bool IsBreedRateUpTicketBoostByRareLevel(int rareLevel)
    {
        // The dictionary is keyed by the rare level as a string, so rare level 3 is looked up as
        // "3"; with no entry there is no boost.
        if (DApiReceiverData.playerData.breedRateUpTicketBoosts == null || !DApiReceiverData.playerData.breedRateUpTicketBoosts.ContainsKey("" + rareLevel))
        {
            return false;
        }

        BreedRateUpTicketBoost boostData = (BreedRateUpTicketBoost)DApiReceiverData.playerData.breedRateUpTicketBoosts["" + rareLevel];    // dictionaryインデックスアクセスにはstring必須
        DateTime now = DinoDateTime.GetDinosaurPstTime(false);
        DateTime activeTime = boostData.boostBeginDateTime;
        // Same window rule as IsBreedHintBoost, with remainingTime as the limit.
        float time = (float)(now - activeTime).TotalSeconds;

        return ((time <= 0 || boostData.remainingTime < time) ? false : true);
    }

    public static float GetBreedRateUpTicketBoostRate(int dinosaurMasId)
    {
        MasterDinosaur dinosaur = DApiAccess.getMasterDinosaurFromId(dinosaurMasId, DApiReceiverData.dinosaurMasters);

        // Returns the stored boostRate whenever an entry exists for the rare level, without
        // looking at its time window, and 0 otherwise.
        if (DApiReceiverData.playerData.breedRateUpTicketBoosts == null || !DApiReceiverData.playerData.breedRateUpTicketBoosts.ContainsKey("" + dinosaur.rareLevel))
        {
            return 0;
        }

        BreedRateUpTicketBoost boostData = (BreedRateUpTicketBoost)DApiReceiverData.playerData.breedRateUpTicketBoosts["" + dinosaur.rareLevel];
        return (float)boostData.boostRate;
    }

    public static int GetCapDragonLv(int dinosaurAttributeId)
    {
        MasterMagicTemple[] masterMagicTemples = DApiReceiverData.masterMagicTemples;
        List<MagicTempleData> magicTempleDatas = DApiReceiverData.magicTempleDataLists;
        // Starts at the default and only rises. Temple entries with status 1 are skipped, as are
        // master ids beyond the table. The highest releaseDragonLv among temples of the matching
        // attribute wins, so releases of 15 and 20 give 20.
        int lv = DEFAULT_CAP_DRAGON_LV;
        if (0 < masterMagicTemples.Length && magicTempleDatas != null && 0 < magicTempleDatas.Count)
        {
            int masId = 0;
            for (int i = 0; i < magicTempleDatas.Count; i++)
            {
                if (magicTempleDatas[i].status == 1)
                {
                    continue;
                }

                masId = magicTempleDatas[i].masterId - 1;
                if (masId < masterMagicTemples.Length)
                {
                    if (dinosaurAttributeId == masterMagicTemples[masId].dinosaurAttributeId && lv < masterMagicTemples[masId].releaseDragonLv)
                    {
                        lv = masterMagicTemples[masId].releaseDragonLv;
                    }
                }
            }
        }
        
        return lv;
    }

    public static bool CheckUpgradeShrine(MasterMagicTemple master, ref int refCount, bool checkAll = false)
    {
        // Reset first so that every early return leaves refCount at 0.
        refCount = 0;

        if (checkAll)
        {
            // With checkAll, master.upgrade must be at least 1. The temple it points to, at index
            // upgrade - 1, sets the player level and the cleared area that must be reached.
            if (master.upgrade < 1)
            {
                return false;
            }
            if (CalcPlayerLv.CalcLv() < DApiReceiverData.masterMagicTemples[master.upgrade - 1].level)
            {
                return false;
            }
            if (DApiReceiverData.playerData.clearAreaId < DApiReceiverData.masterMagicTemples[master.upgrade-1].releaseArea)
            {
                return false;
            }
        }

        int count = 0;

        MasterDinosaur[] dinoMaster = DApiReceiverData.dinosaurMasters;
        int[] collectionLevelArray = DApiReceiverData.playerData.dinosaurCollections;

        for (int i = 0; i < dinoMaster.Length; i++)
        {
            // Counts master dinosaurs of upgradeAttributeId whose collection level reaches
            // upgradeLv, leaving out ids beyond the collection array. The result is true once the
            // count reaches upgradeCount, so 4 qualifying dinosaurs with upgradeCount 3 give true
            // and refCount 4.
            if (master.upgradeAttributeId == dinoMaster[i].dinosaurAttributeId
                && (dinoMaster[i].id - 1) < collectionLevelArray.Length
                && master.upgradeLv <= collectionLevelArray[dinoMaster[i].id - 1]
                )
            {
                count++;
            }
        }

        refCount = count;

        return ((master.upgradeCount <= count) ? true : false);
    }

    public static SortUI.DINOSAUR_ATTRIBUTE GetDinosaurAttributeFixRange(SortUI.DINOSAUR_ATTRIBUTE attributeId)
    {
        SortUI.DINOSAUR_ATTRIBUTE fixId = attributeId;
        int id = (int)attributeId;

        // Ids up to 8 and above 17 pass through unchanged; 14 maps to BIRTHSTONE, and 9 to 13 and
        // 15 to 17 map to SPRING.
        if (id <= 8)
        {
            fixId = attributeId;
        }
        else if (id == 14)
        {
            fixId = SortUI.DINOSAUR_ATTRIBUTE.BIRTHSTONE;
        }
        else if (9 <= id && id <= 13)    // 春-水穴
        {
            fixId = SortUI.DINOSAUR_ATTRIBUTE.SPRING;
        }
        else if (15 <= id && id <= 17)   // ゴシック-ダーク
        {
            fixId = SortUI.DINOSAUR_ATTRIBUTE.SPRING;
        }

        return fixId;
    }

	public static List<int> GetBattleMembers()
	{
        List<int> members = new List<int>();
		
		for (int i = 0; i < 5; i++)
		{
			// Unlike the other team helpers, which skip only the year 2000, this keeps only slots
			// dated after 2000 and also skips null slots. It returns master ids, possibly fewer
			// than five.
			BattleMemberData battleMemberData = DApiReceiverData.playerData.battleMemberData[i];
			
			if (battleMemberData != null)
			{
				if (battleMemberData.dragonId.Year > 2000)
				{
					members.Add(battleMemberData.masterId);
				}
			}
		}
		
		return members;
	}

    public static MasterAttributeFood GetMasterAttributeFood(int id)
    {
        MasterAttributeFood food = null;

        MasterAttributeFood master = null;
        MasterAttributeFoodDetail detail = null;

        // Finds the first item with this id across all groups. The inner break leaves only the
        // item loop, so the outer loop stops on the master check that follows.
        for (int i = 0; i < DApiReceiverData.masterAttributeFoods.Length; i++)
        {
            for (int k = 0; k < DApiReceiverData.masterAttributeFoods[i].items.Length; k++)
            {
                if (id == DApiReceiverData.masterAttributeFoods[i].items[k].id)
                {
                    master = DApiReceiverData.masterAttributeFoods[i];
                    detail = DApiReceiverData.masterAttributeFoods[i].items[k];
                    break;
                }
            }

            if (master != null)
            {
                break;
            }
        }

        // Returns a new object that carries the group's kind and a one-element items array holding
        // the matched detail; null when no item matches.
        if (master != null)
        {
            food = new MasterAttributeFood();
            food.kind = master.kind;
            food.items = new MasterAttributeFoodDetail[1];
            food.items[0] = detail;
        }

        return food;
    }

    public static bool[] GetMasterAttributeFoodEnable()
    {
        bool[] masterAttributeFoodEnable = null;

        if (DApiReceiverData.playerData.attributeFoods != null)
        {
            // Sized by the player's attributeFoods and indexed by attribute - 1, so attribute ids
            // must lie in 1 to length. Null is returned when the player has no attributeFoods.
            masterAttributeFoodEnable = new bool[DApiReceiverData.playerData.attributeFoods.Length];

            int attribute_id = 0;
            int enable = 0;
            int ENABLE_OK = 1;

            // 初期化
            for (int i = 0; i < masterAttributeFoodEnable.Length; i++)
            {
                masterAttributeFoodEnable[i] = false;
            }
            // 属性情報(撒エさ)から有効フラグを取得
            for (int i = 0; i < DApiReceiverData.masterAttributeFoods.Length; i++)
            {
                for (int k = 0; k < DApiReceiverData.masterAttributeFoods[i].items.Length; k++)
                {
                    attribute_id = DApiReceiverData.masterAttributeFoods[i].items[k].attribute;
                    enable = DApiReceiverData.masterAttributeFoods[i].items[k].enable;
                    
                    // A flag that is set to true is never cleared, so an attribute is enabled when
                    // any of its items has enable 1, whatever the order.
                    if (! masterAttributeFoodEnable[attribute_id-1])
                    {
                        masterAttributeFoodEnable[attribute_id-1] = (enable == ENABLE_OK) ? true : false;
                    }
                }
            }
        }

        return masterAttributeFoodEnable;
    }
}
