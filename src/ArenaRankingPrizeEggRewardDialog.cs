/*
 * Egg reward dialog for arena ranking prizes. Initialize takes a dragon id, anchors the dialog to
 * the arena page and draws the dragon model above the panel. It then starts the animation, plays a
 * sound, and fills the title, info, name and rarity from localization and master data.
 */
using UnityEngine;

public class ArenaRankingPrizeEggRewardDialog : CheckEggRewardDialog
{
	public const string PREFAB_PATH = "Prefab/Arena/ArenaRankingPrizeEggRewardDialog";
	
	public void Initialize(int dragon)
	{
		SetAnchorCamera(Dialog.Page_Kind.ARENA);
	
		_dragon = dragon;
	
		ChangeRenderQueue crq = dinosaur.gameObject.GetComponent<ChangeRenderQueue>();
		// The dragon's queue is set five above the panel's startingRenderQueue so that the model
		// draws after the panel's widgets.
		int sortOrder = gameObject.GetComponent<UIPanel>().startingRenderQueue;
		sortOrder += 5;
		crq.ChangeQueue(sortOrder);
		StartCoroutine(StartAnimation());
		
		SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);
		title.text = Localization.Get("EggRewardDialogTitle");
		info.text = Localization.Get("EggRewardDialogInfo");
		dragonName.text = Dinosaur.GetMasterData(_dragon).name;
		if(raritySprite != null)
		{
			raritySprite.spriteName = string.Format(RaritySpriteStringFormat, (int)Dinosaur.GetMasterData(_dragon).rarity);
		}
	}
}
