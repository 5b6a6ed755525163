/*
 * Computes the damage multiplier of an attacking attribute against a defending one. AttackRate
 * dispatches on the attacker to a per-attribute check, which returns 1.5 for a strong matchup, 0.5
 * for a weak one, 1.2 or 1.5 for special attributes against elemental ones, and 1 otherwise. The
 * file also holds a small component that destroys its object once its tween finishes.
 */
using UnityEngine;
namespace Battle {
public class Attribute{

    /// <summary>
    /// Multipliers returned by the checks; 1 is the neutral rate used whenever no rule matches.
    /// </summary>
    public const float WEEKNESS_RATE = 0.5f;
    public const float STORANGTH_RATE = 1.5f;
    public const float EPIC_RATE = 1.2f;
    public const float GALAXY_RATE = 1.5f;
    // 相性用UIのスプライト名
    public static string GetSpriteName(DinosaurLib.EnumDinosaurAttribute type) {
        // Delegates to Dinosaur's icon lookup for the small-icon variant, passing the attribute as
        // its integer value.
        return Dinosaur.AttributeIconName((int)type, Dinosaur.AttributeIconStatus.SmallIcon);
    }

    // 仕様書を見てください。
	public static float AttackRate(DinosaurLib.EnumDinosaurAttribute attackType , DinosaurLib.EnumDinosaurAttribute deffenceType)
	{
		// Only the defender is passed on; an attacker with no case falls to the default and deals
		// neutral damage. Example: FIRE attacking LEAF returns 1.5, FIRE attacking WATER returns
		// 0.5.
		switch(attackType)
		{
		case DinosaurLib.EnumDinosaurAttribute.FIRE:		// 火属性
			return FireCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.LEAF:		// 葉属性
			return WoodCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.EARTH:		// 土属性
			return EarthCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.LIGHTNING:	// 雷属性
			return ThurnderCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.WATER:		// 水属性
			return WaterCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.BRIGHTNESS:	// 光属性
			return BrightNessCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.DARK:		// 闇属性
			return DarkCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.EPIC:	// エピック属性
			return EpicCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.BIRTHSTONE:	// 誕生石属性
			return BirthStoneCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.SPRING:		// 春属性
			return SpringCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.SUMMER:		// 夏属性
			return SummerCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.AUTUMN:		// 秋属性
			return AutumnCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.WINTER:		// 冬属性
			return WinterCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.GALAXY:	// ギャラクシー属性
			return GalaxyCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.ZODIAC:		// 十二支属性
			return ZodiacCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.SUN:			// 太陽属性
			return SunCheck(deffenceType);
		case DinosaurLib.EnumDinosaurAttribute.MOON:		// 月属性
			return MoonCheck(deffenceType);
		default:
			return 1f;
		}
	}

