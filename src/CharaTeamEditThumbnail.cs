/*
 * Thumbnail for one dinosaur in the team-edit list. Initalize must run first: it stores the root,
 * finds the star grid and creates ten reusable star objects. ChangeThumbnail then applies data in
 * order: the icon and frame sprites, a label or stars chosen by sort mode, a tint for selection
 * modes, and the team marker's visibility. A click is forwarded to the root object as "charaClick"
 * with this thumbnail as the argument.
 */
using DinosaurLib;
using UnityEngine;
using System.Collections;

/// <summary>
/// 編成画面とやり取りを行う隊長選択用サムネイル
/// </summary>
public class CharaTeamEditThumbnail : MonoBehaviour
{
	/// <summary>
	/// Any value other than NONE tints the whole thumbnail with ButtonBase.pushColor.
	/// </summary>
	public enum SelectType
	{
		NONE,
		SAME,
		EVOLUTION,
		BREED,
	}
	
	
	public UISprite _team; //編成からすでに選ばれているかどんか
	public UISprite iconFrame; //属性
	public UISprite icon; //キャラアイコン
	public UILabel lv;  //レベル
	public DinosaurData _dinosaurData; //このプレファブのなかのもととなる恐竜たち
	
	private UIGrid _grid;
	private GameObject _rootObject;

	private ManageSummaryController.SortCategory _sortMode; //今のソートモード
	private RareStar[] _rareStar;

	public const string PREFAB_PATH = "Prefab/Icon/CharaTeamEditThumbnail";
	private const string GRID_PATH = "RaraContainer/Grid";

	public SelectType _selectType = SelectType.NONE; //選択モード中にのみ使われる

	//サムネイルの初期化
	public void Initalize(GameObject rootObj, DinosaurData dino, ManageSummaryController.SortCategory sortMode)
	{
		_rootObject = rootObj;
		_dinosaurData = dino;
		// Needs a child at "RaraContainer/Grid" carrying a UIGrid; SetRare and the deferred
		// reposition both depend on it.
		_grid = gameObject.transform.Find(GRID_PATH).gameObject.GetComponent<UIGrid>();
		_sortMode = sortMode;
		InitRareArea();
	}
	
	//データを再適応する
	public void ChangeThumbnail(DinosaurData dino, ManageSummaryController.SortCategory sortMode, SelectType selectType)
	{
		_sortMode = sortMode; 
		_selectType = selectType;
		_dinosaurData = dino;
		SetData();
		if (selectType == SelectType.SAME ||
		    selectType == SelectType.EVOLUTION ||
		    selectType == SelectType.BREED)
		{
			ChangeColor(ButtonBase.pushColor);
		}
		else
		{
			ChangeColor(ButtonBase.normalColor);
		}
		// Runs after ChangeColor, which overwrites the color of every active child widget, so the
		// marker's alpha is applied last.
		CheckTeam();
	}

	//レアリティエリアのインスタンス
	private void InitRareArea()
	{
		float repelScale = 0.3f;
		// Creates exactly ten stars, so a rarity's whole stars plus any half star must total ten
		// or fewer for SetRare to stay in range.
		_rareStar = new RareStar[10];
		for (int i = 0; i < 10; i++)
		{
			GameObject star = Instantiate(Resources.Load(RareStar.PREFAB_PATH)) as GameObject;
			star.name = string.Format("{0}", i);
			star.transform.parent = _grid.transform;
			star.transform.localPosition = new Vector3(0, 0, 0);
			star.transform.localRotation = Quaternion.identity;
			// The 0.3 scale matches the repelScale that SetRare uses to work out the row width.
			star.transform.localScale = new Vector3(repelScale, repelScale, 1f);
			
			_rareStar[i] = star.GetComponent<RareStar>();
		}
	}
	//--------------------------------system-----------------------------------------
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	//編成リストに入ってるかどうか
	private void CheckTeam()
	{
		if (Dinosaur.CheckTeam(_dinosaurData.no))
		{
			// Only alpha changes: 1 shows the team marker, 0 hides it.
			_team.color = new Vector4(1, 1, 1, 1);
		}
		else
		{
			_team.color = new Vector4(1, 1, 1, 0);
		}
	}
	
	private void OnClick()
	{
		if (_rootObject != null)
		{
			// Does nothing until Initalize has stored a root; otherwise the root must have a
			// method named charaClick.
			_rootObject.SendMessage("charaClick", this);
		}
	}

