/*
 * One dinosaur card in the breeding cave list. Initalize stores the data and panel and fills the
 * icon and labels. SetIcon later shows the remaining widgets, builds the rarity stars, snapshots
 * widget colours once, and sets a state through InitState. That state drives the tint, the notice
 * label and what OnClick asks BreedingCave.instance to do. Update hides or shows _hideRoot
 * depending on whether the background is visible in the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using System;

public class BreedCard : MonoBehaviour {

	public const string PFB_PATH = "Prefab/BreedingCave/BreedCard";
	[SerializeField] private BreedingCave _breedingCave;
	private GameObject _root;
	public UIGrid _grid;
	private RareStar[] _rareStar;
	private bool initColor = false;
	[SerializeField] private UILabel _name;
	[SerializeField] private UILabel _type;
	[SerializeField] private UILabel _level;
	[SerializeField] private UILabel _dragonNotBreed;
	[SerializeField] private UISprite _background;
	[SerializeField] private UISprite _attribute;
	[SerializeField] private UISprite _chr_icon;
	[SerializeField] private UISprite _line;

	public DinosaurLib.DinosaurData _dinosaurData{ get ; set;}
	public BreedingCave.SelectListPosition _selectPos;
	public BreedingCave.DinosaurState _dinosaurState;
	private UnityEngine.Color _selectedColor = new UnityEngine.Color(0.929412f, 1.000000f, 0.286275f);
	private UnityEngine.Color pushColor =(UnityEngine.Color) new Vector4(0.25f, 0.25f, 0.25f, 1f);
	private UnityEngine.Color normalColor = (UnityEngine.Color)new Vector4(1f, 1f, 1f, 1f);

	public GameObject _arrow;
	public GameObject _hideRoot;
	private UIPanel _panel;
	private const int UpdateTiming = 3;
	private int updateCounter = 0;

	List<UIWidget> widgetList = new List<UIWidget>();
	List<Color> imageColor = new List<Color>();
	bool initFlag = false;

	#region Initalize
	void Awake(){
		// The arrow and the notice start hidden; SetArrow and SetState turn them on.
		_arrow.gameObject.SetActive(false);
		_dragonNotBreed.gameObject.SetActive(false);
	}

	public void Initalize( GameObject root ,DinosaurLib.DinosaurData dino ,BreedingCave.SelectListPosition selectPos, UIPanel panel)
	{
		_root = root;
		_dinosaurData = dino;
		_selectPos = selectPos;
		_panel = panel;

		SetData();
	}

	void Update(){
		// The check runs every third frame. The counter goes 1, 2, 3 over three Updates; the
		// fourth Update sees 3, checks, resets, and counts on.
		if(updateCounter >= UpdateTiming){
			//カメラから見えるかどうか
			if(_panel.IsVisible(_background))
			{
				//隠されているオブジェクトのルートを有効化
				_hideRoot.SetActive(true);
			}
			else
			{
				//無効化
				_hideRoot.SetActive(false);
			}
			updateCounter = 0;
		}
		updateCounter++;
	}

	void ColorRegister()
	{
		//登録処理
		widgetList.Clear();
		imageColor.Clear();
		// Passing true includes inactive children. widgetList and imageColor stay parallel, index
		// for index.
		UIWidget[] widgets = GetComponentsInChildren< UIWidget >(true);
		if(widgets.Length > 0)
		{
			foreach (var widget in widgets)
			{
				widgetList.Add(widget);
				imageColor.Add(widget.color);
			}
		}
	}

	private void SetData(){
		// Master data is read at ID minus 1, so dinosaur IDs start at 1.
		var dinosaurMaster = DApiReceiverData.dinosaurMasters [_dinosaurData.dinosaurMasId-1];
		Dinosaur.DinoStatus dinosaurStatus = Dinosaur.DinoStatus.Sim1St;
		// First-generation dinosaurs use the Sim1St icon; any other generation uses Sim2nd.
		Dinosaur.Generation generation = Dinosaur.CalcGenerationFromExp(_dinosaurData.exp);
		if(generation != Dinosaur.Generation.GENERATION_1ST)
		{
			dinosaurStatus = Dinosaur.DinoStatus.Sim2nd;
		}

		_chr_icon.spriteName = Dinosaur.DinosaurIconName (_dinosaurData.dinosaurMasId, dinosaurStatus);
		_attribute.spriteName = Dinosaur.AttributeIconName(
			Dinosaur.GetAttributeId(_dinosaurData.dinosaurMasId),Dinosaur.AttributeIconStatus.Thumbnail);
		_name.text = _dinosaurData.dinosaur_name;
		_type.text = dinosaurMaster.name;
		_level.text = Dinosaur.CalcDinosaurLv(_dinosaurData.exp).ToString();
	}

	public void SetIcon(){
		var dinosaurMaster = DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];
		_attribute.gameObject.SetActive(true);
		_name.gameObject.SetActive(true);
		_type.gameObject.SetActive(true);
		InitRareArea(dinosaurMaster.rarity);
		SetRare( dinosaurMaster.rarity);
		_line.gameObject.SetActive(true);
		_level.gameObject.SetActive(true);

		//カラーチェンジ出来るように用意
		if(initColor == false)
		{
			// Colours are captured only once, so later tints multiply the original colours and not
			// already tinted ones.
			ColorRegister();
			initColor = true;
		}

		//状態初期化
		InitState();

		// Until this is set, OnClick does nothing.
		initFlag = true;
	}
	#endregion Initalize

	#region OnClick
	public void InitState()
	{
		// Checks run in order: level under 4 is deactive whatever the status; then any status
		// other than 1 is busy; then a card already selected stays selected; otherwise it is
		// active. For example, level 5, status 1, already selected stays selected.
		if (Dinosaur.CalcDinosaurLv(_dinosaurData.exp) < 4) {
			SetState(BreedingCave.DinosaurState.STATE_DEACTIVE);
		} else if (_dinosaurData.status != 1) {
			SetState(BreedingCave.DinosaurState.STATE_BUSY);
		} else if (_dinosaurState == BreedingCave.DinosaurState.STATE_SELECTED) {
			SetState(BreedingCave.DinosaurState.STATE_SELECTED);
		} else {
			SetState(BreedingCave.DinosaurState.STATE_ACTIVE);
		}
	}
	void OnClick(){
		if(initFlag == false)
		{
			return;
		}

		SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1.0f, false);

		switch(_dinosaurState){
		// Only an active card becomes the selection; a selected card matches no case here.
		case BreedingCave.DinosaurState.STATE_ACTIVE:
			BreedingCave.instance.SetSelectedDinosaur(this);
			break;
		case BreedingCave.DinosaurState.STATE_DEACTIVE:
		case BreedingCave.DinosaurState.STATE_BUSY:
		case BreedingCave.DinosaurState.STATE_SELECTED_THE_OTHER:
			BreedingCave.instance.MakeAlertDialog(_dinosaurState);
			break;
		}
		// Runs after every handled click, whatever the state.
		BreedingCave.instance.renewBreedBtnPicture();
	}

	void OnPress(bool isDown){
		BreedingCave.instance.SetBreedCardPressInfo(isDown);
	}

	public BreedingCave.DinosaurState GetState(){
		return _dinosaurState;
	}

	public void SetState(BreedingCave.DinosaurState ds){
		// The notice is cleared first, so only the blocked states below show text.
		_dragonNotBreed.gameObject.SetActive(false);
		_dragonNotBreed.text = string.Empty;

		_dinosaurState = ds;
		if(ds == BreedingCave.DinosaurState.STATE_DEACTIVE
		   || ds == BreedingCave.DinosaurState.STATE_SELECTED_THE_OTHER
		   || ds == BreedingCave.DinosaurState.STATE_BUSY)
		{
			// pushColor dims each widget to a quarter, for example white (1,1,1,1) becomes
			// (0.25,0.25,0.25,1).
			ChangeColor(pushColor);
			switch(ds)
			{
				case BreedingCave.DinosaurState.STATE_DEACTIVE:
					_dragonNotBreed.text = Localization.Get("LessLevel4ShortText");
					_dragonNotBreed.gameObject.SetActive(true);
					break;
				case BreedingCave.DinosaurState.STATE_SELECTED_THE_OTHER:
					_dragonNotBreed.text = Localization.Get("DinosaurSelectedErrorShortText");
					_dragonNotBreed.gameObject.SetActive(true);
					break;
				case BreedingCave.DinosaurState.STATE_BUSY:
					_dragonNotBreed.text = Localization.Get("DinosaurIncompatibleEvoShortText");
					_dragonNotBreed.gameObject.SetActive(true);
					break;
			}
		}
		else if(ds == BreedingCave.DinosaurState.STATE_ACTIVE)
		{
			ChangeColor(normalColor);
		}
		else if(ds == BreedingCave.DinosaurState.STATE_SELECTED)
		{
			// Only the background changes here; other widgets keep their current tint.
			_background.color = _selectedColor;
		}
	}

	void InitRareArea(double rare){
		// Stars are created once. The slot count is the truncated rarity plus 1, so both 3.0 and
		// 3.5 give 4 slots.
		if(_rareStar != null)
		{
			return;
		}
		float scale = 0.4f;
		int rareLength = (int)(Math.Truncate(rare)) + 1;
		_rareStar = new RareStar[rareLength];
		for(int i = 0 ; i < _rareStar.Length ; i++)
		{
			GameObject rareStar = Instantiate( Resources.Load ("Prefab/Icon/RareStar")) as GameObject;
			rareStar.name = string.Format ("{0}",i);
			rareStar.transform.parent = _grid.transform;
			rareStar.transform.localPosition = new Vector3(0,0,0);
			rareStar.transform.localRotation	= Quaternion.identity;
			rareStar.transform.localScale		= new Vector3(scale,scale,1f);
			_rareStar[i] = rareStar.GetComponent<RareStar> ();
		}
	}
	void SetRare(double rare){
		// For 3.5, three normal stars and one half star are shown; for 3.0, three normal stars
		// show and the fourth slot is hidden.
		int rareInt = (int)(Math.Truncate(rare));
		int i = 0;
		float scale = 0.4f;
		float baseSize = 50 * scale;
		for(int j = 0 ; j < rareInt ; j++)
		{
			_rareStar[i].gameObject.SetActive(true);
			_rareStar[i].SetStar(RareStar.RareKind.Normal);
			i++;
		}
		float rareFloat = (float)(rare % 1);
		if(rareFloat > 0 ){
			_rareStar[i].gameObject.SetActive(true);
			_rareStar[i].SetStar(RareStar.RareKind.Half);
			i++;
		}

		for(int j = i ;j < _rareStar.Length;j++)
		{
			_rareStar[j].gameObject.SetActive(false);
		}

		StartCoroutine(scrollReset());
	}

	private IEnumerator scrollReset()
	{
		// Repositioning waits one frame, until after the star activation changes made in SetRare.
		yield return null;
		_grid.Reposition();
		_grid.repositionNow = true;
	}

	private void ChangeColor(Color isDown){
		// Does nothing until ColorRegister has captured widgets.
		if (widgetList == null || widgetList.Count == 0)
		{
				return;
		}

		string widgetName = string.Empty;

		for( int i = 0 ; i < imageColor.Count ; i++ )
		{
			widgetName = widgetList[i].transform.name;

			// The notice label and the arrow keep their own colours.
			if(widgetName == "DragonNotBreed"
				|| widgetName == "Arrow")
			{
				//色を変更しないオブジェクト
				continue;
			}
		
			// Multiplies the tint by the original colour component by component, so the result is
			// the same however many times it is applied.
			widgetList[i].color = isDown * imageColor[i];
		}
	}

	//矢印の描画
	public void SetArrow(bool isDown){
		if(isDown){
			_arrow.gameObject.SetActive (true);
		}else{
			_arrow.gameObject.SetActive (false);
		}
	}
	#endregion OnClick
}
