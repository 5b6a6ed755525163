/*
 * Shows one dinosaur's detail screen. Awake inserts the shared status panel and hides the sprite
 * animation. Initalize then stores the calling screen's root object and the dinosaur data, fills
 * the labels, level, rarity stars and title from the master record, and hides that root while this
 * screen is up. The animation loads a frame later in CharaShow, and in Collection mode the
 * Chr_switch button flips it between generations. Back, or the platform back key, reactivates the
 * root, lets its CollectionGUI or ManageGUI react, and destroys this object. The status panel's
 * shop callback instead opens the shop and destroys this object's parent.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;
using System;

/// <summary>
/// Chara detail.
/// </summary>
public class CharaDetail : MonoBehaviour {

  /// <summary>
  /// Manage titles the screen with the dinosaur's own name and hides the generation switch.
  /// Collection uses the localized collection title and may show the switch.
  /// </summary>
  public enum Mode
  {
      Manage,
      Collection
  }

  public SsSprite _animationFile;
	public UILabel _no;
	public UILabel _name;
	public UILabel _lv;
	public UILabel _hp;
	public UILabel _def;
	public UILabel _rec;
	public UILabel _atk;

	public UISprite _elementIcon;

	public UILabel _skillName;
	public UILabel _skillInfo;
	public UILabel _leaderSkillName;
	public UILabel _leaderSkillInfo;
	[SerializeField]
	private UILabel _underInfo;
	[SerializeField]
	private UILabel _title;

  public GameObject _chrSwitch;

  public const string PREFAB_PATH = "Prefab/Manage/CharaDetail";

	  
	private const string STATUS_BAR_PATH = "StatusBg";
	private const string GRID_PATH = "stausCenter/RareGrid";

	private UIGrid _grid;
	private GameObject _rootObject;

  private DinosaurData _dinosaurData = null;
  /// <summary>
  /// Generation shown by the animation; it is only set in Collection mode and is flipped by the
  /// Chr_switch button.
  /// </summary>
  Dinosaur.Generation _currentGene;

  void Start()
  {
      StartCoroutine(DisableNowLoading());
  }

  void Update() {
  AndroidBackButton ();
  }

	/// <summary>
	/// Runs before Initalize, so the panel is added and the animation hidden before any data
	/// arrive; CharaShow makes the animation visible later.
	/// </summary>
	void Awake() {
    AddStatusPanel ();

    _animationFile.Pause();
    _animationFile.gameObject.SetActive(false);
  }

  public void Initalize(GameObject rootObj, DinosaurData dino) {
      Initalize(rootObj, dino, Mode.Manage);
  }

  /// <summary>
  /// The grid must be found before SetParam, because SetRare parents the star icons under it. The
  /// root is deactivated last and stays hidden until Back reactivates it.
  /// </summary>
  public void Initalize(GameObject rootObj, DinosaurData dino, Mode mode)
{
    _rootObject = rootObj;
    _dinosaurData = dino;
    _grid = this.gameObject.transform.Find (GRID_PATH).gameObject.GetComponent<UIGrid>();
    SetParam(mode);
    _rootObject.gameObject.SetActive(false);
  }

	void AddStatusPanel() {
		// 下部のステータスバーを差し込む
    GameObject pStatus = this.gameObject.transform.Find (STATUS_BAR_PATH).gameObject;
    GameObject status = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
    status.transform.parent = pStatus.transform;
    status.transform.localPosition = new Vector3(0, 0, 0);
    status.transform.localRotation = Quaternion.identity;
    status.transform.localScale = new Vector3(1, 1, 1);
    StatusPanel statusPanel = status.GetComponent<StatusPanel> ();
    statusPanel.Initalize (_rootObject, CallBackShop);
	}

  void SetParam(Mode mode)
	{
    // Master records are looked up by dinosaurMasId minus one, so ids are one-based while the
    // array is zero-based. An id of 0, or one above the array length, throws.
    MasterDinosaur masterDinosaur = DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];

    // アイコン
    _elementIcon.spriteName = Dinosaur.AttributeIconName (
      Dinosaur.GetAttributeId(masterDinosaur.id), Dinosaur.AttributeIconStatus.BigIcon
    );

    // The d3 format pads to three digits, so id 7 shows as No.007.
    _no.text = String.Format("No.{0:d3}", masterDinosaur.id);
    _name.text = masterDinosaur.name;
    _hp.text = _dinosaurData.dinosaurBattleData.strength.ToString();
    _def.text = _dinosaurData.dinosaurBattleData.def.ToString();
    _rec.text = _dinosaurData.dinosaurBattleData.heal.ToString();
    _atk.text = _dinosaurData.dinosaurBattleData.attack.ToString();

    if(mode == Mode.Manage)
    {
      _title.text = _dinosaurData.dinosaur_name;
		}
    else
    {
      _title.text = Localization.Get("CollectionTab");
    }

		if (masterDinosaur.battleSkill != null) {
			_skillName.text = masterDinosaur.battleSkill.name;
			_skillInfo.text = masterDinosaur.battleSkill.info;
		} else {
			_skillName.text = string.Empty;
			_skillInfo.text = string.Empty;
		}

		if (masterDinosaur.battleLeaderSkill != null) {
			_leaderSkillName.text = masterDinosaur.battleLeaderSkill.name;
			_leaderSkillInfo.text = masterDinosaur.battleLeaderSkill.info;
		} else {
			_leaderSkillName.text = string.Empty;
			_leaderSkillInfo.text = string.Empty;
		}

    // レベル
    int maxLevel = masterDinosaur.maxLevel;
    // The shown maximum is the smallest of the master maxLevel, the rateMinites length and the
    // attribute cap: 99, 50 and 60 give 50. The current level comes from exp alone.
    if (masterDinosaur.rateMinites.Length < maxLevel) {
        maxLevel = masterDinosaur.rateMinites.Length;
    }
    int capLevel = Dinosaur.GetCapDragonLv(masterDinosaur.dinosaurAttributeId);
    if (capLevel < maxLevel) {
        maxLevel = capLevel;
    }
    int level = Dinosaur.CalcDinosaurLv(_dinosaurData.exp);
      
    _lv.text = string.Format("{0}/{1}", level, maxLevel);

		SetRare(masterDinosaur.rarity);

		// Repositioning waits a frame in scrollReset so the stars just parented by SetRare are in
		// place before the grid lays them out.
		StartCoroutine(scrollReset());

    Dinosaur.Generation gene = Dinosaur.CalcGenerationFromExp(_dinosaurData.exp);
    StartCoroutine(CharaShow(gene));

    if(mode == Mode.Manage)
    {
      _chrSwitch.SetActive(false);
    }
    else
    {
      // Any generation other than the first is recorded as second, so the toggle starts from the
      // second form.
      if(gene == Dinosaur.Generation.GENERATION_1ST)
      {
        _currentGene = Dinosaur.Generation.GENERATION_1ST;
        _chrSwitch.SetActive(false);
      }
      else
      {
        _currentGene = Dinosaur.Generation.GENERATION_2ND;
        _chrSwitch.SetActive(true);
      }
    }
	}

  /// <summary>
  /// Waits one frame, swaps in the animation for the given generation, and plays only the frame
  /// range stored at index 4 of the master motion arrays. It then activates the sprite object that
  /// Awake hid.
  /// </summary>
  IEnumerator CharaShow(Dinosaur.Generation gene)
  {
    yield return null;

    MasterDinosaur masterdinosaur = DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];
 
    _animationFile.Pause();

    _animationFile.Animation = Util.MakeCharaSsAnimation (Util.SSFileKind.DragonRGBA
                                                          , _dinosaurData.dinosaurMasId
                                                          , gene
                                                         );
    _animationFile._startAnimeFrame = masterdinosaur.motion.startFlame[4];
    _animationFile._endAnimeFrame = masterdinosaur.motion.endFlame[4];
    _animationFile.Play();

    _animationFile.gameObject.SetActive(true);
  }

	/// <summary>
	/// The integer part gives full stars and any fraction adds one half star. For 3.5 that is stars
	/// named 1, 2 and 3 plus a half star named 4, while 3.0 makes only three stars.
	/// </summary>
	void SetRare(double rare) {
		int cnt = (int)Math.Truncate (rare);
		int num = 1;
		
		for (int i = 0; i < cnt; i++) {
			GameObject rareStar = Instantiate(Resources.Load("Prefab/Icon/RareStar")) as GameObject;
			rareStar.name = string.Format ("{0}", num);
			rareStar.transform.parent = _grid.transform;
			rareStar.transform.localPosition = new Vector3(0, 0, 0);
			rareStar.transform.localRotation = Quaternion.identity;
			rareStar.transform.localScale = new Vector3(1, 1, 1);
			rareStar.gameObject.GetComponent<RareStar>().SetStar(RareStar.RareKind.Normal);
			
			num++;
		}
		
		float frag = (float)(rare % 1);
		if (frag > 0) {
			GameObject rareStar = Instantiate(Resources.Load("Prefab/Icon/RareStar")) as GameObject;
			rareStar.transform.parent = _grid.transform;
			rareStar.name = string.Format ("{0}", num);
			rareStar.transform.localPosition = new Vector3(0, 0, 0);
			rareStar.transform.localRotation = Quaternion.identity;
			rareStar.transform.localScale = new Vector3(1, 1, 1);
			rareStar.gameObject.GetComponent<RareStar>().SetStar(RareStar.RareKind.Half);

			num++;
		}
	}

	IEnumerator scrollReset() {
		yield return null;

		_grid.Reposition();
	}

	/// <summary>
	/// ボタンを押された時の処理
	/// </summary>
	public void ButtonMessageReceiver(string buttonName)
	{
		switch(buttonName)
		{
            case "back":
                StartCoroutine(Back());
                break;
            case "Chr_switch":
                // Flips between the two generations and reloads the animation, which changes one
                // frame later because of CharaShow's wait.
                if(_currentGene == Dinosaur.Generation.GENERATION_2ND)
                {
                    _currentGene = Dinosaur.Generation.GENERATION_1ST;
                }
                else
                {
                    _currentGene = Dinosaur.Generation.GENERATION_2ND;
                }
                
                StartCoroutine(CharaShow(_currentGene));
                break;
            default:
                DebugPlayMode.LogError("ERROR: CharaDetail.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
                break;
		}
	}
	

  /// <summary>
  /// Waits for the loading overlay before reactivating the root, so the previous screen appears
  /// beneath it. CollectionGUI is sought on the root's parent and ManageGUI on the root itself.
  /// Unity's null test means only the component that exists is told; the detail view is then
  /// destroyed.
  /// </summary>
  IEnumerator Back()
  {
    yield return StartCoroutine( NowLoading.EnableNowLoading (true));

    _rootObject.gameObject.SetActive(true);

    CollectionGUI collectionGUI = _rootObject.gameObject.transform.parent.gameObject.GetComponent<CollectionGUI>();
    if(collectionGUI)
    {
      collectionGUI.BackFromCharaDetail();
    }

    ManageGUI manageGUI = _rootObject.gameObject.GetComponent<ManageGUI>();
    if(manageGUI)
    {
      manageGUI.BackFromCharaDetail();
    }

    Destroy (this.gameObject);
  }

  /// <summary>
  /// Opens the shop on the VALUES tab with the chosen sort, under the grandparent of the main GUI.
  /// It then destroys this object's parent, not just this object.
  /// </summary>
  IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort)
  {
    yield return StartCoroutine(NowLoading.EnableNowLoading(false));

    GameObject go = Instantiate(Resources.Load("Prefab/Shop/Shop")) as GameObject;
    go.transform.localPosition = Vector3.zero;
    go.transform.localRotation = Quaternion.identity;
    go.transform.localScale = Vector3.one; 
    ShopGUI shopGUI = go.GetComponent<ShopGUI> ();

    shopGUI.Init(CategoryTab.TAB.VALUES, sort, MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject, false);

    Destroy(this.gameObject.transform.parent.gameObject);
  }

	/// <summary>
	/// ストア遷移コールバック
	/// </summary>
  void CallBackShop(SortUI.VALUE_ATTRIBUTE sort) {
      StartCoroutine(MakeShopPage(sort));
  }

	/// <summary>
	/// Androidの戻るボタン
	/// </summary>
	void AndroidBackButton()
	{
    // The Escape/Backspace checks use GetKeyDown, so holding the key calls Back only once per press.
    if (Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android
        || Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor
        || (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)) {
      SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT );
      StartCoroutine(Back());
    }
  }


  /// <summary>
  /// Started from Start so the loading overlay is removed once this screen is live.
  /// </summary>
  IEnumerator DisableNowLoading()
  {
    yield return StartCoroutine( NowLoading.DisableNowLoading ( ) );
  }
}
