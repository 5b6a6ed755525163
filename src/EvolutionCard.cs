/*
 * Drives one selectable card in the evolution list. Initalize stores the dinosaur record, root
 * object, list position and clipping panel, then fills the icon, attribute, names and level from
 * the master table. SetIcon, called when the list opens, shows the remaining widgets, builds and
 * fills the rarity stars once, snapshots the child widget colours once, and derives the card's
 * state. SetState records that state and tints the card, dimming blocked cards and showing a short
 * reason label. OnClick then routes the stored state to EvolutionTempleGUI.instance for selection
 * or an alert, while Update shows or hides _hideRoot depending on whether the card is inside the
 * panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class EvolutionCard : MonoBehaviour
{
	public const string PREFAB_PATH = "Prefab/Evolution/EvolutionCard";
    
    /// <summary>
    /// Minimum level for a dinosaur to be selectable. InitState compares CalcDinosaurLv against it,
    /// so a level 9 dinosaur gets STATE_DEACTIVE while level 10 moves on to the next checks.
    /// </summary>
    public const int EVOLUTION_LV = 10;

    [SerializeField]
    private EvolutionTempleGUI _evolutionTemple;

    // Dinosaurのデータ
    public DinosaurLib.DinosaurData _dinosaurData { get; set; }
    private GameObject _root;
    public UIGrid _grid;
    /// <summary>
    /// Star components that InitRareArea creates once as children of _grid. SetRare reuses them, so
    /// the array length stays fixed at the whole rarity plus one.
    /// </summary>
    private RareStar[] _rareStar;
    /// <summary>
    /// Set after the first ColorRegister so the baseline colours are captured only once; later
    /// tints multiply against that snapshot instead of an already dimmed colour.
    /// </summary>
    private bool initColor;

    [SerializeField]
    private UILabel _name;      //グリッド内の名称表示用

    [SerializeField]
    private UILabel _type;      //グリッド内の名称表示用
   
    [SerializeField]
    private UILabel _level;     //グリッド内のレベル表示用

    [SerializeField]
    private UISprite _background; //写真領域

    [SerializeField]
    private UISprite _attribute;

    [SerializeField]
    private UISprite _chr_icon;

    [SerializeField]
    private UISprite _line;

    [SerializeField]
    private UILabel _dragonNotEvolution;

    // 自分のポジション番号
    public EvolutionTempleGUI.SelectListPosition _selectPos;

    // 恐竜の状態
    public EvolutionTempleGUI.DinosaurState _dinosaurState;

    // リーグクラスID
    public int _leagueClassId;

    public GameObject _arrow;

    public GameObject _hideRoot;

    private UIPanel _panel;

    /// <summary>
    /// Background tint for the selected state; it replaces _background.color directly instead of
    /// multiplying the stored colours.
    /// </summary>
    private readonly Color _selectedColor = new Color(0.9294118f, 1f, 0.2862745f);
    /// <summary>
    /// Multiplier for blocked states: each RGB component of a stored colour is scaled to a quarter
    /// and alpha is unchanged, so white becomes (0.25, 0.25, 0.25, 1).
    /// </summary>
    private Color pushColor = new Vector4(0.25f,0.25f,0.25f,1f);
    /// <summary>
    /// Identity multiplier that restores the colours captured by ColorRegister.
    /// </summary>
    private Color normalColor = new Vector4(1f,1f,1f,1f);
    /// <summary>
    /// Parallel lists: widgetList[i] pairs with imageColor[i], the colour that widget had when
    /// ColorRegister ran.
    /// </summary>
    private List<UIWidget> widgetList = new List<UIWidget>();
    private List<Color> imageColor = new List<Color>();

    void Awake()
    {
        // The arrow and the reason label start hidden; SetArrow and SetState show them later.
        _arrow.gameObject.SetActive(false);
        _dragonNotEvolution.gameObject.SetActive(false);
    }

    /// <summary>
    /// Must run before SetIcon, OnClick or Update, since those read _dinosaurData and _panel. Only
    /// the cheap fields are filled here; stars, colours and state wait for SetIcon.
    /// </summary>
    public void Initalize(GameObject root, DinosaurLib.DinosaurData dino, EvolutionTempleGUI.SelectListPosition selectPos , UIPanel panel)
    {
        _root = root;
        _dinosaurData = dino;
        _selectPos = selectPos;
        _panel = panel;

        SetData();
    }

    private void Update()
    {
        // The counter resets to 0 and then increments, so with UpdateTiming 3 the first check runs
        // on the fourth frame and every third frame after that. _hideRoot is active while
        // _background is within the panel's visible area and inactive otherwise.
        if(updateCounter >= UpdateTiming){
            if(_panel.IsVisible(_background)){
                _hideRoot.SetActive(true);
            }else{
                _hideRoot.SetActive(false);
            }
            updateCounter = 0;
        }
        updateCounter ++;
    }
    
    private const int UpdateTiming = 3;
    private int updateCounter = 0;
    /// <summary>
    /// Set by SetIcon; until then OnClick ignores taps, because the state and colours have not been
    /// set up.
    /// </summary>
    private bool initFlag;

    /// <summary>
    /// Snapshots every UIWidget under the card, inactive ones included, with its current colour.
    /// The lists are cleared first so a repeated call does not duplicate entries.
    /// </summary>
    private void ColorRegister(){
        widgetList.Clear();
        imageColor.Clear();
        UIWidget[] imageArray = GetComponentsInChildren<UIWidget>(true);
        if(imageArray.Length != 0) {
            foreach(UIWidget fw in imageArray) {
                widgetList.Add(fw);
                imageColor.Add(fw.color);
            }
        }
    }

    /// <summary>
    /// The master table is indexed by dinosaurMasId - 1, so master id 1 reads element 0.
    /// </summary>
    private void SetData()
    {
        // 最新マスターを表示する
        MasterDinosaur masterDinosaur = DinosaurLib.DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];

		// 1st以外はサムネイルを2ndの画像にする
		Dinosaur.DinoStatus status = Dinosaur.DinoStatus.Sim1St;
		// The generation is derived from exp. Only first-generation dinosaurs keep the Sim1St
		// thumbnail; any later generation uses the Sim2nd icon.
		Dinosaur.Generation generation = Dinosaur.CalcGenerationFromExp(_dinosaurData.exp);
		if(generation != Dinosaur.Generation.GENERATION_1ST ){
			status = Dinosaur.DinoStatus.Sim2nd;
		}
		
		_chr_icon.spriteName = Dinosaur.DinosaurIconName(_dinosaurData.dinosaurMasId,  status);
		_attribute.spriteName = Dinosaur.AttributeIconName(Dinosaur.GetAttributeId(_dinosaurData.dinosaurMasId),Dinosaur.AttributeIconStatus.Thumbnail);
        _name.text      = _dinosaurData.dinosaur_name;
        _type.text      = masterDinosaur.name;
        // The level is recomputed from exp each time rather than read from a stored field.
        _level.text     = Dinosaur.CalcDinosaurLv(_dinosaurData.exp).ToString();
        
    }

    // 写真の領域を設定する。
    // リストが開かれた時を実行
    public void SetIcon() {
    	MasterDinosaur masterDinosaur = DinosaurLib.DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];

    	_attribute.gameObject.SetActive(true);
    	_name.gameObject.SetActive(true);
    	_type.gameObject.SetActive(true);
        // Stars are instantiated only on the first call; later calls reuse the same objects and
        // only reassign their kind and visibility.
        if(_rareStar == null){
            InitRareArea(masterDinosaur.rarity);
        }
        SetRare(masterDinosaur.rarity);
    	_line.gameObject.SetActive(true);
    	_level.gameObject.SetActive(true);
        
        // Colours are captured after the widgets above are activated and before InitState.
        // SetState's ChangeColor returns early while widgetList is empty.
        if(!initColor){
            ColorRegister();
            initColor = true;
        }

        InitState();

        initFlag = true;
    }

    public void InitState()
    {
        // The checks are ordered by priority and the first match wins: low level, then a status
        // other than 1, then team membership, then leader, then an existing selection is kept;
        // otherwise the card is active. For example, a level 12 dinosaur with status 1 that leads
        // but is not in the team ends as STATE_LEADER.
        if (Dinosaur.CalcDinosaurLv(_dinosaurData.exp) < EVOLUTION_LV)
        {
            SetState(EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE);
        }
        else if (_dinosaurData.status != 1)
        {
            SetState(EvolutionTempleGUI.DinosaurState.STATE_BUSY);
        }
        else if (Dinosaur.CheckTeam(_dinosaurData.no))
        {
            SetState(EvolutionTempleGUI.DinosaurState.STATE_BATTLE_MEMBER);
        }
        else if (Dinosaur.GetLeaderDragon() != null && Dinosaur.GetLeaderDragon().no == _dinosaurData.no )
        {
            SetState(EvolutionTempleGUI.DinosaurState.STATE_LEADER);
        }
        else if(_dinosaurState == EvolutionTempleGUI.DinosaurState.STATE_SELECTED)
        {
            SetState(EvolutionTempleGUI.DinosaurState.STATE_SELECTED);
        }else{
            SetState(EvolutionTempleGUI.DinosaurState.STATE_ACTIVE);
        }
    }

    // カード本体クリック時処理
    private void OnClick()
    {
        // リスト表示されていない場合は何もしない。
        if(!initFlag){
            return;
        }

        SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT );
        
        // ACTIVE asks the temple to select this card and SELECTED asks it to unselect it. Each
        // blocking state opens an alert built from the state and the stored league class id.
        switch (_dinosaurState)
        {
            case EvolutionTempleGUI.DinosaurState.STATE_ACTIVE:
                EvolutionTempleGUI.instance.SetSelectedDinosaur( this );
                break;
            case EvolutionTempleGUI.DinosaurState.STATE_SELECTED:
                EvolutionTempleGUI.instance.SetUnSelectedDinosaur( this );
                break;
            case EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE:
            case EvolutionTempleGUI.DinosaurState.STATE_BUSY:
            case EvolutionTempleGUI.DinosaurState.STATE_SELECTED_THE_OTHER:
            case EvolutionTempleGUI.DinosaurState.STATE_BATTLE_MEMBER:
            case EvolutionTempleGUI.DinosaurState.STATE_LEADER:
            case EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE_COMBINATION:
            case EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE_LEAGUE_CLASS:
            case EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE_SELECTED:
                EvolutionTempleGUI.instance.MakeAlertDialog(_dinosaurState, _leagueClassId);
                break;
        }
        // Runs after every click that passes the initFlag guard, alerts included, so the evolve
        // button image follows the current selection.
        EvolutionTempleGUI.instance.renewEvolutionBtnPicture();
    }

    // カード本体長押し処理
    private void OnPress(bool isDown)
    {
        // Forwards both press and release to the temple; the card keeps no long-press state of its
        // own.
        EvolutionTempleGUI.instance.SetEvolutionCardPressInfo( isDown );
    }

    public EvolutionTempleGUI.DinosaurState GetState()
    {
        return _dinosaurState;
    }

    // サムネイルのステートをチェックし、表示を変更
    public void SetState(EvolutionTempleGUI.DinosaurState ds, int leagueClassId = 0)
    {
		// The label is cleared and hidden first, so ACTIVE and SELECTED end with no reason text.
		_dragonNotEvolution.gameObject.SetActive( false );
		_dragonNotEvolution.text = string.Empty;
		
        _dinosaurState = ds;
        // leagueClassId defaults to 0, so callers that omit it also reset the id that OnClick
        // passes to the alert.
        _leagueClassId = leagueClassId;

        if ( ds == EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE ||
             ds == EvolutionTempleGUI.DinosaurState.STATE_SELECTED_THE_OTHER ||
             ds == EvolutionTempleGUI.DinosaurState.STATE_BUSY ||
             ds == EvolutionTempleGUI.DinosaurState.STATE_BATTLE_MEMBER ||
             ds == EvolutionTempleGUI.DinosaurState.STATE_LEADER ||
             ds == EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE_COMBINATION ||
             ds == EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE_LEAGUE_CLASS ||
             ds == EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE_SELECTED)
        {
            // Blocked states dim the card by multiplying each captured colour by pushColor, then
            // pick a reason text for the state.
            ChangeColor(pushColor);
            switch ( ds )
            {
            case EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE:
                _dragonNotEvolution.text = Localization.Get("LessLevel10ShortText");
				_dragonNotEvolution.gameObject.SetActive( true );
                break;
            case EvolutionTempleGUI.DinosaurState.STATE_SELECTED_THE_OTHER:
                _dragonNotEvolution.text = Localization.Get("DinosaurEvolutionSelectedErrorShortText");
				_dragonNotEvolution.gameObject.SetActive( true );
                break;
            case EvolutionTempleGUI.DinosaurState.STATE_BUSY:
                _dragonNotEvolution.text = Localization.Get("DinosaurIncompatibleBreedShortText");
				_dragonNotEvolution.gameObject.SetActive( true );
                break;
            case EvolutionTempleGUI.DinosaurState.STATE_BATTLE_MEMBER:
                _dragonNotEvolution.text = Localization.Get("DinosaurEvolutionBattleMemberErrorShortText");
				_dragonNotEvolution.gameObject.SetActive( true );
                break;
            case EvolutionTempleGUI.DinosaurState.STATE_LEADER:
                _dragonNotEvolution.text = Localization.Get("DinosaurEvolutionLeaderErrorShortText");
				_dragonNotEvolution.gameObject.SetActive( true );
                break;
            case EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE_COMBINATION:
                _dragonNotEvolution.text = Localization.Get("DinosaurEvolutionDeactiveCombinationErrorShortText");
				_dragonNotEvolution.gameObject.SetActive( true );
                break;
            case EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE_LEAGUE_CLASS:
                // Only this message is formatted; it inserts leagueClassId into the localized
                // template.
                _dragonNotEvolution.text = string.Format( Localization.Get("DinosaurEvolutionDeactiveLeagueClassErrorShortText"), leagueClassId ); 
				_dragonNotEvolution.gameObject.SetActive( true );
                break;
            case EvolutionTempleGUI.DinosaurState.STATE_DEACTIVE_SELECTED:
                _dragonNotEvolution.text = Localization.Get("DinosaurEvolutionDeactiveSelectedErrorShortText");
				_dragonNotEvolution.gameObject.SetActive( true );
                break;
            }
        }
        else if ( ds == EvolutionTempleGUI.DinosaurState.STATE_ACTIVE )
        {
            ChangeColor( normalColor );
        }
        else if ( ds == EvolutionTempleGUI.DinosaurState.STATE_SELECTED )
        {
            // Selection only retints the background; the other widgets keep whatever colour the
            // previous state left them.
            _background.color = _selectedColor;
        }
    }

    /// <summary>
    /// Allocates one star per whole rarity point plus one slot for a half star: rarity 3.5
    /// truncates to 3, giving 4 stars. Each prefab is parented to _grid at its local origin,
    /// unrotated and scaled to 0.4, which leaves the layout to the grid.
    /// </summary>
    private void InitRareArea(double rare)
    {
        //設定
        float localScale = 0.4f;
        var starCount = (int)System.Math.Truncate(rare) + 1;
        _rareStar = new RareStar[starCount];
        for(var i = 0; i < _rareStar.Length; i++){
            GameObject starGO = Instantiate(Resources.Load("Prefab/Icon/RareStar")) as GameObject;
            starGO.name = string.Format("{0}", i);
            starGO.transform.parent = _grid.transform;
            starGO.transform.localPosition = new Vector3(0, 0, 0);
            starGO.transform.localRotation = Quaternion.identity;
            starGO.transform.localScale = new Vector3(localScale, localScale, 1f);
            _rareStar[i] = starGO.GetComponent<RareStar>();
        }
    }

    /// <summary>
    /// Fills the stars in order. For rarity 2.5, two Normal stars are activated; since 2.5 % 1 is
    /// 0.5, one Half star follows, and any remaining slots are hidden. The array from InitRareArea
    /// is sized for this maximum.
    /// </summary>
    private void SetRare(double rare) {
        int starCount  = (int)System.Math.Truncate(rare);
        int currentCnt = 0;
        float localScale = 0.4f;
        float griX = 50 * localScale;
        // gridにstarを設定
        for(int i = 0; i < starCount; i++ ) {
            _rareStar[currentCnt].gameObject.SetActive(true);
            _rareStar[currentCnt].SetStar(RareStar.RareKind.Normal);
            currentCnt ++;
        }
        float half = (float)(rare % 1);
        if(half > 0.0f){
            _rareStar[currentCnt].gameObject.SetActive(true);
            _rareStar[currentCnt].SetStar(RareStar.RareKind.Half);
            currentCnt ++;
        }
        for(int i = currentCnt; i < _rareStar.Length; i++) {
            _rareStar[i].gameObject.SetActive(false);
        }
        StartCoroutine(scrollReset());
    }

    /// <summary>
    /// Waits one frame, so this frame's star activation changes are in place before the grid
    /// repositions its children.
    /// </summary>
    private IEnumerator scrollReset(){
        // 1フレーム遅らせる
        yield return null;
        _grid.Reposition();
        _grid.repositionNow = true;
    }

    /// <summary>
    /// Multiplies each captured colour by the given tint and writes it back. It starts from the
    /// snapshot every time, so repeated calls don't compound. Widgets named DragonNotEvolution or
    /// Arrow are skipped and keep their own colours. Does nothing until ColorRegister has run.
    /// </summary>
    private void ChangeColor( Color isDown )
    {
        if(widgetList == null || widgetList.Count == 0){
            return;
        }
        string targetName = string.Empty;
        for(int i = 0; i < imageColor.Count; i++ ){
            targetName = widgetList[i].transform.name;
            
            if(targetName == "DragonNotEvolution" || targetName == "Arrow"){
                continue;
            }
            widgetList[i].color = isDown * imageColor[i];
        }
    }

    // ArrowSprite表示非表示
    public void SetArrow(bool isDown)
    {
        if(isDown){
            _arrow.gameObject.SetActive(true);
        }else{
            _arrow.gameObject.SetActive(false);
        }
    }
}
