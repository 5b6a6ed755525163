/*
 * Places a request text panel at integer local coordinates with reset rotation and unit scale;
 * getData returns the label's current text.
 */
using UnityEngine;

public class RequestTextForLeaderGuild : MonoBehaviour
{
	public const string PB_PATH = "Prefab/Guild/RequestTextForLeaderGuild";

	private GameObject _root;
	[SerializeField] private UILabel _labelRequestTextValue;

	public void Initalize (GameObject root, int x, int y)
	{
		this._root = root;
		this.gameObject.transform.localPosition = new Vector3 (x, y, 0);
		this.gameObject.transform.localRotation = Quaternion.identity;
		this.gameObject.transform.localScale = Vector3.one;
	}

	public string getData ()
	{
		return _labelRequestTextValue.text.ToString ();
	}	
}
