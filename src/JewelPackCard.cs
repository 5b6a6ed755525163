/*
 * Shows one jewel pack offer as a card: egg icon, prices, amounts, value multiplier and the
 * animated dragon with its element and rarity badge. Initialize fills every display from a
 * MasterJewelPack and clears the sold-out state. Deactivate later switches the card to sold out.
 * The Data property lets the selection screen read back which pack a card holds.
 */
using UnityEngine;
using DinosaurLib;
using Util = DinosaurLib.Util;

public class JewelPackCard : MonoBehaviour
{
	/// <summary>
	/// 魔法の卵Spriteを扱うコンポーネント.
	/// </summary>
	[SerializeField]
	private UISprite dragonEggSprite;
	/// <summary>
	/// ドラゴンのスプライトを扱うコンポーネント.
	/// </summary>
	[SerializeField]
	private SsSprite dragonSprite;
	/// <summary>
	/// Element表示のスプライトを扱うコンポーネント.
	/// </summary>
	[SerializeField]
	private UISprite elementRaritySprite;
			
	/// <summary>
	/// 魔法の卵Spriteのラベル.
	/// </summary>
	[SerializeField]
	private UILabel jewelCostLabel;
	/// <summary>
	/// コインの数量を書くラベル.
	/// </summary>
	[SerializeField]
	private UILabel coinAmountLabel;
	/// <summary>
	/// フードの数量を書くラベル.
	/// </summary>
	[SerializeField]
	private UILabel foodAmountLabel;
	
	/// <summary>
	/// 価値倍数表示のラベル.
	/// </summary>
	[SerializeField]
	private UILabel valueMultLabel;
	
	/// <summary>
	/// 売り切れマスクのスプライト.
	/// </summary>
	[SerializeField]
	private UISprite soldMask;
	/// <summary>
	/// カードの当たり判定コンポーネント.
	/// </summary>
	[SerializeField]
	private BoxCollider cardCollider;
	/// <summary>
	/// 売り切れ文字のラベル.
	/// </summary>
	[SerializeField]
	private UILabel soldLabel;
	
	
	/// <summary>
	/// パック の データ.
	/// </summary>
	private DinosaurLib.MasterJewelPack data;
	/// <summary>
	/// Holds the pack given to Initialize. The selection dialog passes it on to the detail dialog
	/// when the card is tapped.
	/// </summary>
	public DinosaurLib.MasterJewelPack Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value;
		}
	}
	
	public void Initialize(DinosaurLib.MasterJewelPack initData)
	{
		this.Data = initData;
		// D3 pads the dragon id to three digits, so dragon 7 uses sprite "Egg007".
		dragonEggSprite.spriteName = string.Format("Egg{0:D3}", this.Data.dragonId);
		jewelCostLabel.text = this.Data.jewelCost.ToString();
		coinAmountLabel.text = this.Data.coinAmount.ToString();
		foodAmountLabel.text = this.Data.foodAmount.ToString();
		valueMultLabel.text = string.Format("x{0}", this.Data.packValue);
		
		// The sold-out mask and label are hidden here, so Deactivate must be called after
		// Initialize for a bought pack to stay marked as sold.
		soldMask.gameObject.SetActive(false);
		soldLabel.gameObject.SetActive(false);
		
		SetMotionData(this.Data.dragonId);
	}
	
	public void Deactivate()
	{
		soldMask.gameObject.SetActive(true);
		// Turning off the collider stops taps on the card, which means a sold-out pack can no
		// longer open its detail dialog.
		cardCollider.enabled = false;
		soldLabel.gameObject.SetActive(true);
	}

	/// <summary>
	/// 入手ドラゴンのモーションデータセット.
	/// </summary>
	/// <param name="dragonID">Dragon ID.</param>
	private void SetMotionData(int dragonID)
	{		
		// The sprite is paused while its animation is replaced and reset, then played from frame
		// 0.
		dragonSprite.Pause();
		dragonSprite.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, dragonID, Dinosaur.Generation.GENERATION_2ND);
		dragonSprite.AnimFrame = 0f;
		// dinosaurMasters is indexed by dragonID - 1, so dragon ids start at 1. Slot 4 of the
		// motion start and end frames chooses the clip that plays.
		dragonSprite._startAnimeFrame = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.startFlame[4];
		dragonSprite._endAnimeFrame   = DApiReceiverData.dinosaurMasters[dragonID - 1].motion.endFlame[4];
		dragonSprite.ResetAnimationStatus();
		dragonSprite.Play();
		
		// Element表示.
		const string RareFormat = "Icon_Sim_Lmt_Element{0}Reality{1}";
		// Element id and rarity fill the badge name, so element 2 at rarity 3 gives
		// "Icon_Sim_Lmt_Element2Reality3".
		this.elementRaritySprite.spriteName = string.Format(RareFormat,
			DApiReceiverData.dinosaurMasters[dragonID - 1].dinosaurAttributeId, (int)DApiReceiverData.dinosaurMasters[dragonID - 1].rarity);
	}
}
