/*
 * Builds and refreshes one row of the stone synthesis list for a single stone kind and level.
 * Initialize copies the row's master data and calls MakeStoneList. MakeStoneList sets icons and
 * labels, reads the player's stone counts from DApiReceiverData, decides IsGeneration and then
 * picks the row background. SelectedStoneList is triggered by MelranorMansionStoneListEvent; it
 * reports the row to MelranorMansionManager and redraws the background from IsSelected and
 * IsGeneration.
 */
using UnityEngine;
using DinosaurLib;

public class MelranorMansionStoneListController : MonoBehaviour {

    // 石の合成リストを管理するのクリス
    
    [SerializeField] int ItemIndex;
    /// <summary>
    /// Zero-based stone kind, one less than the master kind; it indexes playerData.stoneData and
    /// the sprite numbers.
    /// </summary>
    [SerializeField] public int KindIndex;
    /// <summary>
    /// One-based level, set to ItemIndex + 1 by Initialize; level 1 rows need no input stones.
    /// </summary>
    [SerializeField] public int Level;
    [SerializeField] int Id;
    [SerializeField] string Name;
    [SerializeField] int NecStoneId;
    [SerializeField] public int NecCount;
    [SerializeField] public int NecCoinValue;
    [SerializeField] public int GenerateNecCount;
    [SerializeField] public bool IsSelected;
    [SerializeField] public bool IsGeneration;
    
    [SerializeField] GameObject StoneListBase;
    [SerializeField] GameObject GenerateStone;
    [SerializeField] GameObject StoneName;
    [SerializeField] GameObject StoneCount;
    [SerializeField] GameObject StoneUnit;
    [SerializeField] GameObject RequiredStones;
    [SerializeField] GameObject RequiredStonesCount;
    [SerializeField] GameObject RequiredStonesResult;
    
	/// <summary>
	/// itemIndex must be a valid index into masterStone.items; for example kind 3 with itemIndex 1
	/// gives KindIndex 2 and Level 2.
	/// </summary>
	public void Initialize(MasterStone masterStone, int itemIndex) {

        KindIndex = masterStone.kind - 1;
        ItemIndex = itemIndex;
        
        Id        = masterStone.items[ItemIndex].id;
        Level     = ItemIndex + 1;
        Name      = masterStone.items[ItemIndex].name;
        NecStoneId= masterStone.items[ItemIndex].necStoneId;
        NecCount  = masterStone.items[ItemIndex].necCount;
        NecCoinValue = masterStone.items[ItemIndex].necCoinValue;

        MakeStoneList();
    }

    /// <summary>
    /// Order matters: the count label must hold its text before AdjustStoneUnitPosition reads its
    /// width, and CheckStoneGeneration must set IsGeneration before ChangeStoneListBase reads it.
    /// </summary>
    void MakeStoneList() {
        
        // 7つのStoneGameObjectにテクスチャ、文字列のセット
        SetGenerateStone();
        SetName();
        SetRequiredStonesIcon();
        SetRequiredStonesCount();
        SetRequiredStonesResult();
        SetUserStoneCount();

        // 単位の位置の調整
        AdjustStoneUnitPosition();

        // 合成に必要な石の数が保持している石より多い場合は文字を赤にする
        ChangeStoneCountColor();

        // 合成するの数が保持している石より多い場合は未合成にする
        CheckStoneGeneration();

        // 選択されているかどうか、合成できるかどうかを反映する
        ChangeStoneListBase();
    }

    void SetName() {
        StoneName.GetComponent<UILabel>().text = Name; // 石の名前
    }

    void SetGenerateStone() {
        // Icons are numbered kind first, five per level: KindIndex 2 at ItemIndex 1 gives 2 + 1 +
        // 5 * 1 = 8.
        GenerateStone.GetComponent<UISprite>().spriteName = string.Format("Icon_Sim_IEO_StoneListGenerateStone{0}", KindIndex + 1 + 5 * ItemIndex);
    }

    void SetRequiredStonesIcon() {
        // Level 1 stones have no recipe, so the requirement icon and both requirement labels are
        // cleared.
        if (Level > 1) {
            RequiredStones.GetComponent<UISprite>().spriteName = string.Format("Icon_Sim_IEO_StoneListRequiredStones{0}", KindIndex + 1 + 5 * ItemIndex);
        } else {
            RequiredStones.GetComponent<UISprite>().spriteName = string.Empty;
        }
    }

    void SetRequiredStonesCount() {
        if (Level > 1) {
            RequiredStonesCount.GetComponent<UILabel>().text = NecCount.ToString();
        } else {
            RequiredStonesCount.GetComponent<UILabel>().text = string.Empty;
        }
    }

