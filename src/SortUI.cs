/*
 * Holds the sort bar of a list screen in one of two modes, value attributes or dinosaur
 * attributes, and mirrors the chosen filter in toggles and button sprites. An Initalize overload
 * sets the mode, starting filter and callback. A button press runs ChangeSort, which waits a frame
 * for the toggles to settle, reads the toggled button back as an attribute, redraws the sprites
 * and invokes the callback. The static IsSorted flag reports whether any toggle is on.
 */
using UnityEngine;
using System.Collections;

public class SortUI : MonoBehaviour
{
	public enum SORT_TYPE
	{
		VALUE,
		DINOSAUR,
	}
	private SORT_TYPE sortType = SORT_TYPE.VALUE;

	public enum DINOSAUR_ATTRIBUTE
	{
		FIRE = 1,
		LEAF = 2,
		EARTH = 3,
		LIGHTNING = 4,
		WATER = 5,		
		DARK = 6,
		BRIGHTNESS = 7,
		EPIC = 8,

		/// <summary>
		/// Numbering continues after EPIC, so BIRTHSTONE is 9 and MOON is 17.
		/// </summary>
		BIRTHSTONE,
		SPRING,
		SUMMER,
		AUTUMN,
		WINTER,

		GALAXY,
		ZODIAC,
		SUN,
		MOON,

		/// <summary>
		/// NO is 0, so toggle index plus one maps to an attribute and an empty selection (index -1)
		/// maps back to NO.
		/// </summary>
		NO = 0,
	}
	private DINOSAUR_ATTRIBUTE dinosaurSort = DINOSAUR_ATTRIBUTE.NO;

	public enum VALUE_ATTRIBUTE
	{
		JEWEL = 9,
		FOOD,
		COIN,
		ENERGY,
		STONE,

		/// <summary>
		/// JEWEL through STONE run 9 to 13; NO sits one below JEWEL so that index -1 plus JEWEL
		/// yields NO.
		/// </summary>
		NO = 8,
	}
	private VALUE_ATTRIBUTE valueSort = VALUE_ATTRIBUTE.NO;

	public UISprite[] sortButtonImage;
	public UIToggle[] sortButtonToggle;
	private System.Action sortAction;

	public GameObject Anchor;


	private const string SORT_OFF_BUTTON_NAME = "Btn_Sim_Shop_SortOff";
	private const string SORT_ON_BUTTON_NAME = "Btn_Sim_Shop_SortOn";
	private const string SORT_OFF_BUTTON_BREED_NAME = "Btn_Sim_BrdH_SortOff";
	private const string SORT_ON_BUTTON_BREED_NAME = "Btn_Sim_BrdH_SortOn";

	public const int SORT_GALAXY_INDEX = 9;
	/// <summary>
	/// Button position whose sprite takes suffix 0 instead of its own position number in
	/// SetSortButton.
	/// </summary>
	public const int SORT_OFFER_INDEX = 10;

	public static bool IsSorted { get; set; }
	
	void Awake()
	{
		foreach (var togglesort in sortButtonToggle)
		{
			// Lets a pressed toggle switch off again, so no filter at all can be selected.
			togglesort.optionCanBeNone = true;
		}
	}

	public void Initalize(VALUE_ATTRIBUTE type , System.Action action)
	{
		sortType = SORT_TYPE.VALUE;
		valueSort = type;
		sortAction = action;

		if( VALUE_ATTRIBUTE.NO != type)
		{
			// Toggle index is the attribute minus JEWEL; for example COIN (11) turns on toggle 2.
			sortButtonToggle[(int)type - (int)VALUE_ATTRIBUTE.JEWEL].value = true;
		}
	}

	/// <summary>
	/// Flips the mode, clears the old mode's filter, redraws every button as unselected and
	/// switches every toggle off.
	/// </summary>
	public void ChangeSortType()
	{
		if( SORT_TYPE.DINOSAUR == sortType)
		{
			dinosaurSort = DINOSAUR_ATTRIBUTE.NO;
			sortType = SORT_TYPE.VALUE;
			SetSortButton(VALUE_ATTRIBUTE.NO);
		}
		else
		{
			valueSort = VALUE_ATTRIBUTE.NO;
			sortType = SORT_TYPE.DINOSAUR;
			SetSortButton(DINOSAUR_ATTRIBUTE.NO);
		}
		foreach (var togglesort in sortButtonToggle)
		{
			togglesort.value = false;
			IsSorted = false;
		}
	}

	public enum IMAGE_TYPE
	{
		SHOP,
		BREED,
	}
	private IMAGE_TYPE _imageType = IMAGE_TYPE.SHOP;
	public bool IsSkipActive;

	public void Initalize(DINOSAUR_ATTRIBUTE type, System.Action action, IMAGE_TYPE imageType = IMAGE_TYPE.SHOP)
	{
		sortType = SORT_TYPE.DINOSAUR;
		dinosaurSort = type;
		sortAction = action;
		_imageType = imageType;

		var fixedType = Dinosaur.GetDinosaurAttributeFixRange(dinosaurSort);
		dinosaurSort = fixedType;
		if(DINOSAUR_ATTRIBUTE.NO != type)
		{
			// Toggle index is the attribute minus one; for example EARTH (3) turns on toggle 2.
			sortButtonToggle[(int)dinosaurSort - (int)DINOSAUR_ATTRIBUTE.FIRE].value = true;
		}
	}
	private bool check = false;
	/// <summary>
	/// IsSorted is updated at once from the current toggles and again a frame later inside Check.
	/// </summary>
	public void ChangeSort()
	{
		CheckForSorting();

		StartCoroutine (Check ());
	}

