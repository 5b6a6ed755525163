/*
 * Shows a picker of 44 coat-of-arms icons. Initalize stores the callback, sets the anchor camera
 * and spawns the icon buttons into a grid. Choosing an icon passes its 1-based number to the
 * callback and closes the dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildCoatArmsDialog : Dialog {
	[SerializeField] private GameObject _root;
	[SerializeField] private UIGrid _iconGrid;
	[SerializeField] private UILabel _icon;

	//プレハブ情報
	public const string PB_PATH = "Prefab/Guild/GuildCoatArmsDialog";
	public const string NAME_GUILD_DIALOG = "GuildDialog(Clone)";
	private Action<int> _callback;

	//アイコン数
	private const int ICON_COUNT = 44;

	#region アイコン決定
	/// <summary>
	/// The stored callback must be non-null because getMarkIconValueClick invokes it without
	/// checking.
	/// </summary>
	public void Initalize (GameObject root, Dialog.Page_Kind kind, Action<int> callback)
	{
		_root = root;

		//コールバック登録
		_callback = callback;

		//アンカーカメラ設定
		SetAnchorCamera(kind, null, false);

		//アイコン取得を呼び込み
		getIcon(gameObject);
	}
	//ボタンを押したあとのアクション
	public void ButtonMessageReceiver(string val)
	{
		if(Dialog.BusyDialog ()) return;
		switch (val) {
			case "Close":
				CloseDialog(true, true);
				break;
		}
	}

	//アイコン取得処理
	public void getIcon(GameObject _root)
	{
		// Icons are numbered i+1, which gives 1 through 44. Initalize passes this dialog's own
		// gameObject, so the parameter that hides the _root field is that object, not the stored
		// root.
		for (int i = 0; i < ICON_COUNT; i++){
			GameObject btn = Instantiate(Resources.Load("Prefab/Guild/ManagerSpriteCoatArm")) as GameObject;

			//localposition, 親の取得
			btn.transform.parent = _iconGrid.gameObject.transform;
			btn.transform.localScale = Vector3.one;
			btn.transform.localRotation = new Quaternion(0,0,0,0);
			btn.transform.localPosition = new Vector3(0,0,10);
			btn.GetComponent<MarkIconItem>().Initalize (i+1, _root, getMarkIconValueClick);
		}
		// The coroutine is started by its name string, so renaming the method stops the
		// reposition.
		StartCoroutine ("RepositionGridContryCard");
	}

	//Gridコンポーネントを使って並び替えを行う
	private IEnumerator RepositionGridContryCard()
	{
		// Waits 0.1 seconds so the freshly spawned buttons exist before the grid lays them out.
		yield return new WaitForSeconds(0.1f);
		_iconGrid.Reposition();
	}

	/// <summary>
	/// マークアイコンのボタンクリックイベント
	/// </summary>
	//ボタンが押されたときのアクション
	public void getMarkIconValueClick (int markIconChoosean)
	{
		_callback(markIconChoosean);
		CloseDialog(true, true);
	}

	public void setMarkSelectView (bool tf)
	{
		if(tf)
			Debug.Log("実行されてる");
	}

	#endregion
}
