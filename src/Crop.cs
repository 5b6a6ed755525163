/*
 * Shows the crop sprite of a food house, hiding it at STATE_NONE and otherwise choosing atlas and
 * sprite name from the food type and master ID.
 */
using UnityEngine;

public class Crop : MonoBehaviour {

	//	食料ハウスの設置物
	
	public UIAtlas foodAtlas,attributeFoodAtlas;

	private UISprite crop;
	private const string CROP_NAME = "foods_00grownup";
	private Vector3 cropTemp;

	void Awake () {
		crop = gameObject.GetComponent<UISprite>();
		// Captured once so ChangeCrops can put the sprite back here after MakePixelPerfect moves
		// it.
		cropTemp = crop.gameObject.transform.localPosition;
	}


	public void ChangeCrops (FoodHouse.GrowingStagte stage,int masterID = 1,int foodType = 0) {

		switch(stage) {

		case FoodHouse.GrowingStagte.STATE_NONE:
			crop.gameObject.SetActive(false);
			break;

		case FoodHouse.GrowingStagte.STATE_1ST:
		case FoodHouse.GrowingStagte.STATE_2ND:
		case FoodHouse.GrowingStagte.STATE_3RD:
		case FoodHouse.GrowingStagte.STATE_FINISHED:

			// Every stage past STATE_NONE shows the same sprite, so stage only decides visibility;
			// a foodType that is neither NORMAL nor ATTRIBUTE keeps the current atlas and name.
			crop.gameObject.SetActive(true);
            if (foodType == (int)FoodHouse.FoodType.NORMAL)
            {
                if (foodAtlas != null)
                {
                    crop.atlas = foodAtlas;
                }

                // The index is offset by two, so masterID 1 formats the icon name with 3.
                crop.spriteName = (string.Format (FoodHouse.FOOD_ICON_FORMAT, masterID + 2));
            }
            else if (foodType == (int)FoodHouse.FoodType.ATTRIBUTE)
            {
                if (attributeFoodAtlas != null)
                {
                    crop.atlas = attributeFoodAtlas;
                }

                DinosaurLib.MasterAttributeFood attribute = Dinosaur.GetMasterAttributeFood(masterID);

                // Only the first item's attribute goes into the name, alongside the food kind.
                crop.spriteName = (string.Format(FoodHouse.ATTRIBUTE_FOOD_ICON_FORMAT, attribute.kind, attribute.items[0].attribute));
            }

			crop.MakePixelPerfect();

			// Make pixel perfectによってxが狂うので、初期位置に戻す
			crop.gameObject.transform.localPosition = cropTemp;
			Unity2dSpriteConverter.ConverterSpriteRenderer(crop.gameObject);
			break;
			
		}

		crop.MakePixelPerfect();
	}

}
