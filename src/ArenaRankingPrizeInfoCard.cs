/*
 * Fills one row of the arena prize list from a MastermRankingPrize. Top ranks get a star sprite;
 * other ranks get a grey label showing a single rank or a min-max range. An egg prize shows the
 * egg sprite, a shortened name, its element and rarity, and keeps its button. Any other prize
 * loses its ButtonBase, shows up to two reward icons with amounts, and is centred by SetAlignment.
 * A button press forwards the egg id to the callback given to Initalize.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaRankingPrizeInfoCard : MonoBehaviour
{
	public const string PREFAB_PF = "Prefab/Arena/ArenaRankingPrizeInfoCard";
	public const string PREFAB_TOP_PF = "Prefab/Arena/ArenaRankingPrizeInfoTopCard";

	[SerializeField]
	private UILabel lblRank;
	[SerializeField]
	private UISprite spriteRankStar;
	[SerializeField]
	private UILabel lbl1;
	[SerializeField]
	private UILabel lbl2;
	[SerializeField]
	private UILabel eggLbl;
	[SerializeField]
	private UISprite icon1;
	[SerializeField]
	private UISprite icon2;
	[SerializeField]
	private UISprite egg;
	[SerializeField]
	private UISprite eggInfo;
	[SerializeField]
	private UISprite eggElement;
	private const string ElementStringFormat = "Icon_Cmm_BigElement{0}";
	[SerializeField]
	private UISprite eggRarity;
	private const string RarityStringFormat = "Icon_Sim_Dlg_LineRarity{0}";
	[SerializeField]
	private GameObject iconParent;
	[SerializeField]
	private UISprite bg;

	private int _rank;
	private System.Action<int> _OnButton;
	private DinosaurLib.MastermRankingPrize _mastermRankingPrize;

	private string goldStar = "Icon_Battle_Arn_RankingRewadIcon1";
	private string silverStar = "Icon_Battle_Arn_RankingRewadIcon2";
	private string bronzeStar = "Icon_Battle_Arn_RankingRewadIcon3";

	private List<RewardManager.Reward> _reward = new List<RewardManager.Reward>();
	private static readonly string[] ICON_NAME = new string[]{
		"Icon_Sim_Cmm_IconStatus1",
		"Icon_Sim_Cmm_IconStatus2",
		"Icon_Sim_Cmm_IconStatus3",
		"Icon_Sim_Cmm_IconStatus5"
	};
	
	public void Initalize(DinosaurLib.MastermRankingPrize mastermRankingPrize, System.Action<int> onButton)
	{
		_mastermRankingPrize = mastermRankingPrize;
		_OnButton = onButton;
		// A null prize has nothing to show, so the card destroys itself.
		if(mastermRankingPrize == null)
		{
			Destroy(gameObject);
			return;
		}

		_rank = mastermRankingPrize.rankMin;
		// rankMin 1 gets the gold star and 2 the silver; any other rankMin of 3 or below gets the
		// bronze star.
		if(mastermRankingPrize.rankMin <= 3)
		{
			lblRank.text = mastermRankingPrize.rankMin.ToString(); 
			lblRank.color = new Color32(255,255,255,255);
			spriteRankStar.enabled = true;

						if(mastermRankingPrize.rankMin == 1)
						{
							spriteRankStar.spriteName = goldStar;
						}
						else if(mastermRankingPrize.rankMin == 2)
						{
							spriteRankStar.spriteName = silverStar;
						}
						else
						{
							spriteRankStar.spriteName = bronzeStar;
						}
		}
		else
		{
			spriteRankStar.enabled = false;
			// Equal bounds show one number; for example, rankMin 4 and rankMax 10 show "4-10".
			if(mastermRankingPrize.rankMin == mastermRankingPrize.rankMax)
			{
				lblRank.text = mastermRankingPrize.rankMin.ToString(); 
			}
			else
			{
				lblRank.text = string.Format("{0}-{1}",mastermRankingPrize.rankMin, mastermRankingPrize.rankMax); 
			}
			lblRank.color = new Color32(105,98,91,255);
			lblRank.effectStyle = UILabel.Effect.None;
		}
		spriteRankStar.MakePixelPerfect();

		if(mastermRankingPrize.acqEgg > 0)
		{
			icon1.enabled = false;
			lbl1.enabled = false;
			icon2.enabled = false;
			lbl2.enabled = false;

			// Removes "Dragon", "Monster" and their Japanese forms from the master name, then
			// trims trailing whitespace.
			string eggLblText = Dinosaur.GetMasterData(mastermRankingPrize.acqEgg).name;
			eggLblText = eggLblText.Replace("Dragon", string.Empty);
			eggLblText = eggLblText.Replace("Monster", string.Empty);
			eggLblText = eggLblText.Replace("ドラゴン", string.Empty);
			eggLblText = eggLblText.Replace("モンスター", string.Empty);
			eggLblText = eggLblText.TrimEnd(null);
			// The egg sprite name pads the id to three digits, so egg 7 becomes Egg007.
			egg.spriteName = string.Format("Egg{0:d3}",mastermRankingPrize.acqEgg); 
			eggLbl.text = eggLblText; 
			eggElement.spriteName = string.Format(ElementStringFormat, Dinosaur.GetMasterData(mastermRankingPrize.acqEgg).dinosaurAttributeId);
			eggRarity.spriteName = string.Format(RarityStringFormat, (int)Dinosaur.GetMasterData(mastermRankingPrize.acqEgg).rarity);
		}
		else
		{
			// Rows without an egg lose their ButtonBase so they no longer act as buttons.
			ButtonBase bb = gameObject.GetComponent<ButtonBase>();
			if(bb != null)
			{
				Destroy(bb);
			}
			egg.enabled = false;
			eggLbl.enabled = false;
			eggInfo.enabled = false;
			eggElement.gameObject.SetActive(false);
			eggRarity.gameObject.SetActive(false);
			_reward = RewardManager.GetGoalReward(mastermRankingPrize);
			int i = 0;
			foreach(RewardManager.Reward reward in _reward)
			{
				string icon = string.Empty;
				int count = 0;
				if(i >= _reward.Count){break;}
				// The amount comes from the prize's own acq field for that reward type; a type not
				// listed leaves an empty icon name and a count of 0.
				switch(reward.type)
				{
					case RewardManager.Reward.Type.coin:
						icon = ICON_NAME[0];
						count = mastermRankingPrize.acqCoin;
						break;
					case RewardManager.Reward.Type.exp:
						icon = ICON_NAME[3];
						count = mastermRankingPrize.acqExp;
						break;
					case RewardManager.Reward.Type.food:
						icon = ICON_NAME[2];
						count = mastermRankingPrize.acqFood;
						break;
					case RewardManager.Reward.Type.jewel:
						icon = ICON_NAME[1];
						count = mastermRankingPrize.acqJewel;
						break;
				}
				// Only the first two rewards fill the slots; a third or later reward is not drawn.
				if(i == 0)
				{
					icon1.spriteName = icon;
					lbl1.text = count.ToString(); 
				}
				if(i == 1)
				{
					icon2.spriteName = icon;
					lbl2.text = count.ToString(); 
				}
				i++;
			}
			// A reward count of zero also takes the two-slot layout.
			if(_reward.Count == 1)
			{
				SetAlignment(1);
			}
			else
			{
				SetAlignment(2);
			}
		}
	}

	/// <summary>
	/// Places each icon and label pair left to right from x 0, then shifts iconParent so the total
	/// width is centred on x 325. For example, one pair with a 40 wide icon at scale 1 and a 60
	/// wide label gives 40 + 3 + 60 = 103, so iconParent moves to 325 - 51.5 = 273.5.
	/// </summary>
	private void SetAlignment(int count)
	{
		float mergin1 = 3;
		float mergin2 = 8;

		float rcen = 325f; // 中心
		float wid = 0;
		
		Vector3 vec;
		// ICON1
		wid = 0;
		vec = icon1.transform.localPosition;
		icon1.transform.localPosition = new Vector3(wid, vec.y, 0f);
		// Icon width is multiplied by its scale; label width is used as it is.
		wid += icon1.width * icon1.transform.localScale.x; 
		wid += mergin1;
		vec = lbl1.transform.localPosition;
		lbl1.transform.localPosition = new Vector3(wid, vec.y, 0f);
		wid += lbl1.width; 
		if(count >= 2)
		{
			// Leaves a gap of 8 between the first label and the second icon.
			wid += mergin2;
			vec = icon2.transform.localPosition;
			icon2.transform.localPosition = new Vector3(wid, vec.y, 0f);
			wid += icon2.width * icon2.transform.localScale.x; 
			wid += mergin1;
			vec = lbl2.transform.localPosition;
			lbl2.transform.localPosition = new Vector3(wid, vec.y, 0f);
			wid += lbl2.width;
		}
		else
		{
			icon2.enabled = false;
			lbl2.enabled = false;
		}
		float left = rcen - (wid / 2);
		
		vec = iconParent.transform.localPosition;
		iconParent.transform.localPosition = new Vector3(left, vec.y, 0f);
	}

	/// <summary>
	/// ボタン押下時に呼ばれる
	/// </summary>
	/// <param name="buttonName">呼び出すメソッド名</param>
	private void ButtonMessageReceiver(string buttonName)
	{
		// Ignores presses while any dialog is busy.
		if(Dialog.BusyDialog())
		{
			return;
		}
	
		// Only egg prizes trigger the callback, which receives the egg's dragon id.
		if(_OnButton != null && _mastermRankingPrize.acqEgg > 0)
		{
			_OnButton(_mastermRankingPrize.acqEgg);
		}
	}
}
