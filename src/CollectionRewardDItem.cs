/*
 * Fills one tile of the required-dinosaur grid with attribute and character icons, a check mark
 * when the owned level meets the required level, a New badge and a three-digit number. Initalize
 * simply forwards to SetParame.
 */
using UnityEngine;

public class CollectionRewardDItem : MonoBehaviour
{
    public const string PREFAB_PATH = "Prefab/Collection/CollectionRewardDItem";

    public UISprite attributeIcon;
    public UISprite chrIcon;
    public UISprite checkImage;
	public UISprite newImage;
    public UILabel no;

	private const string ATTRIBUTE_ICON_THUMBNAIL_EMPTY = "Bg_Cmm_Thumbnail0"; 

    public void Initalize(DinosaurLib.MasterDinosaur masterDinosaur, 
                          DinosaurLib.MasterCollectionRewardNeedDragon masterNeedDragon, 
                          int dinosaurCollection, 
                          DinosaurLib.RewardNeedDragon rnd)
    {
        SetParame(masterDinosaur, masterNeedDragon, dinosaurCollection, rnd);
    }

    private void SetParame(DinosaurLib.MasterDinosaur mc, 
                           DinosaurLib.MasterCollectionRewardNeedDragon mnd,
                           int dc,
                           DinosaurLib.RewardNeedDragon rnd)
    {
        // dc is the dinosaur's collection level; 0 or less means not owned, which shows the empty
        // thumbnail and hides the other icons.
        if (0 < dc)
        {
            attributeIcon.spriteName = Dinosaur.AttributeIconName(mc.dinosaurAttributeId, Dinosaur.AttributeIconStatus.Thumbnail);
            // Levels of 4 or more use the Sim2nd icon; levels 1 to 3 use Sim1St.
            if (4 <= dc)
            {
                chrIcon.spriteName = Dinosaur.DinosaurIconName(mc.id, Dinosaur.DinoStatus.Sim2nd);
            }
            else
            {
                chrIcon.spriteName = Dinosaur.DinosaurIconName(mc.id, Dinosaur.DinoStatus.Sim1St);
            }
            // Checked when the owned level reaches mnd.level, e.g. level 3 against a required 2.
            if (mnd.level <= dc)
            {
                checkImage.gameObject.SetActive(true);
            }
            else
            {
                checkImage.gameObject.SetActive(false);
            }

            if (rnd.state == (int)NewState.New)
            {
                newImage.gameObject.SetActive(true);
            }
            else
            {
                newImage.gameObject.SetActive(false);
            }
        }
        else
        {
            attributeIcon.spriteName = ATTRIBUTE_ICON_THUMBNAIL_EMPTY;
            chrIcon.gameObject.SetActive(false);
            checkImage.gameObject.SetActive(false);
			newImage.gameObject.SetActive(false);
        }

        // d3 pads to three digits, so id 7 shows No.007; the number is set even for dinosaurs that
        // are not owned.
        no.text = string.Format("No.{0:d3}", mc.id);
    }
}
