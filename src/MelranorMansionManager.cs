/*
 * Runs a two-panel stone screen. An exchange panel trades owned stones for eggs, battle items and
 * map tickets listed in the master data. A workshop panel crafts a stone of one level from stones
 * of the level below plus coins. FetchStoneCount copies the player's stone counts into the
 * UserStoneCount cache, which the exchange checks and card colours read, while the workshop reads
 * and writes the player data directly. FetchNesStones fills the shared NesStones array, and each
 * of its callers reads that array right after the call. Changes go to the in-memory player data,
 * and leaving the screen loads another page prefab and destroys this hierarchy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reached through the SingletonMonoBehaviour Instance, as EggExchangeClose does. Its fields keep
/// the built cards, the workshop rows and the current selection between calls.
/// </summary>
public class MelranorMansionManager : SingletonMonoBehaviour<MelranorMansionManager>
{
    public const int StoneKindCount = 5;

    /// <summary>
    /// Number of levels per stone kind copied into the cache. FetchStoneCount reads stoneDetail
    /// indexes 0 to 5, so each player stone entry needs at least six details.
    /// </summary>
    public const int StoneLvMax = 6;

    [SerializeField]
    private bool DebugFlag;

    [SerializeField]
    private GameObject ItemPrefab;

    [SerializeField]
    private GameObject RackPrefab;

    [SerializeField]
    private GameObject ScrollView;

    /// <summary>
    /// Stone slots on a card and in the stone dialog. Required stones past the fourth are not shown
    /// or checked, and unused slots are blanked.
    /// </summary>
    public const int NesStoneMax = 4;

    /// <summary>
    /// Used only by the DebugFlag loaders below.
    /// </summary>
    private DinosaurLib.DApiAccess dApiAccess = new DinosaurLib.DApiAccess();

    [SerializeField]
    private UILabel _goMessageLabel;

    [SerializeField]
    private UILabel _goButtonLabel;

    /// <summary>
    /// Stone kind, 1 to 5, of the first-level row last picked. GoBattle chooses its destination
    /// from it.
    /// </summary>
    private int _goStoneKind;

    //Mode
    private MelranorMansionManager.MelranorMansionMode Mode;

    /// <summary>
    /// Set on the first ChangeItemStart so the cards are built once; later calls only refresh the
    /// existing cards.
    /// </summary>
    private bool isDeployChangeItem;

    [SerializeField]
    private UIAtlas MelranorChangeItemTexture;

    /// <summary>
    /// Output of FetchNesStones, shared with its callers, which index it right after the call. When
    /// an id is not found, it keeps the previous item's stones.
    /// </summary>
    private MelranorMansionManager.Stone[] NesStones;
    /// <summary>
    /// One record per card built by ChangeItemStart, kept so NesStoneColorChange can redraw each
    /// card after counts change.
    /// </summary>
    private List<MelranorMansionManager.CardFlame> CardFlameList = new List<MelranorMansionManager.CardFlame>();
    /// <summary>
    /// Cache of owned stones, indexed [kind, level - 1]. The kind must stay below 6 and the level
    /// index below 10, or the index throws.
    /// </summary>
    private int[, ] UserStoneCount = new int[MelranorMansionManager.StoneLvMax, 10];

    [SerializeField]
    private UIAtlas MelranorMantionTexture;

    [SerializeField]
    private const int MaxStoneDataKind = 5;

    [SerializeField]
    private const int MaxStoneDataLvCount = 10;

    [SerializeField]
    private GameObject RootObject;

    private MelranorStoneChangeInfoDialog _MelranorStoneChangeInfoDialog;

    public const string PREFAB_PATH_MELRANOR_STONE_CHANGE_DIALOG_INFO = "Prefab/MelranorMansion/MelranorStoneChangeInfoDialog";

    [SerializeField]
    public GameObject MelranorMansionGuiWorkshop;

    [SerializeField]
    public GameObject MelranorMansionGuiChangeItem;

    /// <summary>
    /// Set on the first WorkshopStart so the workshop adds its status panel only once.
    /// </summary>
    private bool isDeployWorkshop;

    [SerializeField]
    private GameObject ScrollViewWorkshop;

    [SerializeField]
    private GameObject StoneListPrefab;

    [SerializeField]
    private GameObject Badge1;

    [SerializeField]
    private GameObject Label1;

    [SerializeField]
    private GameObject Badge2;

    [SerializeField]
    private GameObject Label2;

    [SerializeField]
    private GameObject Badge3;

    [SerializeField]
    private GameObject Label3;

    [SerializeField]
    private GameObject Badge4;

    [SerializeField]
    private GameObject Label4;

    [SerializeField]
    private GameObject Badge5;

    [SerializeField]
    private GameObject Label5;

    public const int TabCount = 5;

    [SerializeField]
    private GameObject MakeNowStoneItemIndex;

    /// <summary>
    /// Row objects of the current workshop tab, in master order, so a row's position in the list is
    /// its item index.
    /// </summary>
    private List<GameObject> StoneListList = new List<GameObject>();

    /// <summary>
    /// One-based tab number, which is also the kind index plus one used to read
    /// masterStones[SelectedTabNumber - 1].
    /// </summary>
    [HideInInspector]
    public int SelectedTabNumber = 1;

    /// <summary>
    /// Index into StoneListList of the picked row. It is reused after the list is rebuilt, so rows
    /// must keep the same order.
    /// </summary>
    public int SelectedStoneListIndex;

    [SerializeField]
    private GameObject GreenButton;

    [SerializeField]
    private UILabel CraftNecCoin;

    [SerializeField]
    private GameObject MakeNowStone;

    [SerializeField]
    private GameObject PlusAnimationPrefab;

    [SerializeField]
    private GameObject GreenButtonAnchorObject;

    [SerializeField]
    private GameObject MakeNowStoneObject;

    [SerializeField]
    private GameObject MakeStoneEffectObject;

    [SerializeField]
    private GameObject GoBattleObject;

    [SerializeField]
    private GameObject CircleFrameObject;

    [SerializeField]
    private GameObject GreenButtonObject;

    [SerializeField]
    private GameObject InitialScreenObject;

    /// <summary>
    /// Loads master data only when DebugFlag is set; otherwise it just yields one frame. The inner
    /// coroutine is started but not awaited.
    /// </summary>
    private IEnumerator GetAllMasterData()
    {

        if (DebugFlag)
        {
            StartCoroutine(this.dApiAccess.GetAllMasterData());
        }

        yield return null;
    }

    /// <summary>
    /// Same pattern for player status, called with a fixed argument and started without waiting on
    /// it.
    /// </summary>
    private IEnumerator GetPlayerData()
    {
        if (DebugFlag)
        {
            StartCoroutine(dApiAccess.GetPlayerStatusData(875153552, false));
        }

        yield return null;
    }

    /// <summary>
    /// Builds one card per master trade item, three to a row. The status panel and the cards are
    /// added only on the first call; later calls redraw the stone counts on the existing cards.
    /// </summary>
    public void ChangeItemStart()
    {
        // Card layout: x moves 202 per card from -296, and the row wraps when x passes 108. Trace:
        // -296, -94 and 108 fit, then 310 wraps, so there are three cards per row, and each row
        // sits 356 lower than the last.
        int x = -296;
        int y = 94;

        // The first call builds everything. Later calls take the else branch, refresh the cache
        // and recolour the existing cards.
        if (!isDeployChangeItem)
        {
            AddStatusPanel();
            isDeployChangeItem = true;
        }
        else
        {
            FetchStoneCount();
            NesStoneColorChange();
            return;
        }

		foreach (DinosaurLib.MasterMelranorMansionItem info in DinosaurLib.DApiReceiverData.masterMelranorMansionItems)
        {
            // The card is created at (x, y) and then parented with worldPositionStays false, so
            // those values become its local position inside the scroll view.
            GameObject prefab = (GameObject)Instantiate(ItemPrefab, new Vector3(x, y, 0), Quaternion.identity);
            prefab.transform.SetParent(ScrollView.transform, false);
            MelranorMansionButtonEvent yen = prefab.GetComponent<MelranorMansionButtonEvent>();
            yen.MelranorMantionItemId = info.id;
            yen.itemKind = info.itemKind;
            yen.itemId = info.itemId;
            yen.nesStoneIDs = info.nesStoneIDs;

            // The same master fields go both to the button component and to the CardFlame record
            // that NesStoneColorChange uses for later redraws.
            MelranorMansionManager.CardFlame flame;
            flame = new MelranorMansionManager.CardFlame();
			flame.CardFlameObject = prefab;
            flame.melranorMansionItemsId = info.id;
            flame.itemKind = info.itemKind;
            flame.itemId = info.itemId;
            flame.nesStoneIDs = info.nesStoneIDs;
            CardFlameList.Add(flame);

            //Set item image
            SetItemIcon(prefab, (DinosaurLib.MelranorShopKind)info.itemKind, info.itemId);

            //Set item name
            SetItemName(prefab, (DinosaurLib.MelranorShopKind)info.itemKind, info.itemId);

            // The cache is refreshed before each card so SetStoneInformation compares requirements
            // against current counts.
            FetchStoneCount();

            //Set stone data
            SetStoneInformation(prefab, info.id, (DinosaurLib.MelranorShopKind)info.itemKind, info.itemId, info.nesStoneIDs);

			//Adjust the spacing of items.
            x += 200 + 2;
			// The rack goes 320 below the row's y; for the first row that is 94 - 320 = -226.
			if (x  > 108) {
				GameObject go = (GameObject)Instantiate (RackPrefab, new Vector3 (-400, y - 284 - 36, 0), Quaternion.identity);
				go.transform.SetParent (ScrollView.transform, false);
				x = -296;
				y -= 356;
			}
        }
		// A partly filled last row still gets a rack. A full last row already got one when x
		// wrapped, which left x back at -296.
		if (x != -296) {
			GameObject go = (GameObject)Instantiate (RackPrefab, new Vector3 (-400, y - 284 - 36, 0), Quaternion.identity);
			go.transform.SetParent (ScrollView.transform, false);
		}
    }

    /// <summary>
    /// Picks the atlas and a zero-padded sprite name by item kind. Egg id 7 gives
    /// Icon_Sim_IEO_ItemEgg007 and battle item 7 gives Icon_Sim_IEO_ItemBattle07. An unknown kind
    /// is logged and its sprite is not set.
    /// </summary>
    public GameObject SetItemIcon(GameObject prefab, DinosaurLib.MelranorShopKind itemkind, int itemId)
    {
        //Set item image
        UISprite itemImage = prefab.transform.Find("Item").Find("ItemIcon").GetComponentInChildren<UISprite>();

        switch (itemkind)
        {
            case DinosaurLib.MelranorShopKind.Egg:
            case DinosaurLib.MelranorShopKind.NoChangeEgg:
                itemImage.atlas = MelranorChangeItemTexture;
                itemImage.spriteName = string.Format("Icon_Sim_IEO_ItemEgg{0}", itemId.ToString("000"));
                break;
            case DinosaurLib.MelranorShopKind.BattleItem:
                itemImage.atlas = MelranorChangeItemTexture;
                itemImage.spriteName = string.Format("Icon_Sim_IEO_ItemBattle{0}", itemId.ToString("00"));
                break;
            case DinosaurLib.MelranorShopKind.MapItem:
                itemImage.atlas = MelranorChangeItemTexture;
                itemImage.spriteName = string.Format("Icon_Sim_IEO_ItemTicket{0}", itemId.ToString("00"));
                break;
            default:
                Debug.LogError(string.Format("itemkind ERROR {0}", itemkind));
                break;
        }
        return prefab;
    }

    /// <summary>
    /// Resolves the display name from the master list that matches the kind, and unknown kinds show
    /// a debug text with the kind and id. A lookup that finds nothing gives null, which is written
    /// to the label as is.
    /// </summary>
    public GameObject SetItemName(GameObject prefab, DinosaurLib.MelranorShopKind itemkind, int itemId)
    {
        string itemName;
        switch (itemkind)
        {
            case DinosaurLib.MelranorShopKind.Egg:
            case DinosaurLib.MelranorShopKind.NoChangeEgg:
                itemName = this.FetchEggItemName(itemId);
                break;
            case DinosaurLib.MelranorShopKind.BattleItem:
                itemName = this.FetchBattleItemName(itemId);
                break;
            case DinosaurLib.MelranorShopKind.MapItem:
                itemName = FetchMapItemName(itemId);
                break;
            default:
                itemName = string.Format("itemKind {0} ItemId {1}", itemkind, itemId);
                break;
        }

        UILabel itemLabel = prefab.transform.Find("Label").GetComponentInChildren<UILabel>();
        itemLabel.text = itemName;
        return prefab; 
    }


    /// <summary>
    /// Linear search on the id field; returns null when no entry matches.
    /// </summary>
    public string FetchBattleItemName(int itemId)
    {
		foreach (var entry in DinosaurLib.DApiReceiverData.masterBattleItems)
        {
            if (entry.id == itemId)
            {
                return entry.name;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search over the ticket master list; returns null when no entry matches.
    /// </summary>
    public string FetchMapItemName(int itemId)
    {
		foreach (var entry in DinosaurLib.DApiReceiverData.mastermTicketLists)
        {
            if (entry.id == itemId)
            {
                return entry.name;
            }
        }
        return null;
    }

    /// <summary>
    /// The egg name comes from dinosaurMasters by position, so item id n reads entry n - 1 and ids
    /// must match positions. The listed words are stripped and trailing spaces trimmed. An id of 0
    /// or below gives the localized unknown-item name.
    /// </summary>
    public string FetchEggItemName(int itemId)
    {
        string strTrim = "";
        if (0 < itemId)
        {
            string str = DinosaurLib.DApiReceiverData.dinosaurMasters[itemId - 1].name;

            //"ドラゴン", "モンスター", "Dragon", "Monster"
            str = str.Replace("Dragon", "");
            str = str.Replace("Monster", "");
            str =str.Replace("ドラゴン", "");
            str =str.Replace("モンスター", "");

            strTrim =str.TrimEnd();
        }
        else
        {
            strTrim = Localization.Get("MelranorMansionUnknownItemName");
        }
        return strTrim;
    }

    /// <summary>
    /// Finds the master item and builds one Stone per required stone id, pairing ids and counts by
    /// index, so nesStoneCount must be at least as long as nesStoneIDs. Kind and level come from
    /// scanning masterStones, and an id not found there gives -1 for both. The result is written to
    /// NesStones and also returned. When no master item has the id, it returns null and leaves
    /// NesStones unchanged.
    /// </summary>
    public MelranorMansionManager.Stone[] FetchNesStones(int id)
    {
		foreach (var info in DinosaurLib.DApiReceiverData.masterMelranorMansionItems)
        {
            if (info.id == id)
            {
                int[] nesStoneArray   = info.nesStoneIDs;
                int[] nesStoneCount = info.nesStoneCount;
                NesStones = new MelranorMansionManager.Stone[nesStoneArray.Length];
                for (int i = 0; i < nesStoneArray.Length; i++)
                {
                    // Stone is a struct, but array elements are assigned in place, so these writes
                    // land in NesStones.
                    NesStones[i].masterId   = nesStoneArray[i];
                    NesStones[i].nesStoneKind   = GetStoneKind(nesStoneArray[i]);
                    NesStones[i].nesStoneLevel  = GetStoneLevel(nesStoneArray[i]);
                    NesStones[i].nesStoneCount  = nesStoneCount[i];
                }


                return NesStones;
            }
        }

        return null;
    }

    /// <summary>
    /// Draws the stone area of one card. With required stones, each slot shows the stone sprite and
    /// the needed count, red when the cache holds fewer than needed, and slots past the list are
    /// blanked. Without stones, all four slots are blanked and egg kinds get an info text instead.
    /// </summary>
    public GameObject SetStoneInformation(GameObject prefab, int melranorMansionItemsId, DinosaurLib.MelranorShopKind itemKind, int itemId, int[] nesStoneIDs)
    {


        //Stone required for exchange
        if (nesStoneIDs.Length > 0 && nesStoneIDs[0] != 0)
        {
            FetchNesStones(melranorMansionItemsId);
            // Slot children are found by the names IconStoneN and LabelN, with N counting from 1,
            // in master order.
            for (int StoneCount = 0; StoneCount < NesStoneMax; StoneCount++)
            {
                //Get Prefab Stone Icon. It is the same order as masterdata..
                UISprite stoneImage = prefab.transform.Find(string.Format("IconStone{0}", StoneCount + 1)).GetComponentInChildren<UISprite>();
                stoneImage.atlas = MelranorMantionTexture;
                //Prefab stone count
                UILabel  label      = prefab.transform.Find(string.Format("Label{0}", StoneCount + 1)).GetComponentInChildren<UILabel>();

                if (StoneCount < NesStones.Length)
                {
                    int stoneKind   = NesStones[StoneCount].nesStoneKind;
                    int requiredNum = NesStones[StoneCount].nesStoneCount;
                    int lv          = NesStones[StoneCount].nesStoneLevel;
                    // The level from the master is 1-based; GetUserStoneCount subtracts one to get
                    // the cache index.
                    int stoneNum    = this.GetUserStoneCount(stoneKind, lv);

                    stoneImage.spriteName = string.Format("Icon_Sim_IEO_IconStone{0}", NesStones[StoneCount].masterId);
                    label.text = requiredNum.ToString();
                    // Example: needing 3 and owning 3 gives white; owning 2 gives red.
                    if (requiredNum <= stoneNum)
                    {
                        label.color = Color.white;
                    } else {
                        label.color = Color.red;
                    }
                }
                else
                {
                    stoneImage.spriteName = null;
                    label.text = string.Empty;

                }
            }


            // The info text is cleared first so a card redrawn by NesStoneColorChange drops any
            // earlier text.
            UILabel label5 = prefab.transform.Find("NoStoneInfo").GetComponentInChildren<UILabel>();
            label5.text = string.Empty;
            // For this kind, stones 1 and 2 move to the spots of slots 3 and 4. Their counts are
            // tinted (1, 216/255, 0), as is the info label, which shows the coming-soon text.
            if (itemKind ==  DinosaurLib.MelranorShopKind.NoChangeEgg)
            {
                label5 = prefab.transform.Find("NoStoneInfo").GetComponentInChildren<UILabel>();
                label5.text = Localization.Get("MelranorMansionDragonCommingSoonPublic");
                var iconStone3 = prefab.transform.Find(string.Format("IconStone{0}", 3));
                var iconStone1 = prefab.transform.Find(string.Format("IconStone{0}", 1));
                iconStone1.localPosition = iconStone3.localPosition;

                iconStone3 = prefab.transform.Find(string.Format("IconStone{0}", 4));
                iconStone1 = prefab.transform.Find(string.Format("IconStone{0}", 2));
                iconStone1.localPosition = iconStone3.localPosition;

                var label1 = prefab.transform.Find(string.Format("Label{0}", 1)).GetComponentInChildren<UILabel>();
                label1.color = label5.color = new Color(1.0f, 216.0f/255.0f, 0.0f, 1.0f);
     
                var label1_iconStone3 = prefab.transform.Find(string.Format("Label{0}", 3));
                label1.gameObject.transform.localPosition = label1_iconStone3.transform.localPosition;

                var label2 = prefab.transform.Find(string.Format("Label{0}", 2)).GetComponentInChildren<UILabel>();
                label2.color = label5.color = new Color(1.0f, 216.0f/255.0f, 0.0f, 1.0f);

                
                var label2_iconStone4 = prefab.transform.Find(string.Format("Label{0}", 4));
                label2.gameObject.transform.localPosition = label2_iconStone4.transform.localPosition;


            }
        }
        else
        {
            for (int StoneCount = 0; StoneCount < NesStoneMax; StoneCount++)
            {

                UISprite stoneImage = prefab.transform.Find(string.Format("IconStone{0}", StoneCount + 1)).GetComponentInChildren<UISprite>();
                stoneImage.atlas = MelranorMantionTexture;
                UILabel label = prefab.transform.Find(string.Format("Label{0}", StoneCount + 1)).GetComponentInChildren<UILabel>();
                stoneImage.spriteName = null;
                label.text = string.Empty;
            }

            // Only egg kinds get an info text here; other kinds keep whatever NoStoneInfo held. An
            // item id above 0 shows the coming-soon text, otherwise the egg change button text.
            if (itemKind == DinosaurLib.MelranorShopKind.Egg || itemKind == DinosaurLib.MelranorShopKind.NoChangeEgg)
            {
                UILabel label5 = prefab.transform.Find("NoStoneInfo").GetComponentInChildren<UILabel>();
                if (0 < itemId ) {
                    label5.text = Localization.Get("MelranorMansionDragonCommingSoonPublic");
                } else {
                    label5.text = Localization.Get("MelranorMansionEggChangeButton");
                }
            }
        }

        return prefab;
    }

    /// <summary>
    /// Copies player stone counts into the cache for levels 1 to 6 of each kind, using info.kind as
    /// the row. It is called before the cache is read and again after every stone change.
    /// </summary>
    public int[, ] FetchStoneCount()
    {
        DinosaurLib.StoneData[] stoneData = DinosaurLib.DApiReceiverData.playerData.stoneData;

		foreach (var info in stoneData)
        {
            for (int i = 0; i < MelranorMansionManager.StoneLvMax; i++)
            {
                this.UserStoneCount[info.kind, i] = info.stoneDetail[i].count;
            }
        }
        return this.UserStoneCount;
    }

    /// <summary>
    /// Reverse of FetchStoneCount: writes the cache back into the player data for every detail
    /// entry, so each entry's detail count must fit the cache's second dimension of 10.
    /// </summary>
    public void SetStoneCount()
    {
        DinosaurLib.StoneData[] stoneData = DinosaurLib.DApiReceiverData.playerData.stoneData;

		foreach (var info in stoneData)
        {
            for (int i = 0; i < info.stoneDetail.Length; i++)
            {
                info.stoneDetail[i].count = this.UserStoneCount[info.kind, i];
            }
        }
    }

    /// <summary>
    /// Opens the confirmation dialog for a tapped card; nothing is spent here. Items with stones
    /// and kind 1 or 4 use the egg dialog, other kinds with stones use the stone dialog, and items
    /// without stones always use the egg dialog.
    /// </summary>
    public void ExchangeItem(int melranorMantionItemId, int itemKind, int itemId, int[] nesStoneIDs)
    {
        UnityEngine.Debug.Log(String.Format("public void ExchangeItem(int melranorMantionItemId) [{0}]", melranorMantionItemId));

        //Stone is required.
        if (0 < nesStoneIDs.Length && nesStoneIDs[0] != 0)
        {
            if (itemKind == 1 || itemKind == 4)
            {
                MakeMelranorEggChangeInfoDialog(melranorMantionItemId);
            }
            else
            {
                this.MakeMelranorStoneChangeInfoDialog(melranorMantionItemId);
            }
        }
        else
        {
            //Only egg exchange.
            MakeMelranorEggChangeInfoDialog(melranorMantionItemId);
        }
    }


    /// <summary>
    /// The level is 1-based and defaults to 1, so level 1 reads cache column 0. A level of 0 or
    /// below, such as the -1 returned for an unknown stone, throws.
    /// </summary>
    public int GetUserStoneCount(int kind, int level=1)
    {
        return this.UserStoneCount[kind, level-1];
    }

    /// <summary>
    /// Returns the stone id list of a master item, or null when no item has that id.
    /// </summary>
    public int[] GetStoneIDFromalanMantionItemId(int melranorMantionItemId)
    {
		foreach (var info in DinosaurLib.DApiReceiverData.masterMelranorMansionItems)
        {
            if (info.id == melranorMantionItemId)
            {
                return info.nesStoneIDs;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the kind of the stone group whose items list contains stoneId, or -1 when none does.
    /// </summary>
    private int  GetStoneKind(int stoneId)
    {
		foreach (var info in DinosaurLib.DApiReceiverData.masterStones)
        {
            for (int i = 0; i< info.items.Length; i++)
            {
                if(info.items[i].id == stoneId)
                {
                    return info.kind;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Same search as GetStoneKind, returning the matching item's level, or -1 when none matches.
    /// </summary>
    private int GetStoneLevel(int stoneId)
    {
		foreach (var info in DinosaurLib.DApiReceiverData.masterStones)
        {
			for (int i = 0; i< info.items.Length; i++)
            {
                if(info.items[i].id == stoneId)
                {
                    return info.items[i].level;
                }
            }
        }

        return -1;
    }

    public void PrintHeader()
    {
    }

    /// <summary>
    /// Loads the shared status panel under the StatusBar/StatusBg object and resets its local
    /// transform. It registers CallBackMelranorMansion so that a sort value picked on the panel
    /// opens the shop.
    /// </summary>
    private void AddStatusPanel()
    {
        GameObject statusBg       = GameObject.Find("StatusBar/StatusBg");
        UnityEngine.Object obj    =  UnityEngine.Resources.Load("Prefab/Common/StatusPanel");
        GameObject statusprefab   = UnityEngine.Object.Instantiate(obj) as GameObject;
        statusprefab.transform.parent        = statusBg.transform;
        statusprefab.transform.localPosition = new Vector3(0, 0, 0);
        statusprefab.transform.localRotation = Quaternion.identity;
        statusprefab.transform.localScale    = new Vector3(1, 1, 1);

        StatusPanel ESP = statusprefab.GetComponent<StatusPanel>();
        ESP.Initalize(null, CallBackMelranorMansion);

    }

    private void CallBackMelranorMansion(SortUI.VALUE_ATTRIBUTE sort)
    {
        StartCoroutine(MakeShopPage(sort));
    }

    /// <summary>
    /// Shows the loading screen first, then builds the shop page on that sort value, destroys this
    /// screen's parent object and unloads assets. Object.Destroy takes effect at frame end, so the
    /// wait lets the old objects go before UnloadUnusedAssets frees what only they used.
    /// </summary>
    public IEnumerator MakeShopPage(SortUI.VALUE_ATTRIBUTE sort)
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading());

        UnityEngine.Object ShopPrefab = UnityEngine.Resources.Load("Prefab/Shop/Shop");
        GameObject go = UnityEngine.Object.Instantiate(ShopPrefab) as GameObject;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        go.GetComponent<ShopGUI>().Init(CategoryTab.TAB.VALUES, sort, MainGUI.GetMainGUI().gameObject.transform.root.gameObject, false);
        UnityEngine.Object.Destroy(this.gameObject.transform.parent.gameObject);
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
        
    }

    /// <summary>
    /// Builds the stone exchange dialog under RootObject, fills its four stone slots, then hands it
    /// the item id and this object.
    /// </summary>
    private void MakeMelranorStoneChangeInfoDialog(int id)
    {
        UnityEngine.Object obj = UnityEngine.Resources.Load(PREFAB_PATH_MELRANOR_STONE_CHANGE_DIALOG_INFO);
        GameObject dialog = UnityEngine.Object.Instantiate(obj) as GameObject;
        dialog.transform.SetParent(RootObject.transform, false);
        dialog.transform.localPosition = new Vector3(0, 0, 0);
        dialog.transform.localRotation = Quaternion.identity;
        UIPanel panel = dialog.GetComponent<UIPanel>();

        SetStoneInformationDialog(dialog, id);
        
        dialog.GetComponent<MelranorStoneChangeInfoDialog>().Init(id, this.gameObject);
    }

    /// <summary>
    /// Builds the egg dialog under RootObject; the dialog receives this object and the item id.
    /// </summary>
    private void MakeMelranorEggChangeInfoDialog(int melranorMansionItemId)
    {
        UnityEngine.Object obj = UnityEngine.Resources.Load("Prefab/MelranorMansion/MelranorEggChangeInfoDialog");
        GameObject dialog = UnityEngine.Object.Instantiate(obj) as GameObject;
        dialog.transform.SetParent(RootObject.transform, false);
        dialog.transform.localPosition = new Vector3(0, 0, 0);
        dialog.transform.localRotation = Quaternion.identity;

        dialog.GetComponent<MelranorEggChangeInfoDialog>().Init(this.gameObject, melranorMansionItemId);

    }

    /// <summary>
    /// Dialog version of the card's slot drawing. It refreshes NesStones and the cache, then sets
    /// the sprite, the needed count and a red or white colour for each slot. Slots past the
    /// required list also hide their frame sprite. Slot children are found under Anchor/bg/addInfo.
    /// </summary>
    public GameObject SetStoneInformationDialog(GameObject prefab, int melranorMansionItemsId)
    {
        FetchNesStones  (melranorMansionItemsId);
        FetchStoneCount ();
        for (int count = 0; count < NesStoneMax; count++)
        {
            //Get Prefab Stone Icon. It is the same order as masterdata..
            UISprite stoneImage = prefab.transform.Find(string.Format("Anchor/bg/addInfo/IconStone{0}", count + 1)).GetComponentInChildren<UISprite>();
            stoneImage.atlas = MelranorMantionTexture;
            // Prefab stone count
            UILabel  label      = prefab.transform.Find(string.Format("Anchor/bg/addInfo/Label{0}", count + 1)).GetComponentInChildren<UILabel>();
            //Prefab frame
            UISprite frameImage = prefab.transform.Find(string.Format("Anchor/bg/addInfo/Frame{0}", count + 1)).GetComponentInChildren<UISprite>();
            
            if (count < NesStones.Length)
            {
                int stoneKind   = NesStones[count].nesStoneKind;
                int requiredNum = NesStones[count].nesStoneCount;
                int lv          = NesStones[count].nesStoneLevel;
                int stoneNum    = this.GetUserStoneCount(stoneKind, lv);
                
                int stoneId      = NesStones[count].masterId;

                stoneImage.spriteName = string.Format("Icon_Sim_IEO_IconStone{0}", stoneId);
                label.text = requiredNum.ToString();
                if (requiredNum <= stoneNum)
                {
                    label.color = Color.white;
                } else {
                    label.color = Color.red;
                }
            }
            else
            {
                stoneImage.spriteName = null;
                label.text = String.Empty;
                frameImage.spriteName = null;
            }
        }

        return prefab;
    }

    /// <summary>
    /// Performs an exchange if the cache shows enough stones. Kind 1 only spends the stones, and
    /// EggExchangeClose places the egg. Other kinds stop if ticket storage is full; otherwise they
    /// play a sound, spend the stones, add the item and redraw the cards. Returns true only when
    /// stones were spent.
    /// </summary>
    public bool Buy(int melranorMantionItemId)
    {
        bool Flag = false;
        if (IsBuy(melranorMantionItemId))
        {
            //It would not be EGG
            if (GetItemKind(melranorMantionItemId) != 1)
            {
                if (!IsTicketMax(melranorMantionItemId))
                {
                    CriAtomExPlayback playBack = SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET);
                    DecreaseStone(melranorMantionItemId);
                    AddItem(melranorMantionItemId);
                    NesStoneColorChange();
                    PrintHeader();
                    Flag = true;
                }
            }
            else
            {
                DecreaseStone(melranorMantionItemId);
                Flag =true;
            }
        }
        return Flag;
    }

    /// <summary>
    /// Only kind 3 can be full. The limit row is picked by player level, so level n reads entry n -
    /// 1. When the held tickets reach the limit, for example 20 held against a limit of 20, an
    /// alert opens and true is returned. A null ticket list counts as not full.
    /// </summary>
    private bool IsTicketMax(int melranorMantionItemId)
    {
        bool ans = false;
        if (GetItemKind(melranorMantionItemId) == 3)
        {
            DinosaurLib.MasterPlayerLevelLimit pReferrmLv = DinosaurLib.DApiReceiverData.masterPlayerLevelLimitLists[CalcPlayerLv.CalcLv() - 1];
            if (DinosaurLib.DApiReceiverData.playerData.havingStorageTickets != null)
            {
                if ( DinosaurLib.DApiReceiverData.playerData.havingStorageTickets.Count >= pReferrmLv.ticketStorageLimit)
                {
                    CreateShortageDialog();
                    ans = true;
                }
            }
        }

        return ans;

    }

    /// <summary>
    /// Alert with a single OK button, parented through SetDialogPostion and drawn from render queue
    /// 4500.
    /// </summary>
    private void CreateShortageDialog()
    {
        GameObject dialog = (GameObject)Instantiate((GameObject)Resources.Load("Prefab/AlertDialog/AlertBt1Dialog"));
        SetDialogPostion (dialog);
        dialog.GetComponent<AlertBt1Dialog>().Initalize(  Dialog.ICON_TYPE.Exclamation
                                                        , Localization.Get("TicketStorageShortageTitle")
                                                        , Localization.Get("TicketStorageShortageText")
                                                        , Dialog.Page_Kind.MELRANOR_MANSION
                                                        ,null
                                                        , true
                                                        , "OK" );

        dialog.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
        dialog.GetComponent<UIPanel>().startingRenderQueue = 4500;
    }

    /// <summary>
    /// True when every required stone, up to four, is owned in at least the needed count; an item
    /// without required stones gives true. The loop reads the NesStones field filled by the call,
    /// not the returned array.
    /// </summary>
    public bool IsBuy(int melranorMansionItemId)
    {

        Stone[] ListOfStones = this.FetchNesStones(melranorMansionItemId);

        // The loop runs to the slot limit and skips indexes past the list, so stones beyond the
        // fourth are not checked.
        for (int i = 0; i < NesStoneMax; i++)
        {
            if (i < NesStones.Length)
            {
                int stoneKind   = NesStones[i].nesStoneKind;
                int requiredNum = NesStones[i].nesStoneCount;
                int lv          = NesStones[i].nesStoneLevel;

                //Get stone count from user stone count list.
                int stoneNum    = this.GetUserStoneCount(stoneKind, lv);
                if (requiredNum <= stoneNum)
                {
                    continue;
                }
                return false;
            }
        }
        return true;
    }

    private void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward)
    {
        GameObject dialog = (GameObject)Instantiate((GameObject)Resources.Load("Prefab/AlertDialog/AlertBt1Dialog"));
        SetDialogPostion(dialog);

        dialog.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.Explicit;
        dialog.GetComponent<UIPanel>().startingRenderQueue = 4500;
        dialog.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.SHOP, null, true, "OK");
    }

    /// <summary>
    /// Subtracts each required count from the owned count of that kind and level. It writes to the
    /// player data and refreshes the cache after each stone. Example: owning 7 and needing 3 writes
    /// 4. Buy calls IsBuy first, which keeps the results at zero or above.
    /// </summary>
    private void DecreaseStone( int melranorMantionItemId)
    {
        Stone[]  ListOfStones = this.FetchNesStones(melranorMantionItemId);

        
        for (int lp = 0; lp < ListOfStones.Length; lp++)
        {
            int  stoneKind   = NesStones[lp].nesStoneKind;
            int  requiredNum = NesStones[lp].nesStoneCount;
            int  lv          = NesStones[lp].nesStoneLevel;

            //Get stone count from user stone count list.
            int  stoneNum    = this.GetUserStoneCount(stoneKind, lv);
            int  feces       = stoneNum - requiredNum;
            // SetUserStoneCount takes a 0-based level, hence lv - 1.
            SetUserStoneCount(stoneKind, lv-1, feces);
            FetchStoneCount();
            PrintHeader();
        }
    }

    /// <summary>
    /// Writes the count into every stone entry whose kind matches; the level is a 0-based detail
    /// index.
    /// </summary>
    private void SetUserStoneCount(int kind, int level, int count)
    {
        DinosaurLib.StoneData[] stoneData = DinosaurLib.DApiReceiverData.playerData.stoneData;
		for (int i = 0; i < stoneData.Length; i++)
        {
            if (stoneData[i].kind == kind)
            {
                DinosaurLib.DApiReceiverData.playerData.stoneData[i].stoneDetail[level].count = count;
            }
        }
    }

    /// <summary>
    /// Rebuilds each card's stone area from the current cache so the colours follow the new counts.
    /// </summary>
    private void NesStoneColorChange()
    {
		foreach (MelranorMansionManager.CardFlame info in CardFlameList)
        {
            SetStoneInformation(info.CardFlameObject, info.melranorMansionItemsId, (DinosaurLib.MelranorShopKind)info.itemKind, info.itemId, info.nesStoneIDs);
        }
    }

    #region ItemAdding
    /// <summary>
    /// Adds the bought item to the player by kind: 1 adds nothing here, 2 adds a battle item and 3
    /// a map ticket. Any other kind is only logged.
    /// </summary>
    private void AddItem(int melranorMantionItemId)
    {
        int itemKind = GetItemKind(melranorMantionItemId);
        int itemId   = GetItemId(melranorMantionItemId);

        switch (itemKind) {
        case 1:
            break;
        case 2:
            this.AddBattleItem(itemId);
            break;
        case 3:
            this.AddMapItem(itemId);
            break;
        default:
            Debug.Log("ERROR : \tprivate void AddItem(int melranorMantionItemId)");
            break;
        }
    }

    /// <summary>
    /// Increments the first held entry with that id; with no such entry, nothing is added. The
    /// analytics lookup reads masterBattleItems by position itemId - 1, while FetchBattleItemName
    /// searches by id. The event label reads (ID:n) followed by the name.
    /// </summary>
    private void AddBattleItem(int itemId)
    {
		for (int lp=0; lp < DinosaurLib.DApiReceiverData.playerData.itemData.having.Length; lp++) {
			DinosaurLib.HavingItem item = DinosaurLib.DApiReceiverData.playerData.itemData.having[lp];
			if (item.id == itemId) {
				DinosaurLib.DApiReceiverData.playerData.itemData.having [lp].value = item.value + 1;
				break;
			}

		}
        //TapJoy
        int    itemKey4Tapjoy = DinosaurLib.DApiReceiverData.masterBattleItems[itemId-1].id;
        string itemName4Tapjoy = DinosaurLib.DApiReceiverData.masterBattleItems[itemId-1].name;
        TapjoyUnity.Tapjoy.TrackEvent("MelranorMansion", "BattleItem", String.Format("(ID:{1}){0}", itemName4Tapjoy, itemKey4Tapjoy), null, 0);

    }

    /// <summary>
    /// The ticket is added through TicketUtil, and the analytics lookup reads the ticket master at
    /// position masterId - 1.
    /// </summary>
    private void AddMapItem(int masterId)
    {
        TicketUtil.addTicket(masterId);
        //TapJoy
        int    itemKey4Tapjoy = DinosaurLib.DApiReceiverData.mastermTicketLists[masterId-1].id;
        string itemName4Tapjoy = DinosaurLib.DApiReceiverData.mastermTicketLists[masterId-1].name;
        TapjoyUnity.Tapjoy.TrackEvent("MelranorMansion", "MapItem", String.Format("(ID:{1}){0}", itemName4Tapjoy, itemKey4Tapjoy), null, 0);

    }

    /// <summary>
    /// Linear search that logs and returns -1 when no master item matches. Callers compare the
    /// result with fixed kinds, so -1 matches none of them.
    /// </summary>
    private int GetItemKind(int melranorMantionItemId)
    {
		foreach (var info in DinosaurLib.DApiReceiverData.masterMelranorMansionItems)
        {
            if (info.id == melranorMantionItemId)
            {
                return info.itemKind;
            }
        }

        UnityEngine.Debug.Log("ERROR : private int GetItemKind(int melranorMantionItemId)");
        return -1;
    }

    private int GetItemId(int melranorMantionItemId)
    {
		foreach (var info in DinosaurLib.DApiReceiverData.masterMelranorMansionItems)
        {
            if (info.id == melranorMantionItemId)
            {
                return info.itemId;
            }
        }

        UnityEngine.Debug.Log("ERROR : private int GetItemId(int melranorMantionItemId)");
        return -1;
    }

    #endregion ItemAdding

    /// <summary>
    /// Parents a dialog under RootObject and resets its local scale, rotation and position.
    /// </summary>
    public void SetDialogPostion(GameObject setObject)
    {
        setObject.transform.parent = RootObject.transform;
        setObject.transform.localScale = new Vector3(1, 1, 1);
        setObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
        setObject.transform.localPosition = new Vector3(0, 0, 0);
    }

    #region UIRelated
    /// <summary>
    /// Shows the workshop panel, hides the exchange panel, starts the workshop, then requests the
    /// placement for this view.
    /// </summary>
    public void ChangeToWorkshop()
    {
        MelranorMansionGuiWorkshop.SetActive(true);
        MelranorMansionGuiChangeItem.SetActive(false);
        WorkshopStart();

        // Start measurement of screen view time
        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MelranorStoneCraftInfo);
    }

    /// <summary>
    /// Shows the exchange panel, hides the workshop, builds or refreshes the cards, then requests
    /// the placement for this view.
    /// </summary>
    public void ChangeToChangeItem()
    {
        MelranorMansionGuiWorkshop.SetActive(false);
        MelranorMansionGuiChangeItem.SetActive(true);
        ChangeItemStart();

        // Start measurement of screen view time
        TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MelranorStoneChangeInfo);
    }

    /// <summary>
    /// Adds the status panel once and clears the current stone, the coin label and the green
    /// button. The rows for the tab are built one frame later in IEnumSetStoneListObject.
    /// </summary>
    private void WorkshopStart()
    {
        CheckStoneData();
        if (!isDeployWorkshop)
        {
            AddStatusPanel();
            isDeployWorkshop = true;
        }

        MakeNowStone.GetComponent<MelranorMansionMakeNowStoneController>().StoneNumber = 0;
        this.GreenButton.GetComponent<MelranorMansionGreenButtonController>().ChangeDisabled();
        this.CraftNecCoin.text = "0";

        StartCoroutine(this.IEnumSetStoneListObject());
    }

    /// <summary>
    /// After one frame, builds the rows for the current tab, then the tab badges, then shows the
    /// initial panel.
    /// </summary>
    private IEnumerator IEnumSetStoneListObject()
    {
        yield return null;

        this.SetStoneListObject(true);
        this.SetTabBadge();

        this.WorkshopInitialScreen();
    }

    private void CheckStoneData()
    {
		
		foreach (var info in DinosaurLib.DApiReceiverData.masterStones )
        {
            int kind = info.kind;
			foreach (var info2 in info.items)
            {
                int id = info2.id;
            }
        }
    }

    /// <summary>
    /// Tab buttons call this with 1 to 5. It clears the stone selection and the button state, then
    /// rebuilds the rows for the new tab and shows the initial panel.
    /// </summary>
    public void SelectedTab(int number)
    {
        CriAtomExPlayback playBack = SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
        SelectedTabNumber = number;
        MakeNowStone.GetComponent<MelranorMansionMakeNowStoneController>().StoneNumber = 0;
        this.ResetSelectedStoneList();
        this.GreenButton.GetComponent<MelranorMansionGreenButtonController>().ChangeDisabled();
        this.CraftNecCoin.text = "0";
        DeleteStoneObject();
        this.SetStoneListObject(true);

        this.WorkshopInitialScreen();
    }

    /// <summary>
    /// Destroys the current rows and makes one per master stone item of the selected tab. The top
    /// row is at y 8 and each next row 110 lower (8, -102, -212). The index passed to each row is
    /// its item index, and reset moves the scroll view back to the start.
    /// </summary>
    public void SetStoneListObject(bool reset = false)
    {
        int y = 8;
        DeleteStoneObject();
        StoneListList.Clear();
        for (int i = 0; i < DinosaurLib.DApiReceiverData.masterStones[SelectedTabNumber - 1].items.Length; i++) {

            GameObject go = (GameObject)Instantiate(StoneListPrefab, new Vector3(0, y, 0), Quaternion.identity);
            go.transform.SetParent(ScrollViewWorkshop.transform, false);
            go.GetComponentInChildren<MelranorMansionStoneListController>().Initialize(DinosaurLib.DApiReceiverData.masterStones[SelectedTabNumber - 1], i);
            StoneListList.Add(go);


			y = y - 110;
            
        }
        if (reset)
        {
            ScrollViewWorkshop.GetComponentInChildren<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// Destroy takes effect at frame end, but the list is emptied at once so no later call reaches
    /// the old rows.
    /// </summary>
    public void DeleteStoneObject()
    {
        foreach(GameObject obj in StoneListList)
        {
            UnityEngine.Object.Destroy(obj);
        }
        StoneListList.Clear();
    }

    /// <summary>
    /// Once some entry has the kind, returns the count at detail index level of stoneData, read by
    /// position kind; the level here is 0-based. Logs and returns -1 when no entry matches.
    /// </summary>
    public int GetUserStoneCount_workshop(int kind, int level)
    {
		foreach (var info in DinosaurLib.DApiReceiverData.playerData.stoneData)
        {
            if (info.kind == kind)
            {
                return DinosaurLib.DApiReceiverData.playerData.stoneData[kind].stoneDetail[level].count;
            }
        }

        UnityEngine.Debug.Log("ERROR : public int GetUserStoneCount_workshop(int kind, int level)");
        return -1;
    }

    /// <summary>
    /// Returns the master stone items for a kind, or null after a log line when no kind matches.
    /// </summary>
    public DinosaurLib.MasterStoneDetail[] GetMasterStoneDetail_workshop(int kind)
    {
		foreach (var info in DinosaurLib.DApiReceiverData.masterStones)
        {
            if (info.kind == kind)
            {
                return info.items;
            }
        }

        UnityEngine.Debug.Log("public MasterStoneDetail[] GetMasterStoneDetailStoneCount_workshop(int kind)");
        return null;
    }

    /// <summary>
    /// Reads necCount at index level + 1 of that kind's items; a null list from the lookup throws.
    /// </summary>
    public int GetNesStoneCount_workshop(int kind, int level)
    {
        DinosaurLib.MasterStoneDetail[] info = this.GetMasterStoneDetail_workshop(kind);
        return info[level+1].necCount;
    }

    //creatable check
    private int GetCreateStoneCount(int kindIndex)
    {
        // Counts the levels 2 to 6 of this kind that can be made now. Level i needs the stones of
        // level i - 1, at detail index i - 2, to reach the necCount of master item i - 1. Example:
        // 10 level-1 stones against a level-2 cost of 5 adds one. kindIndex indexes stoneData and
        // masterStones by position, so both must list kinds in the same order.
        int count = 0;

        for (int i = 2; i <= 6; i++)
        {
            int num = DinosaurLib.DApiReceiverData.playerData.stoneData[kindIndex].stoneDetail[i - 1 - 1].count;
            int nec = DinosaurLib.DApiReceiverData.masterStones[kindIndex].items[i - 1].necCount;

            if ((num >= nec) && (i >= 2))
            {
                count++;
            }
        }
        return count;

    }

    /// <summary>
    /// Badges 1 to 5 follow the tabs. Each badge shows the craftable count from
    /// GetCreateStoneCount, or is cleared when that count is 0.
    /// </summary>
    private void SetTabBadge()
    {
        for (int i = 0; i < TabCount; i++)
        {
            int count = GetCreateStoneCount(i);
            
            if (count > 0)
            {
                SetTabBadge(i + 1, count);
            }
            else
            {
                DeleteTagBadge(i + 1);
            }
        }
    }

    /// <summary>
    /// Badge n maps to the fields BadgeN and LabelN; numbers outside 1 to 5 are only logged.
    /// </summary>
    private void SetTabBadge(int badgeNumber, int count)
    {
        switch (badgeNumber)
        {
            case 1:
                Badge1.GetComponent<UISprite>().spriteName = "Icon_Sim_IEO_BadgeRed";
                Label1.GetComponent<UILabel>().text = count.ToString();
                break;

            case 2:
                Badge2.GetComponent<UISprite>().spriteName = "Icon_Sim_IEO_BadgeRed";
                Label2.GetComponent<UILabel>().text = count.ToString();
                break;

            case 3:
                Badge3.GetComponent<UISprite>().spriteName = "Icon_Sim_IEO_BadgeRed";
                Label3.GetComponent<UILabel>().text = count.ToString();
                break;

            case 4:
                Badge4.GetComponent<UISprite>().spriteName = "Icon_Sim_IEO_BadgeRed";
                Label4.GetComponent<UILabel>().text = count.ToString();
                break;

            case 5:
                Badge5.GetComponent<UISprite>().spriteName = "Icon_Sim_IEO_BadgeRed";
                Label5.GetComponent<UILabel>().text = count.ToString();
                break;

            default:
                UnityEngine.Debug.Log("private void SetTabBadge(int badgeNumber, int count)");
                break;
        }
    }

    /// <summary>
    /// Clears the badge sprite and count for tab n; numbers outside 1 to 5 are only logged.
    /// </summary>
    private void DeleteTagBadge(int badgeNumber)
    {
        switch (badgeNumber)
        {
            case 1:
                Badge1.GetComponent<UISprite>().spriteName = null;
                Label1.GetComponent<UILabel>().text = string.Empty;
                break;

            case 2:
                Badge2.GetComponent<UISprite>().spriteName = null;
                Label2.GetComponent<UILabel>().text = string.Empty;
                break;

            case 3:
                Badge3.GetComponent<UISprite>().spriteName = null;
                Label3.GetComponent<UILabel>().text = string.Empty;
                break;

            case 4:
                Badge4.GetComponent<UISprite>().spriteName = null;
                Label4.GetComponent<UILabel>().text = string.Empty;
                break;

            case 5:
                Badge5.GetComponent<UISprite>().spriteName = null;
                Label5.GetComponent<UILabel>().text = string.Empty;
                break;

            default:
                UnityEngine.Debug.Log("private void DeleteTagBadge(int badgeNumber)");
                break;
        }
    }

    //kindIndex = 0 ~ 4, itemIndex = 0 ~ 5
    public void SetSelectedStoneListIndex(int kindIndex, int itemIndex)
    {
        //reset
        this.ResetSelectedStoneList();
        // The rows are rebuilt before the pick, so the selected flag is set on the new object at
        // itemIndex.
        DeleteStoneObject();
        SetStoneListObject(false);
        StoneListList[itemIndex].GetComponentInChildren<MelranorMansionStoneListController>().IsSelected = true;
 
        StoneListList[itemIndex].GetComponentInChildren<MelranorMansionStoneListController>().ChangeStoneListBase();
        CriAtomExPlayback playBack = SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
        SelectedStoneListIndex = itemIndex;
        // Uses the same numbering as PlusAnimation's sprites: kind + 1 + 5 × level index. Example:
        // kind 2 and item 3 give 3 + 15 = 18.
        this.MakeNowStoneItemIndex.GetComponent<MelranorMansionMakeNowStoneController>().StoneNumber = kindIndex + 1 + 5 * itemIndex;
        this.MakeNowStoneItemIndex.GetComponent<MelranorMansionMakeNowStoneController>().ItemIndex = itemIndex;
        this.HideInitialScreen();
        this.ChangeGreenButtonStatus();

        // The first row shows the go-to panel for that kind, 1 to 5, instead of the craft
        // controls.
        if (itemIndex == 0)
        {
            HideGreenButton(kindIndex + 1);
        }
        else
        {
            DisplayGreenButton();
        }
    }

    public void ResetSelectedStoneList()
    {
        foreach (GameObject stone in StoneListList)
        {
            stone.GetComponentInChildren<MelranorMansionStoneListController>().IsSelected = false;
        }
    }

    /// <summary>
    /// Always shows the row's coin cost. The button is enabled only for the selected row when
    /// IsGeneration is set and its level is 2 or more.
    /// </summary>
    public void ChangeGreenButtonStatus()
    {
        MelranorMansionStoneListController controller = StoneListList[SelectedStoneListIndex].GetComponentInChildren<MelranorMansionStoneListController>();
        bool gen = controller.IsGeneration;
        bool sel = controller.IsSelected;
        int level = controller.Level;
        int coin = controller.NecCoinValue;
        long myCoin = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;

        CraftNecCoin.text = coin.ToString();
        if (sel && gen && (level >= 2))
        {
            GreenButton.GetComponent<MelranorMansionGreenButtonController>().ChangeEnabled();
        }
        else
        {
            GreenButton.GetComponent<MelranorMansionGreenButtonController>().ChangeDisabled();
        }
    }

    /// <summary>
    /// Crafts one stone for the selected row after the same checks as the button, plus enough
    /// coins. Owned stones are not counted here; that check rests on the row's IsGeneration.
    /// </summary>
    public void Craft()
    {
        MelranorMansionStoneListController controller = StoneListList[SelectedStoneListIndex].GetComponentInChildren<MelranorMansionStoneListController>();
        int kindNumber = controller.KindIndex;
        int level = controller.Level;
        int count = controller.NecCount;
        int coin = controller.NecCoinValue;
        bool gen = controller.IsGeneration;
        bool sel = controller.IsSelected;
        long myCoin = DinosaurLib.DApiReceiverData.playerData.statusInfo.coins;

        if (sel && gen && (level >= 2))
        {
            if (myCoin >= coin)
            {
                //Counts of stone and coin post data.
                DinosaurLib.DApiReceiverData.playerData.stoneData[kindNumber].stoneDetail[level - 1 - 1].count -= count;
                DinosaurLib.DApiReceiverData.playerData.stoneData[kindNumber].stoneDetail[level - 1].count += 1;
                DinosaurLib.DApiReceiverData.playerData.statusInfo.coins -= coin;

                //Creating succeeded.
                CriAtomExPlayback playBack = SoundManager.PlaySE(SoundManager.SE_TYPE.BATTLE_EGG_GET);

                //Update screen
                PlusAnimation(kindNumber, level);
                // Rows are rebuilt so the counts redraw. The row at SelectedStoneListIndex is then
                // marked selected again, because ResetSelectedStoneList clears every row.
                DeleteStoneObject();
                SetStoneListObject();
                ResetSelectedStoneList();
                SetTabBadge();
                controller = StoneListList[SelectedStoneListIndex].GetComponentInChildren<MelranorMansionStoneListController>();
                controller.IsSelected = true;
                StoneListList[SelectedStoneListIndex].GetComponentInChildren<MelranorMansionStoneListController>().ChangeStoneListBase();
                ChangeGreenButtonStatus();
                
                // Master item index level - 1 is the crafted stone's entry.
                int    itemKey4Tapjoy = DinosaurLib.DApiReceiverData.masterStones[kindNumber].items[level-1].id;
                string itemName4Tapjoy = DinosaurLib.DApiReceiverData.masterStones[kindNumber].items[level-1].name;
                TapjoyUnity.Tapjoy.TrackEvent("MelranorMansion", "StoneCreate", String.Format("(ID:{1}){0}", itemName4Tapjoy, itemKey4Tapjoy), null, 1);
            }
            else
            {
                CreateShortageDialog(ShortageDialog.Value.coin, coin, Dialog.Page_Kind.MELRANOR_MANSION);
            }
        }
    }

    /// <summary>
    /// Coin shortage dialog, parented to this object rather than RootObject and drawn from render
    /// queue 4500.
    /// </summary>
    private void CreateShortageDialog(ShortageDialog.Value type, int necCoinValue, Dialog.Page_Kind kind)
    {
        GameObject dialog = (GameObject)Instantiate((GameObject)Resources.Load("Prefab/AlertDialog/ShortageDialog"));
        dialog.transform.parent = this.gameObject.transform;
        dialog.transform.localScale = new Vector3(1, 1, 1);
        dialog.transform.localRotation = new Quaternion(0, 0, 0, 0);
        dialog.GetComponent<ShortageDialog>().Initalize(type, necCoinValue, this.gameObject, kind, null);
        dialog.GetComponent<UIPanel>().renderQueue = UIPanel.RenderQueue.StartAt;
        dialog.GetComponent<UIPanel>().startingRenderQueue = 4500;
    }

    private void CallBackShop(SortUI.VALUE_ATTRIBUTE kind)
    {
        StartCoroutine(MakeShopPage(kind));
    }

    /// <summary>
    /// Spawns the plus effect over the current stone with sprite number kind + 1 + 5 × (level - 1);
    /// kind 0 at level 2 gives 6.
    /// </summary>
    private void PlusAnimation(int kindIndex, int level)
    {
        GameObject go = (GameObject)Instantiate(PlusAnimationPrefab);
        go.transform.SetParent(this.MakeNowStone.transform, false);
        int lvIndex = level - 1;
        go.GetComponent<UISprite>().spriteName = string.Format("Icon_Sim_IEO_GetStone{0}", kindIndex + 1 + 5 * lvIndex);
    }
    #endregion

    #region Go Battle
    /// <summary>
    /// Button events arrive by name and are ignored while a dialog is busy. Unknown names do
    /// nothing.
    /// </summary>
    public void ButtonMessageReceiver(string val)
    {
        if (Dialog.BusyDialog())
        {
            return;
        }

        switch (val)
        {
            case "GreenButton":
                Craft();
                break;
            case "GoBattleButton":
                GoBattle();
                break;
            case "QuestionChangeItem":
                TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MelranorStoneChangeInfoButton);
                break;
            case "QuestionWorkShop":
                TapjoyPlacementManager.RequestContent(TapjoyPlacementManager.PlacementTag.MelranorStoneCraftInfoButton);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Shows the go-to panel in place of the craft controls and sets its texts by stone kind. Kind
    /// 1 and any value outside the enum get the battle texts. The kind is kept for GoBattle.
    /// </summary>
    public void HideGreenButton(int kind)
    {
        if (kind == (int)GoStoneKind.BlueStone)
        {
            this._goMessageLabel.text = Localization.Get("MelranorMansionLeagueMessage");
            this._goButtonLabel.text = Localization.Get("MelranorMansionLeagueButton");
        }
        else if (kind == (int)GoStoneKind.OrangeStone || kind == (int)GoStoneKind.WhiteStone)
        {
            this._goMessageLabel.text = Localization.Get("MelranorMansionGiftMessage");
            this._goButtonLabel.text = Localization.Get("MelranorMansionGiftButton");
        }
        else if (kind == (int)GoStoneKind.RedStone)
        {
            this._goMessageLabel.text = Localization.Get("MelranorMansionEvolutionMessage");
            this._goButtonLabel.text = Localization.Get("MelranorMansionEvolutionButton");
        }
        else
        {
            this._goMessageLabel.text = Localization.Get("GoBattleMessage");
            this._goButtonLabel.text = Localization.Get("GoBattleButton");
        }
        this._goStoneKind                     = kind;
        GreenButtonAnchorObject.SetActive(false);
        MakeNowStoneObject.SetActive(false);
        MakeStoneEffectObject.SetActive(false);
        GoBattleObject.SetActive(true);
        CircleFrameObject.SetActive(false);
    }

    public void DisplayGreenButton()
    {
        GreenButtonAnchorObject.SetActive(true);
        MakeNowStoneObject.SetActive(true);
        MakeStoneEffectObject.SetActive(true);
        GoBattleObject.SetActive(false);
        CircleFrameObject.SetActive(true);
    }

    /// <summary>
    /// Blue goes to the map portal, orange and white to the social friend list, and red to the
    /// evolution temple. Anything else, green included, goes to adventure.
    /// </summary>
    private void GoBattle()
    {
        if (this._goStoneKind == (int)GoStoneKind.BlueStone)
        {
            //make the Map screen.
            StartCoroutine(FocusMapPortal());
        }
        else if (this._goStoneKind == (int)GoStoneKind.OrangeStone)
        {
            //make the Social screen.
            StartCoroutine(MakeSocialPage());
        }
        else if (this._goStoneKind == (int)GoStoneKind.WhiteStone)
        {
            //make the Social screen.
            StartCoroutine(MakeSocialPage());
        }
        else if(this._goStoneKind == (int)GoStoneKind.RedStone)
        {
            //make the Evo List screen.
            StartCoroutine(FocusEvolutionTemple());
        }
        else
        {
            //make Adventure page.
            StartCoroutine(MakeAdventurePage());
        }
    }

    /// <summary>
    /// Turns on loading, re-enables the main GUI's grandparent object and disables the main page.
    /// It then asks the main GUI to focus the map portal, passing this screen's root.
    /// </summary>
    private IEnumerator FocusMapPortal()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading());
        MainGUI.GetMainGUI().loading = true;
        MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(true);
        StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
        StartCoroutine(MainGUI.GetMainGUI().FocusMapPortal(this.gameObject.transform.root.gameObject));
    }

    /// <summary>
    /// Same steps as FocusMapPortal, but focusing the evolution temple.
    /// </summary>
    private IEnumerator FocusEvolutionTemple()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading());
        MainGUI.GetMainGUI().loading = true;
        MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(true);
        StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
        StartCoroutine(MainGUI.GetMainGUI().FocusEvolutionTemple(this.gameObject.transform.root.gameObject));
    }

    /// <summary>
    /// Destroys the workshop hierarchy, which GetComponentsInChildren returns including the
    /// workshop object itself. It then loads the social page on the friend list tab, destroys this
    /// root and unloads assets after the frame wait.
    /// </summary>
    private IEnumerator MakeSocialPage()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading());
        Transform[] childTransform = MelranorMansionGuiWorkshop.GetComponentsInChildren<Transform>();
        if (childTransform != null)
        {
            foreach (Transform trans in childTransform)
            {
                UnityEngine.Object.Destroy(trans.gameObject);
            }
        }

        UnityEngine.Object obj          = UnityEngine.Resources.Load("Prefab/Social/Social");
        GameObject         go           = UnityEngine.Object.Instantiate(obj) as GameObject;
        go.transform.localPosition      = Vector3.zero;
        go.transform.localRotation      = Quaternion.identity;
        go.transform.localScale         = Vector3.one;
        go.GetComponentInChildren<SocialMainGUI>().Init(MainGUI.GetMainGUI().gameObject.transform.root.gameObject, SocialCategoryTab.TAB.FrinedList);

        
        UnityEngine.Object.Destroy(this.gameObject.transform.root.gameObject);
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }

	private void OnDestroy(){
	}

    /// <summary>
    /// Enables helper list loading when no list has been fetched. It then loads the adventure page
    /// and tears this screen down the same way as MakeSocialPage.
    /// </summary>
    private IEnumerator MakeAdventurePage()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading());
        if (FriendUtil.GetPlayerHelperLists() == null)
        {
            FriendUtil.SetEnableGetHelperList(true);
        }

        UnityEngine.Object obj          = UnityEngine.Resources.Load("Prefab/Adventure/Adventure");
        GameObject         go           = UnityEngine.Object.Instantiate(obj) as GameObject;
        go.transform.localPosition      = Vector3.zero;
        go.transform.localRotation      = Quaternion.identity;
        go.transform.localScale         = Vector3.one;
        go.GetComponent<AdventureGUI>().Init(MainGUI.GetMainGUI().gameObject.transform.root.gameObject);

        
        UnityEngine.Object.Destroy(this.gameObject.transform.root.gameObject);
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Swaps the start panel for the craft button once a row is picked.
    /// </summary>
    private void HideInitialScreen()
    {
        this.InitialScreenObject.SetActive(false);
        this.GreenButtonObject.SetActive(true);
    }

    /// <summary>
    /// Start panel for when no row is picked: the craft and go-to buttons are hidden, and the frame
    /// and effect are shown.
    /// </summary>
    private void WorkshopInitialScreen()
    {
        this.InitialScreenObject.SetActive(true);
        this.GreenButtonObject.SetActive(false);
        this.GoBattleObject.SetActive(false);
        this.CircleFrameObject.SetActive(true);
        this.MakeStoneEffectObject.SetActive(true);
    }
    #endregion
    // EggGeneration
    public void EggExchange(MelranorEggChangeInfoDialog dialog)
    {
        // The dialog closes first, then the exchange runs without a nest upgrade.
        dialog.CloseShopDialog();
        base.StartCoroutine(EggExchangeClose(dialog.GetMelranorMansionItemId(), dialog.GetItemId(), false));
    }

    /// <summary>
    /// Same path as EggExchange, but the nest is upgraded before the egg is placed.
    /// </summary>
    public void NestUpgrade(MelranorEggChangeInfoDialog dialog)
    {
        dialog.CloseShopDialog();
        base.StartCoroutine(EggExchangeClose(dialog.GetMelranorMansionItemId(), dialog.GetItemId(), true));
    }

    /// <summary>
    /// Closes the dialog and opens the shop on its jewel sort.
    /// </summary>
    private void NestUpgradeJewelShortage(MelranorEggChangeInfoDialog dialog)
    {
        dialog.CloseShopDialog();
        base.StartCoroutine(MakeShopPage(SortUI.VALUE_ATTRIBUTE.JEWEL));
    }

    /// <summary>
    /// Runs after the egg dialog: it shows loading, re-enables the main GUI, finds the Nest on the
    /// nest object's Collider child and waits one frame. If Buy spends the stones, the nest is
    /// upgraded when asked and the egg is set with the mansion index. The analytics lookup reads
    /// dinosaurMasters at itemId - 1. The screen is destroyed whether or not Buy succeeded.
    /// </summary>
    public IEnumerator EggExchangeClose(int melranorMansionItemId, int itemId, bool nestUpgrade)
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading());

        MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(true);
        Nest nest  = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();
        yield return null;
        if (SingletonMonoBehaviour<MelranorMansionManager>.Instance.Buy(melranorMansionItemId))
        {
            if (nestUpgrade)
            {
                nest.Upgrade();
            }
            nest.MSetEgg((uint)itemId, DinosaurLib.EnumDataStatus.PLAYER_VIEW_FACTORY_MELRANOR_MANSION_INDEX, false);
            int    itemKey4Tapjoy = DinosaurLib.DApiReceiverData.dinosaurMasters[itemId-1].id;
            string itemName4Tapjoy = DinosaurLib.DApiReceiverData.dinosaurMasters[itemId-1].name;
            TapjoyUnity.Tapjoy.TrackEvent("MelranorMansion", "Dragon", String.Format("(ID:{1}){0}", itemName4Tapjoy, itemKey4Tapjoy), null, 0);
        }
        UnityEngine.Object.Destroy(this.gameObject.transform.root.gameObject);
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }


    private enum MelranorMansionMode
    {
        ChangeItem = 0,
        Workshop = 1,
    }

    /// <summary>
    /// Values equal the kind index + 1 passed by SetSelectedStoneListIndex, so their order must
    /// match the order of the stone tabs.
    /// </summary>
    private enum GoStoneKind
    {
        GreenStone = 1,
        BlueStone = 2,
        OrangeStone = 3,
        WhiteStone = 4,
        RedStone = 5,
    }

    /// <summary>
    /// Card object plus the master fields needed to redraw its stone area.
    /// </summary>
    public struct CardFlame
    {
        public GameObject CardFlameObject;
        public int melranorMansionItemsId;
        public int itemKind;
        public int itemId;
        public int[] nesStoneIDs;
    }

    /// <summary>
    /// One required stone: the kind and 1-based level from masterStones, the needed count, and the
    /// master id used in the sprite name.
    /// </summary>
    public struct Stone
    {
        public int nesStoneKind;
        public int nesStoneLevel;
        public int nesStoneCount;
        public int masterId;

    }
}