	/// <summary>
	/// The five elements form a cycle in which each is strong against one and weak against one:
	/// FIRE beats LEAF, LEAF beats EARTH, EARTH beats LIGHTNING, LIGHTNING beats WATER and WATER
	/// beats FIRE, and each element is weak against the one that beats it.
	/// </summary>
	private static float FireCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.LEAF){
			return STORANGTH_RATE;
		}else if(deffence == DinosaurLib.EnumDinosaurAttribute.WATER){
			return WEEKNESS_RATE;
		}
		return 1;
	}
	
	private static float WoodCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.EARTH){
			return STORANGTH_RATE;
		}else if(deffence == DinosaurLib.EnumDinosaurAttribute.FIRE){
			return WEEKNESS_RATE;
		}
		return 1;
	}
	
	private static float EarthCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.LIGHTNING){
			return STORANGTH_RATE;
		}else if(deffence == DinosaurLib.EnumDinosaurAttribute.LEAF){
			return WEEKNESS_RATE;
		}
		return 1;
	}
	
	private static float ThurnderCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.WATER){
			return STORANGTH_RATE;
		}else if(deffence == DinosaurLib.EnumDinosaurAttribute.EARTH){
			return WEEKNESS_RATE;
		}
		return 1;
	} 
	
	private static float WaterCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.FIRE){
			return STORANGTH_RATE;
		}else if(deffence == DinosaurLib.EnumDinosaurAttribute.LIGHTNING){
			return WEEKNESS_RATE;
		}
		return 1;
	}
	
	/// <summary>
	/// BRIGHTNESS and DARK are each strong only against the other and have no weak matchup.
	/// </summary>
	private static float BrightNessCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.DARK){
			return STORANGTH_RATE;
		}
		return 1;
	}
	
	private static float DarkCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.BRIGHTNESS){
			return STORANGTH_RATE;
		}
		return 1;
	}
	
	/// <summary>
	/// The range test uses the enum's numeric order, so it covers every attribute declared from
	/// FIRE to DARK inclusive, and reordering the enum changes which defenders get the 1.2 rate.
	/// BirthStoneCheck, ZodiacCheck, SunCheck and MoonCheck contain the same test and return the
	/// same values as this method.
	/// </summary>
	private static float EpicCheck(DinosaurLib.EnumDinosaurAttribute deffence){
        if (DinosaurLib.EnumDinosaurAttribute.FIRE <= deffence && deffence <= DinosaurLib.EnumDinosaurAttribute.DARK)
        {
            return EPIC_RATE;
        }
		return 1f;
	}

	private static float BirthStoneCheck(DinosaurLib.EnumDinosaurAttribute deffence){
        if (DinosaurLib.EnumDinosaurAttribute.FIRE <= deffence && deffence <= DinosaurLib.EnumDinosaurAttribute.DARK)
        {
            return EPIC_RATE;
        }
		return 1f;
	}
	
	/// <summary>
	/// The seasons form a four-way cycle: SPRING beats WINTER, WINTER beats AUTUMN, AUTUMN beats
	/// SUMMER and SUMMER beats SPRING, and each is weak (0.5) against the season that beats it.
	/// </summary>
	private static float SpringCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.WINTER){
			return STORANGTH_RATE;
		}else if(deffence == DinosaurLib.EnumDinosaurAttribute.SUMMER){
			return WEEKNESS_RATE;
		}
		return 1;
	}
	
	private static float SummerCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.SPRING){
			return STORANGTH_RATE;
		}else if(deffence == DinosaurLib.EnumDinosaurAttribute.AUTUMN){
			return WEEKNESS_RATE;
		}
		return 1;
	}
	
	private static float AutumnCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.SUMMER){
			return STORANGTH_RATE;
		}else if(deffence == DinosaurLib.EnumDinosaurAttribute.WINTER){
			return WEEKNESS_RATE;
		}
		return 1;
	}
	
	private static float WinterCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.AUTUMN){
			return STORANGTH_RATE;
		}else if(deffence == DinosaurLib.EnumDinosaurAttribute.SPRING){
			return WEEKNESS_RATE;
		}
		return 1;
	}
	
	/// <summary>
	/// EPIC is tested first and earns 1.5; other defenders in the FIRE-to-DARK range earn 1.2.
	/// Example: GALAXY against EPIC gives 1.5, against FIRE (the range's lower bound) 1.2, and
	/// against SPRING or SUMMER 1.
	/// </summary>
	private static float GalaxyCheck(DinosaurLib.EnumDinosaurAttribute deffence){
		if(deffence == DinosaurLib.EnumDinosaurAttribute.EPIC){
            return GALAXY_RATE;
        }
        else if (DinosaurLib.EnumDinosaurAttribute.FIRE <= deffence && deffence <= DinosaurLib.EnumDinosaurAttribute.DARK)
        {
            return EPIC_RATE;
        }
		return 1;
	}
	
	private static float ZodiacCheck(DinosaurLib.EnumDinosaurAttribute deffence){
        if (DinosaurLib.EnumDinosaurAttribute.FIRE <= deffence && deffence <= DinosaurLib.EnumDinosaurAttribute.DARK)
        {
            return EPIC_RATE;
        }
		return 1f;
	}
	
	private static float SunCheck(DinosaurLib.EnumDinosaurAttribute deffence){
        if (DinosaurLib.EnumDinosaurAttribute.FIRE <= deffence && deffence <= DinosaurLib.EnumDinosaurAttribute.DARK)
        {
            return EPIC_RATE;
        }
		return 1f;
	}
	
	private static float MoonCheck(DinosaurLib.EnumDinosaurAttribute deffence){
        if (DinosaurLib.EnumDinosaurAttribute.FIRE <= deffence && deffence <= DinosaurLib.EnumDinosaurAttribute.DARK)
        {
            return EPIC_RATE;
        }
		return 1f;
	}

}



/// <summary>
/// Destroys its own GameObject when the UITweener on the same object finishes; Start registers the
/// handler, so that component must be present when Start runs.
/// </summary>
public class BattleAttackCounter : MonoBehaviour {
    // Use this for initialization
    void Start()
    {
        UITweener tweener = gameObject.GetComponent<UITweener>();
        EventDelegate.Set(tweener.onFinished, onFinishDragonMove);
    }

    void onFinishDragonMove() {
        Destroy(gameObject);
    }

}

}