    void SetRequiredStonesResult() {
        if (Level > 1) {
            RequiredStonesResult.GetComponent<UILabel>().text = "1";
        } else {
            RequiredStonesResult.GetComponent<UILabel>().text = string.Empty;
        }
    }

    void SetUserStoneCount() {
        // Shows the player's count of this exact stone, since stoneDetail is indexed by level
        // minus one.
        StoneCount.GetComponent<UILabel>().text = DApiReceiverData.playerData.stoneData[KindIndex].stoneDetail[Level - 1].count.ToString(); // 保持している石の数
    }

    void AdjustStoneUnitPosition() {
        Vector3 v = StoneUnit.transform.localPosition;
        // Places the unit just right of the count text: a label 40 wide puts the unit at x 46,
        // keeping y and z.
        v.x = StoneCount.GetComponent<UILabel>().width + 6;
        StoneUnit.transform.localPosition = v;
    }

    void ChangeStoneCountColor() {
        // Reads the count of the previous level's stone at index Level - 2; level 1 uses 0, so it
        // turns green only when NecCount is 0 or less. Example: holding 4 with NecCount 5 turns
        // both labels red.
        int userStoneCount = (Level <= 1) ? 0 : DApiReceiverData.playerData.stoneData[KindIndex].stoneDetail[Level - 1 - 1].count;
        
        if (userStoneCount < NecCount) {
            RequiredStonesCount.GetComponent<UILabel>().color = new Color32(242, 28, 29, 255); // Red
            RequiredStonesResult.GetComponent<UILabel>().color = new Color32(242, 28, 29, 255); // Red
        } else {
            RequiredStonesCount.GetComponent<UILabel>().color = new Color32(88, 215, 18, 255); // Green
            RequiredStonesResult.GetComponent<UILabel>().color = new Color32(88, 215, 18, 255); // Green
        }
    }

    /// <summary>
    /// Picks one of six backgrounds. Level 1 uses 1, or 4 when selected. Higher levels use 2 or 3
    /// when unselected and 5 or 6 when selected, the higher number of each pair meaning
    /// IsGeneration is true. A Level below 1 matches no branch and leaves the sprite unchanged.
    /// </summary>
    public void ChangeStoneListBase() {
        int listBaseType = 1;
        
        Debug.Log(string.Format("Level{0} IsSelected{1} IsGenereation{2}", Level, IsSelected, IsGeneration)); 
        
        if (Level == 1 && !IsSelected) {
            listBaseType = 1;
            StoneListBase.GetComponent<UISprite>().spriteName = string.Format("BG_Sim_IEO_StoneListBase{0}", listBaseType);
            return;
        }
        
        if (Level == 1 && IsSelected) {
            listBaseType = 4;
            StoneListBase.GetComponent<UISprite>().spriteName = string.Format("BG_Sim_IEO_StoneListBase{0}", listBaseType);
            return;
        }
        
        if (Level >= 2 && IsGeneration && IsSelected) {
            listBaseType = 6;
            StoneListBase.GetComponent<UISprite>().spriteName = string.Format("BG_Sim_IEO_StoneListBase{0}", listBaseType);
            return;
        }

        if (Level >= 2 && !IsGeneration && IsSelected) {

            listBaseType = 5;
            StoneListBase.GetComponent<UISprite>().spriteName = string.Format("BG_Sim_IEO_StoneListBase{0}", listBaseType);
            return;
        }
        
        if (Level >= 2 && IsGeneration) {

            listBaseType = 3;
            StoneListBase.GetComponent<UISprite>().spriteName = string.Format("BG_Sim_IEO_StoneListBase{0}", listBaseType);
            return;
        }

        if (Level >= 2 && !IsGeneration) {

            listBaseType = 2;
            StoneListBase.GetComponent<UISprite>().spriteName = string.Format("BG_Sim_IEO_StoneListBase{0}", listBaseType);
            return;
        }
    }

    /// <summary>
    /// Uses the same count and comparison as ChangeStoneCountColor, so red labels always coincide
    /// with IsGeneration being false.
    /// </summary>
    bool CheckStoneGeneration() {
        int userStoneCount = (Level <= 1) ? 0 : DApiReceiverData.playerData.stoneData[KindIndex].stoneDetail[Level - 1 - 1].count;
        
        if (userStoneCount < NecCount) {
            IsGeneration = false;
        } else {
            IsGeneration = true;
        }
        return IsGeneration;
    }

    /// <summary>
    /// IsSelected is not changed here; the background is redrawn from whatever value it holds after
    /// the manager call.
    /// </summary>
    public void SelectedStoneList() {
        MelranorMansionManager.Instance.SetSelectedStoneListIndex(KindIndex, ItemIndex);
        ChangeStoneListBase();
    }

}