	//データのセット
	private void SetData()
	{
		// The master table is indexed by dinosaurMasId - 1, so master ids start at 1 and match
		// their array position.
		var masDino = DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];//編成を元にマスターを取る
		var status = Dinosaur.DinoStatus.Battle1St;
		var generation = Dinosaur.CalcGenerationFromExp(_dinosaurData.exp);
		// Any generation past the first uses the Battle2nd icon.
		if (generation != Dinosaur.Generation.GENERATION_1ST)
		{
			status = Dinosaur.DinoStatus.Battle2nd;
		}
		icon.spriteName = Dinosaur.DinosaurIconName(_dinosaurData.dinosaurMasId, status); //状態をつける
		iconFrame.spriteName = Dinosaur.AttributeIconName(Dinosaur.GetAttributeId(_dinosaurData.dinosaurMasId), Dinosaur.AttributeIconStatus.Thumbnail); //属性
		SetStatusLabel();
		StartCoroutine(scrollReset());
	}
	
	private void SetStatusLabel()
	{
		var masDino = DApiReceiverData.dinosaurMasters[_dinosaurData.dinosaurMasId - 1];//編成を元にマスターを取る
		// By default the number label shows and the stars hide; only the Rarity mode swaps them.
		_grid.gameObject.SetActive(false);
		lv.gameObject.SetActive(true);
		
		switch (_sortMode)
		{
			case ManageSummaryController.SortCategory.Hp:
				lv.text = _dinosaurData.dinosaurBattleData.strength.ToString();
				break;
			case ManageSummaryController.SortCategory.Attack:
				lv.text = _dinosaurData.dinosaurBattleData.attack.ToString();
				break;
			case ManageSummaryController.SortCategory.Def:
				lv.text = _dinosaurData.dinosaurBattleData.def.ToString();
				break;
			case ManageSummaryController.SortCategory.Ref:
				// The Ref sort shows the heal stat.
				lv.text = _dinosaurData.dinosaurBattleData.heal.ToString();
				break;
			case ManageSummaryController.SortCategory.Rarity:
				_grid.gameObject.SetActive(true);
				lv.gameObject.SetActive(false);
				SetRare(masDino.rarity);
				break;
			default:
				// Any other sort mode shows the level worked out from exp.
				lv.text = string.Format("Lv{0}", Dinosaur.CalcDinosaurLv(_dinosaurData.exp));
				break;
		}
	}

	//レアリティエリアのステータスのセット
	private void SetRare(double rare)
	{
		// For rarity 3.5, max is 3, so three full stars come first.
		var max = (int)System.Math.Truncate(rare);//整数部分
		var m = 0;//最大レアになるまでのカウンター
		
		var repelScale = 0.3f;
		// Spacing unit of 50 scaled by 0.3, giving 15 per star.
		var range = 50 * repelScale;
		
		//星を作る
		for (int i = 0; i < max; i++)
		{
			_rareStar[m].gameObject.SetActive(true);
			_rareStar[m].SetStar(RareStar.RareKind.Normal);
			m++;
		}
		// Any nonzero fraction gives one half star, so 3.5 ends with m = 4.
		var half = (float)(rare % 1); //小数部分
		//小数があったら半分の星を出す
		if (half > 0)
		{
			_rareStar[m].gameObject.SetActive(true);
			_rareStar[m].SetStar(RareStar.RareKind.Half);
			m++;
		}
		
		//星の数以外はfalse
		for (int i = m; i < _rareStar.Length; i++)
		{
			_rareStar[i].gameObject.SetActive(false);
		}
		
		//グリッドの表示をなんやかんや呼んで中央寄せ
		var pos = _grid.transform.localPosition;
		// Shifts the grid left by half the row: m = 4 gives x = -(15 * 4 / 2) = -30.
		var x  = -(range * m / 2f);
		_grid.transform.localPosition = new Vector3(x, pos.y, pos.z);
		StartCoroutine(scrollReset());
	}
	
	//ココアニメもタイミング合わなきゃいけないしリポジションはグリッドが終わってからでないといけないわ
	private IEnumerator scrollReset()
	{
		// SetData and SetRare each start this; waiting one frame lets the activation changes
		// settle before the grid reorders its children.
		yield return null;
		_grid.Reposition();
	}
	private void ChangeColor(Color color)
	{
		// Collects widgets on this object and on its active children, so every visible part gets
		// the same tint.
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		foreach (var w in widgets)
		{
			w.color = color;
		}
	}
	
}
