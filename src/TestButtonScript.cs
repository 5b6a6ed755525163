/*
 * On click, sends _root a message named after this GameObject.
 */
using UnityEngine;

public class TestButtonScript : MonoBehaviour {
	public GameObject	_root;
	
	protected void OnClick()
	{
		_root.SendMessage(name);
	}
}
