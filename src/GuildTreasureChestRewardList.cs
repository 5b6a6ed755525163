/*
 * Shows a guild treasure chest's rewards in groups, one group at a time. AddObject clones each
 * reward object into an internal list, strips its tweens and shrinks it to zero scale.
 * PlayRewardAnimation then splits the list into up to three groups (coin/food/jewel, stones, eggs)
 * and places each group on a two-row grid of up to six slots. For each group it sets the heading,
 * pops the cards in one after another, plays a blink and then a shine, and waits for IsClicked to
 * become true before hiding that group. Start must run before AddObject, because Start creates the
 * list, and the panel follows offsetAnchor every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildTreasureChestRewardList : MonoBehaviour
{
	/* C L A S S E S & E N U M S */
	public class RewardObject
	{
		public RewardObject(GameObject obj, RewardType type, GuildTreasureOpenDialog.GuildTreasureKind kind, int masterId)
		{
			GameObj = obj;
			RwrdType = type;
            RwrdKind = kind;
            ItemMasterId = masterId;
        }

		public GameObject GameObj{ get; set; }
		public RewardType RwrdType{ get; set; }
        public GuildTreasureOpenDialog.GuildTreasureKind RwrdKind{ get; set; }
        public int ItemMasterId{ get; set; }

    }

	/// <summary>
	/// Chooses the scale target in the pop-in tweens: Item uses cardScale, Egg uses eggScale, and
	/// any other value falls back to cardScale.
	/// </summary>
	public enum RewardType
	{
		Item,
		Egg
	}


	/* P U B L I C   V A R I A B L E S */
	public bool IsClicked{ get; set; }

	/* P R I V A T E   V A R I A B L E S */
	[SerializeField]
	private GameObject offsetAnchor;
	/// <summary>
	/// Heading label above the grid; Start hides it, PlayRewardAnimation shows it, and
	/// SetRewardText rewrites it for each group.
	/// </summary>
	[SerializeField]
	private GameObject rewardListTopLabel;

	/// <summary>
	/// Added to the anchor's local position every frame, so an anchor at (0,0,0) puts the panel at
	/// (20,-300,0).
	/// </summary>
	[SerializeField]
	private Vector3 offsetPosition = new Vector3(20, -300, 0);

	/// <summary>
	/// Grid slots in this panel's local space: the top row is at y 80 and the bottom row at y -80,
	/// with columns 65 apart.
	/// </summary>
	[SerializeField]
	private Vector2 topLeftPoint = new Vector2(-130, 80);
	[SerializeField]
	private Vector2 topMidLeftPoint = new Vector2(-65, 80);
	[SerializeField]
	private Vector2 topMidPoint = new Vector2(0, 80);
	[SerializeField]
	private Vector2 topMidRightPoint = new Vector2(65, 80);
	[SerializeField]
	private Vector2 topRightPoint = new Vector2(130, 80);

	[SerializeField]
	private Vector2 botLeftPoint = new Vector2(-130, -80);
	[SerializeField]
	private Vector2 botMidLeftPoint = new Vector2(-65, -80);
	[SerializeField]
	private Vector2 botMidPoint = new Vector2(0, -80);
	[SerializeField]
	private Vector2 botMidRightPoint = new Vector2(65, -80);
	private Vector2 botRightPoint = new Vector2(130, -80);

	/// <summary>
	/// The pop-in takes 80% of this (0.2 s by default) and the settle back from overshoot takes 20%
	/// (0.05 s).
	/// </summary>
	[SerializeField]
	private float animDuration = 0.25f;

	[SerializeField]
	private Vector3 cardScale = new Vector3(0.66f, 0.66f, 1f);

	[SerializeField]
	private Vector3 eggScale = Vector3.one;

	/// <summary>
	/// Stagger between cards: the card at index i starts after i times this, so index 3 waits 0.9 s
	/// by default.
	/// </summary>
	[SerializeField]
	private float listObjectDelay = 0.3f;

	/// <summary>
	/// Created in Start; AddObject appends to it and SortRewards reads it.
	/// </summary>
	private List<RewardObject> rewardObjects;

	/// <summary>
	/// AnimateObjects clears this and the AnimateObject coroutine for the last index sets it. Every
	/// card's tweens run equally long and each later card starts later, so the last index finishes
	/// last.
	/// </summary>
	private bool animEnd = false;

	void Start()
	{
		rewardObjects = new List<RewardObject>();
		rewardListTopLabel.SetActive(false);
		transform.localPosition = offsetAnchor.transform.localPosition + offsetPosition;
		IsClicked = false;
    }

	void Update()
	{
		// Repeated every frame so the panel keeps its offset while the anchor moves.
		transform.localPosition = offsetAnchor.transform.localPosition + offsetPosition;
	}


	/* P U B L I C   F U N C T I O N S */
	/// <summary>
	/// Adds the object.
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="type">Type.</param>
	public void AddObject(GameObject obj, RewardType type, GuildTreasureOpenDialog.GuildTreasureKind kind, int masterId)
	{
		// Only the clone is changed and kept; the passed object is left as it was.
		GameObject clone = Instantiate(obj) as GameObject;

		//Remove tween components & color change
		Destroy(clone.GetComponent<TweenPosition>());
		Destroy(clone.GetComponent<TweenAlpha>());
		Destroy(clone.GetComponent<TweenScale>());
		// Passing false keeps the clone's local values, so the slot positions set later are read
		// inside this panel.
		clone.transform.SetParent(transform, false);
		// Zero scale keeps the card invisible until its scale tween grows it.
		clone.transform.localScale = Vector3.zero;
		clone.GetComponent<UISprite>().color = Color.white;	//Removes all applied tween color changes

		//Add in the object itself and the kind of object it is type wise
		rewardObjects.Add(new RewardObject(clone, type, kind, masterId));
	}

	/// <summary>
	/// Positions the objects based on how many there are
	/// IS SORTED LEFT TO RIGHT then DOWN
	/// </summary>
	/// <param name="rewards">Rewards.</param>
	void SetObjectsPositions(List<RewardObject> rewards)
	{
		// Counts of zero or above six match no case, so those cards keep the position they had
		// after parenting. For example, five rewards fill the three top slots and the two bottom
		// middle slots.
		switch(rewards.Count)
		{
			case 1:
				rewards[0].GameObj.transform.localPosition = topMidPoint;
				break;
			case 2:
				rewards[0].GameObj.transform.localPosition = topMidLeftPoint;
				rewards[1].GameObj.transform.localPosition = topMidRightPoint;
				break;
			case 3:
				rewards[0].GameObj.transform.localPosition = topLeftPoint;
				rewards[1].GameObj.transform.localPosition = topMidPoint;
				rewards[2].GameObj.transform.localPosition = topRightPoint;
				break;
			case 4:
				rewards[0].GameObj.transform.localPosition = topMidLeftPoint;
				rewards[1].GameObj.transform.localPosition = topMidRightPoint;
				rewards[2].GameObj.transform.localPosition = botMidLeftPoint;
				rewards[3].GameObj.transform.localPosition = botMidRightPoint;
				break;
			case 5:
				rewards[0].GameObj.transform.localPosition = topLeftPoint;
				rewards[1].GameObj.transform.localPosition = topMidPoint;
				rewards[2].GameObj.transform.localPosition = topRightPoint;
				rewards[3].GameObj.transform.localPosition = botMidLeftPoint;
				rewards[4].GameObj.transform.localPosition = botMidRightPoint;
				break;
			case 6:
				rewards[0].GameObj.transform.localPosition = topLeftPoint;
				rewards[1].GameObj.transform.localPosition = topMidPoint;
				rewards[2].GameObj.transform.localPosition = topRightPoint;
				rewards[3].GameObj.transform.localPosition = botLeftPoint;
				rewards[4].GameObj.transform.localPosition = botMidPoint;
				rewards[5].GameObj.transform.localPosition = botRightPoint;
				break;
		}
	}

	/// <summary>
	/// Each returned group holds at least one entry, because empty groups are dropped;
	/// PlayRewardAnimation relies on this when it reads element 0. Kinds outside these five cases
	/// are left out. For example, coin, egg, stone, coin gives [[coin, coin], [stone], [egg]].
	/// </summary>
	private List<List<RewardObject>> SortRewards()
	{
		List<RewardObject> baseRewards = new List<RewardObject>();
		List<RewardObject> magicStones = new List<RewardObject>();
		List<RewardObject> eggs = new List<RewardObject>();

		foreach(RewardObject rewardObject in rewardObjects)
		{
			switch(rewardObject.RwrdKind)
			{
				case GuildTreasureOpenDialog.GuildTreasureKind.COIN:
					baseRewards.Add(rewardObject);
					break;
				case GuildTreasureOpenDialog.GuildTreasureKind.FOOD:
					baseRewards.Add(rewardObject);
					break;
				case GuildTreasureOpenDialog.GuildTreasureKind.JEWEL:
					baseRewards.Add(rewardObject);
					break;

				case GuildTreasureOpenDialog.GuildTreasureKind.STONE:
					magicStones.Add(rewardObject);
					break;

				case GuildTreasureOpenDialog.GuildTreasureKind.EGG:
					eggs.Add(rewardObject);
					break;
			}
		}

		baseRewards = SortBaseRewards(baseRewards);
		magicStones = SortMagicStones(magicStones);

		List<List<RewardObject>> sortedRewards = new List<List<RewardObject>>();
		if(baseRewards.Count != 0)
			sortedRewards.Add(baseRewards);
		if(magicStones.Count != 0)
			sortedRewards.Add(magicStones);
		if(eggs.Count != 0)
			sortedRewards.Add(eggs);

		return sortedRewards;
	}

	/// <summary>
	/// Orders coins, then food, then jewels, and keeps the order in which items were added within
	/// each kind.
	/// </summary>
	private List<RewardObject> SortBaseRewards(List<RewardObject> baseRewards)
	{
		List<RewardObject> coins = new List<RewardObject>();
		List<RewardObject> food = new List<RewardObject>();
		List<RewardObject> jewels = new List<RewardObject>();

		//Split these up
		foreach(RewardObject baseReward in baseRewards)
		{
			switch(baseReward.RwrdKind)
			{
				case GuildTreasureOpenDialog.GuildTreasureKind.COIN:
					coins.Add(baseReward);
					break;

				case GuildTreasureOpenDialog.GuildTreasureKind.FOOD:
					food.Add(baseReward);
					break;

				case GuildTreasureOpenDialog.GuildTreasureKind.JEWEL:
					jewels.Add(baseReward);
					break;
			}
		}

		List<RewardObject> orderedList = new List<RewardObject>();
		if(coins.Count != 0)
			orderedList.AddRange(coins);
		if(food.Count != 0)
			orderedList.AddRange(food);
		if(jewels.Count != 0)
			orderedList.AddRange(jewels);

		return orderedList;
	}
	/// <summary>
	/// Orders stones by ItemMasterId from 1 to 5, and ids outside that range are dropped. For
	/// example, ids 3, 1, 3 come out as 1, 3, 3.
	/// </summary>
	private List<RewardObject> SortMagicStones(List<RewardObject> magicStones)
	{
		List<RewardObject> red = new List<RewardObject>();
		List<RewardObject> blue = new List<RewardObject>();
		List<RewardObject> yellow = new List<RewardObject>();
		List<RewardObject> green = new List<RewardObject>();
		List<RewardObject> light = new List<RewardObject>();

		//Split these up
		foreach(RewardObject magicStone in magicStones)
		{
			switch(magicStone.ItemMasterId)
			{
				//RED
				case 1:
					red.Add(magicStone);
					break;

				//BLUE
				case 2:
					blue.Add(magicStone);
					break;

				//YELLOW
				case 3:
					yellow.Add(magicStone);
					break;

				//GREEN
				case 4:
					green.Add(magicStone);
					break;

				//LIGHT
				case 5:
					light.Add(magicStone);
					break;
			}
		}

		List<RewardObject> orderedList = new List<RewardObject>();
		if(red.Count != 0)
			orderedList.AddRange(red);
		if(blue.Count != 0)
			orderedList.AddRange(blue);
		if(yellow.Count != 0)
			orderedList.AddRange(yellow);
		if(green.Count != 0)
			orderedList.AddRange(green);
		if(light.Count != 0)
			orderedList.AddRange(light);

		return orderedList;
	}

	/// <summary>
	/// A group holds only one category, so its first entry decides the heading. The default key is
	/// reached only for kinds outside the listed cases.
	/// </summary>
	void SetRewardText(RewardObject firstObject)
	{
		switch(firstObject.RwrdKind)
		{
			case GuildTreasureOpenDialog.GuildTreasureKind.COIN:
			case GuildTreasureOpenDialog.GuildTreasureKind.JEWEL:
			case GuildTreasureOpenDialog.GuildTreasureKind.FOOD:
				rewardListTopLabel.GetComponent<UILabel>().text = Localization.Get("ClanTreasureRewardListBase");
				break;

			case GuildTreasureOpenDialog.GuildTreasureKind.STONE:
				rewardListTopLabel.GetComponent<UILabel>().text = Localization.Get("ClanTreasureRewardListStones");
				break;

			case GuildTreasureOpenDialog.GuildTreasureKind.EGG:
				rewardListTopLabel.GetComponent<UILabel>().text = Localization.Get("ClanTreasureRewardListEggs");
				break;

			default:
				rewardListTopLabel.GetComponent<UILabel>().text = Localization.Get("ClanTreasureRewardList");
				break;
		}
	}

	/// <summary>
	/// Blink the reward based on type to display new Item/Reward
	/// </summary>
	public void BlinkObjects(List<RewardObject> rewards)
	{
		// Each card must carry a WhiteMasking component. Its mask is turned on and the blink
		// restarts from frame 0 at half speed.
		foreach(RewardObject obj in rewards)
		{
			WhiteMasking moveable = obj.GameObj.GetComponent<WhiteMasking>();
			Animator anim = moveable.GetAnimator();

			GameObject maskObject = moveable.GetMaskObj();
			maskObject.SetActive(true);
			anim.Play("CardMaskBlink", -1, 0f);
			anim.speed = 0.5f;
		}

		// This returns at once; the shine starts later, when the last card's blink has run
		// through.
		StartCoroutine(WaitUntilEndToBlink(rewards));
	}

	/// <summary>
	/// Deactivating the group frees the grid slots for the next group, which uses the same
	/// positions.
	/// </summary>
	private void HideAllCurrentCards(List<RewardObject> rewards)
	{
		foreach(RewardObject obj in rewards)
		{
			obj.GameObj.SetActive(false);
		}
	}

	/* C O R O U T I N E S */
	/// <summary>
	/// Plays the reward animation.
	/// </summary>
	public IEnumerator PlayRewardAnimation()
	{
		// Must be run as a coroutine, because each group waits for its animations and then for a
		// click.
		rewardListTopLabel.SetActive(true);
		List<List<RewardObject>> sortedRewards = SortRewards();

		for(int i = 0; i < sortedRewards.Count; ++i)
		{
			// Cleared before each group so that a click made on the previous group does not skip
			// this one.
			IsClicked = false;
			SetObjectsPositions(sortedRewards[i]);
			SetRewardText(sortedRewards[i][0]);
			yield return AnimateObjects(sortedRewards[i]);
			yield return WaitForClick();

			// The last group stays on screen after its click.
			if(i < sortedRewards.Count - 1)
				HideAllCurrentCards(sortedRewards[i]);
		}
	}

	/// <summary>
	/// The tweens are added disabled, so nothing moves until each card's delayed AnimateObject
	/// enables them. Each card rotates from 0 to 360 degrees on z, scales from zero to 1.1 times
	/// its target, and fades from 0 to 1 alpha.
	/// </summary>
	private IEnumerator AnimateObjects(List<RewardObject> rewards)
	{
		animEnd = false;
		for(int i = 0; i < rewards.Count; ++i)
		{
			RewardObject currentObj = rewards[i];
			TweenRotation tr = currentObj.GameObj.AddComponent<TweenRotation>();
			TweenScale ts = currentObj.GameObj.AddComponent<TweenScale>();
			TweenAlpha ta = currentObj.GameObj.AddComponent<TweenAlpha>();

			tr.from = Vector3.zero;
			tr.to = new Vector3(0, 0, 360);
			tr.style = UITweener.Style.Once;
			tr.ResetToBeginning();
			tr.duration = animDuration * 0.8f;
			tr.enabled = false;

			ts.from = Vector3.zero;
			ts.style = UITweener.Style.Once;
			ts.ResetToBeginning();
			ts.duration = animDuration * 0.8f;
			ts.enabled = false;

			ta.from = 0;
			ta.to = 1;
			ta.style = UITweener.Style.Once;
			ta.ResetToBeginning();
			ta.duration = animDuration * 0.8f;
			ta.enabled = false;

			switch(currentObj.RwrdType)
			{
				case RewardType.Item:
					ts.to = cardScale * 1.1f;
					break;

				case RewardType.Egg:
					ts.to = eggScale * 1.1f;
					break;

				default:
					ts.to = cardScale * 1.1f;
					break;
			}

			StartCoroutine(AnimateObject(currentObj, i, rewards));
		}

		// Polls each frame until the last card has settled.
		while(animEnd == false)
			yield return null;

		// A short pause after all cards settle, before the blink starts.
		yield return new WaitForSeconds(0.5f);
		BlinkObjects(rewards);
	}

	/// <summary>
	/// Animates the object.
	/// </summary>
	private IEnumerator AnimateObject(RewardObject rObj, int index, List<RewardObject> currentList)
	{
		// Staggers the cards by index so they appear left to right and then down.
		yield return new WaitForSeconds(listObjectDelay * index);

		TweenRotation tr = rObj.GameObj.GetComponent<TweenRotation>();
		TweenScale ts = rObj.GameObj.GetComponent<TweenScale>();
		TweenAlpha ta = rObj.GameObj.GetComponent<TweenAlpha>();

		tr.enabled = true;
		tr.PlayForward();
		ts.enabled = true;
		ts.PlayForward();
		ta.enabled = true;
		ta.PlayForward();

		// Waits for the pop-in to reach its end before starting the settle.
		while(ts.tweenFactor != 1.0f)
			yield return null;

		// Reuses the same TweenScale to settle back from the overshoot, for example from 0.726 to
		// 0.66 on x for a card.
		switch(rObj.RwrdType)
		{
			case RewardType.Item:
				ts.from = cardScale * 1.1f;
				ts.to = cardScale;
				break;

			case RewardType.Egg:
				ts.from = eggScale * 1.1f;
				ts.to = eggScale;
				break;

			default:
				ts.from = cardScale * 1.1f;
				ts.to = cardScale;
				break;
		}
		ts.ResetToBeginning();
		ts.duration = animDuration * 0.2f;
		ts.PlayForward();

		while(ts.tweenFactor != 1.0f)
			yield return null;

        // Plays once for each card as it finishes settling.
        SoundManager.PlaySE(SoundManager.SE_TYPE.COIN_COLLECT, false, 1.0f, false);

        // Only the last card's coroutine releases AnimateObjects.
        if (index == currentList.Count - 1)
		    animEnd = true;
    }

	private IEnumerator WaitUntilEndToBlink(List<RewardObject> rewards)
	{
		// The list must not be empty. Only the last card's animator is polled, because every
		// card's blink starts together at the same speed.
		RewardObject lastReward = rewards[rewards.Count - 1];
		Animator lastAnim = lastReward.GameObj.GetComponent<WhiteMasking>().GetAnimator();

		// A normalizedTime of 1 on layer 0 means the blink has played through once.
		while(lastAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			yield return null;

		foreach(RewardObject obj in rewards)
		{
			WhiteMasking moveable = obj.GameObj.GetComponent<WhiteMasking>();
			Animator anim = moveable.GetAnimator();

			GameObject maskObject = moveable.GetMaskObj();
			maskObject.SetActive(true);
			// Switches every card to the shine at a tenth of normal speed.
			anim.Play("CardMaskShine", -1, 0f);
			anim.speed = 0.1f;
		}
	}
		
	/// <summary>
	/// Polls each frame and returns as soon as IsClicked is true.
	/// </summary>
	private IEnumerator WaitForClick()
	{
		while(IsClicked == false)
			yield return null;
	}
}
