/*
 * ChoiceButton forwards a click to _root's ButtonMessageReceiver with its own GameObject name.
 * While it is pressed, it darkens its child labels and sprites by multiplying the colors it
 * captured at Start. CollectionCategoryTab shows one of two widget groups, picked by toggles, and
 * keeps the chosen tab in a static field shared by all instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChoiceButton : MonoBehaviour {

	[SerializeField]
	protected GameObject _root;


	/// <summary>
	/// Multiplying keeps alpha and scales RGB to 40%; white (1,1,1,1) becomes (0.4,0.4,0.4,1).
	/// normalColor gives back the original color.
	/// </summary>
	private static Vector4 pushColor = new Vector4(0.4f, 0.4f, 0.4f, 1f);
	private static  Vector4 normalColor = new Vector4 (1, 1, 1, 1);

	/// <summary>
	/// Filled in GetComponentsInChildren order at Start. ChangeColor indexes these lists by
	/// position, so it assumes the same children in the same order.
	/// </summary>
	private List<Color> labelColor = new List<Color>();
	private List<Color> spriteColor = new List<Color>();
	private List<Color> slicedColor = new List<Color>();

	// Use this for initialization
	void Start () {
		Init();
	}

	private void Init(){
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		UISprite[] sprites = GetComponentsInChildren<UISprite>();
		UISlicedSprite[] slices = GetComponentsInChildren<UISlicedSprite>();

		if( labels.Length != 0){
			foreach(UILabel label in labels){
				labelColor.Add(label.color);
			}
		}

		if( sprites.Length != 0){
			foreach(UISprite sprite in sprites){
				spriteColor.Add(sprite.color);
			}
		}

		if( slices.Length != 0){
			foreach (UISlicedSprite slice in slices) {
				slicedColor.Add (slice.color);
			}
		}
	}
	
	private void OnClick(){
		// For example, BreedingCave acts on the names "close", "BreedBtn" and "BreedHitBtn".
		_root.SendMessage("ButtonMessageReceiver", this.name);			
	}
	
	private void OnPress(bool isDown){
		ChangeColor(isDown);
	}
	
	private void ChangeColor(bool isDown){
		
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		UISprite[] sprites = GetComponentsInChildren<UISprite>();
		UISlicedSprite[] slices = GetComponentsInChildren<UISlicedSprite>();
		
		int itemCnt = 0;
		foreach(UILabel label in labels)
		{
			if(isDown)
				label.color = labelColor[itemCnt] * pushColor;
			else
				label.color = labelColor[itemCnt] * normalColor;
			itemCnt++;
		}

		itemCnt = 0;
		foreach(UISprite sprite in sprites)
		{
			if(isDown)
				sprite.color = spriteColor[itemCnt] * pushColor;
			else
				sprite.color = spriteColor[itemCnt] * normalColor;
			itemCnt++;
		}
		itemCnt = 0;
		foreach(UISlicedSprite slice in slices)
		{
			if(isDown)
				slice.color = slicedColor[itemCnt] * pushColor;
			else
				slice.color = slicedColor[itemCnt] * normalColor;
			itemCnt++;
		}
	}
}

public class CollectionCategoryTab : TabBase
{
	public enum TAB {
		COLLECTION,		// コレクション
		REWARD,			// コンプリートボーナス
	}

	public static string[] TABName = new string[]{
		"CollectionTab",  		// コレクション
		"RewardTab",			// コンプリートボーナス
	};


	/* public変数 */
	public static TAB selectTab;						// 選択されているタブの種類
	
	public UIWidget[] collectionWidget;				// コレクション系Widget
	public UIWidget[] rewardWidget;						// コンプリートボーナス系Widget
	
	/* private変数 */
	private bool check;			// 処理中チェック
	
	
	/* 初期化 */
	public void Initalize (TAB tab , System.Action action)
	{
		InitWidgetsGroup ();
		
		tabAction = action;
		
		// 引数のカテゴリにタブを合わせる
		selectTab = tab;
		tabToggle [(int)selectTab].value = true;
		
		SetTab ();
	}
	
	/* 機能メソッド */
	// タブの切り替え
	public void ChangeTab ()
	{
		StartCoroutine (Check ());
	}
	
	// タブの状態をチェックして切り替え
	protected IEnumerator Check ()
	{
		// Blocks re-entry while a check is waiting. The one-frame yield lets the toggles settle
		// before they are read.
		if (check) {
			yield break;
		}
		
		check = true;
		
		yield return 0;
		
		// タブの状態取得
		int index = System.Array.FindIndex (tabToggle, x => x.value);
		
		if (selectTab != (TAB)index) {
			// SE再生
			SoundManager.PlaySE (SoundManager.SE_TYPE.OBJECT_SELECT);
		}
		
		selectTab = (TAB)index;
		if (tabAction != null) {
			tabAction ();
		}
		
		// チェック終わり
		check = false;
		// タブ情報設定
		SetTab ();
	}
	
	// WidgetのGroup登録
	private void InitWidgetsGroup ()
	{
		// Built once, in TAB order, so that widgetsGroup[i] matches tab i in SetTab.
		if (widgetsGroup == null) {
			widgetsGroup = new UIWidget[][] {
			collectionWidget,
			rewardWidget,
			};
		}
	}
	
	// タブの切り替え
	private void SetTab ()
	{
		for (int i = 0; i < tabToggle.Length; i++) {
			if (i == (int)selectTab) {
				// ONにしてDepthを再設定
				EnableTabWidget (widgetsGroup [i], 2);
			} else {
				// OFF
				DisableTabWidget (widgetsGroup [i]);
			}
		}
	}
	
	// 現在選択されているタブ名取得取得
	public string GetTabName ()
	{
		return Localization.Get (TABName [(int)selectTab]);
	}
}
