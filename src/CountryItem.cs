/*
 * Stores a list entry's index and root object, renames its GameObject on setup and shows a country
 * name in its label.
 */
using UnityEngine;

public class CountryItem : MonoBehaviour {
	public const string PB_PATH = "Prefab/Guild/ContryCardCode";

	private GameObject _root;
	private int _index;
	string nameContryCard;

	[SerializeField]UILabel _labelNameContryValue;

	public void Initalize(int index, GameObject root, string name)
	{
		_root = root;
		_index = index;

		gameObject.name = name;
	}


	public void setData(string nameCountryValue){
		_labelNameContryValue.text = nameCountryValue;
	}
}