	public SORT_TYPE GetSortType()
	{
		return sortType;
	}

	public DINOSAUR_ATTRIBUTE GetDinosaurSort()
	{
		return dinosaurSort;
	}

	public VALUE_ATTRIBUTE GetValueSort()
	{
		return valueSort;
	}

	private void SetSortButton(DINOSAUR_ATTRIBUTE type)
	{
		int attributeIndex = 0;

		string currentButtonNameOn = SORT_ON_BUTTON_NAME;
		string currentButtonNameOff = SORT_OFF_BUTTON_NAME;
		if( IMAGE_TYPE.BREED == _imageType ){
			currentButtonNameOn = SORT_ON_BUTTON_BREED_NAME;
			currentButtonNameOff = SORT_OFF_BUTTON_BREED_NAME;
		}

		for (int count = 0; count < sortButtonImage.Length; count++)
		{
			// With IsSkipActive set, hidden buttons stay hidden; otherwise every button is shown
			// again, undoing the hiding done in value mode.
			if(IsSkipActive && !sortButtonImage[count].gameObject.activeSelf){
				continue;
			}

			if(!sortButtonImage[count].gameObject.activeSelf){
				sortButtonImage[count].gameObject.SetActive(true);
			}
			
			attributeIndex = count + 1;
			
			// For example, with EARTH (3) selected, button 2 gets the on sprite with suffix 3 and
			// every other button its off sprite.
			if (attributeIndex == (int)type)
			{
				if( attributeIndex == SORT_OFFER_INDEX ){
					sortButtonImage[count].spriteName = currentButtonNameOn + 0;
				}else{
					sortButtonImage[count].spriteName = currentButtonNameOn + attributeIndex;
				}
			}
			else
			{
				if( attributeIndex == SORT_OFFER_INDEX ){
					sortButtonImage[count].spriteName = currentButtonNameOff + 0;
				}else{
					sortButtonImage[count].spriteName = currentButtonNameOff + attributeIndex;
				}
			}
		}
	}

	private void SetSortButton(VALUE_ATTRIBUTE type)
	{
		int attributeIndex;
		for (int count = 0; count < sortButtonImage.Length; count++)
		{
			// Value mode uses only the first five buttons; the rest are hidden.
			if(4 < count)
			{
				sortButtonImage[count].gameObject.SetActive(false);
				continue;
			}

			attributeIndex = count + (int)VALUE_ATTRIBUTE.JEWEL;
			VALUE_ATTRIBUTE valueAttribute = (VALUE_ATTRIBUTE)attributeIndex;
			
			// Adds the position to JEWEL, so position 0 is JEWEL (9) and position 4 is STONE (13).
			if (count + VALUE_ATTRIBUTE.JEWEL == type)
			{
				sortButtonImage[count].spriteName = GetValueAttributeImage(valueAttribute,true);
			}
			else
			{
				sortButtonImage[count].spriteName = GetValueAttributeImage(valueAttribute);
			}
		}
	}

	private string GetValueAttributeImage(VALUE_ATTRIBUTE type,bool on = false) 
	{
		string spriteName = string.Empty;
		switch(type)
		{
		case VALUE_ATTRIBUTE.JEWEL:		spriteName = on == true  ? "Btn_Sim_Shop_SortOn52" : "Btn_Sim_Shop_SortOff52"; break;
		case VALUE_ATTRIBUTE.COIN:		spriteName = on == true  ? "Btn_Sim_Shop_SortOn51" : "Btn_Sim_Shop_SortOff51"; break;
		case VALUE_ATTRIBUTE.FOOD:		spriteName = on == true  ? "Btn_Sim_Shop_SortOn53" : "Btn_Sim_Shop_SortOff53"; break;
		case VALUE_ATTRIBUTE.STONE:		spriteName = on == true  ? "Btn_Sim_Shop_SortOn55" : "Btn_Sim_Shop_SortOff55"; break;
		// ENERGY has no case and takes this branch.
		default:						spriteName = on == true  ? "Btn_Sim_Shop_SortOn54" : "Btn_Sim_Shop_SortOff54"; break;
		}
		return spriteName;
	}

   	private IEnumerator Check()
    {
		// Drops a second press while one Check is still waiting for its frame.
		if(check){
			yield break;
		}else{
			check = true;
		}

		//Toggleの値がボタンを押した時に書き換わるので、次のフレームを使用
		yield return 0;
		CheckForSorting();

		// FindIndex gives the first toggle that is on, or -1 when none is, which turns into NO in
		// either mode.
		int index = System.Array.FindIndex (sortButtonToggle, x => x.value == true);

		
		if( SORT_TYPE.DINOSAUR == sortType )
		{
			dinosaurSort = (DINOSAUR_ATTRIBUTE)(index + 1);
			SetSortButton(dinosaurSort);
		}
		else
		{
			valueSort = (VALUE_ATTRIBUTE)(index + VALUE_ATTRIBUTE.JEWEL);
			SetSortButton(valueSort);
		}
		
		if(sortAction != null)
		{
			sortAction();
		}
		check = false;
    }

	public void SortBtnShow(bool show)
	{
		if(show)
		{
			Anchor.SetActive(true);
		}
		else
		{
			Anchor.SetActive(false);
		}
	}


	private void CheckForSorting()
	{
		bool sorted = false;
			
		foreach (var togglesort in sortButtonToggle)
		{
			if(togglesort.value)
			{
				sorted = true;
			}
		}
		IsSorted = sorted;
	}
}
