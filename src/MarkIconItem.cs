/*
 * One selectable guild badge: Initalize stores its number and callback and sets the sprite,
 * padding the number to three digits, so 5 gives Icon_Clan_Clan_Badge005. A click plays the select
 * sound and hands the number to the callback.
 */
using System;
using UnityEngine;

public class MarkIconItem : MonoBehaviour
{
	public const string PB_PATH = "Prefab/Guild/ManagerSpriteCoatArm";
	public const string MarkSprite = "Icon_Clan_Clan_Badge{0:d3}";
	public const int MarkIconMax = 44;
	
	[SerializeField]UISprite _markIcon;
	private GameObject _root;
	private int _no;
	private System.Action<int> _callback;

	public void Initalize (int no ,GameObject root,System.Action<int> callback)
	{
		this._root = root;
		this._no = no;
		this._callback = callback;
		_markIcon.spriteName = string.Format (MarkSprite, no);
	}

	private void OnClick()
	{
		SoundManager.PlaySE (SoundManager.SE_TYPE.OBJECT_SELECT);
		Debug.Log ("OnClick MarkIconItem no:" + _no);
		_callback.Invoke (this._no);
	}
}
