/*
 * Shows the details of one Melranor Mansion exchange item and lets the player buy it. Init finds
 * the item's master entry by id. By item kind, it then fills the name, description, owned count
 * and icon from the master and player data in DApiReceiverData, and starts the PopUp scale
 * animation. Button messages route "Close" to CloseDialog and "Buy" to the tutorial step plus
 * MelranorMansionManager's IsBuy and Buy. When buying is refused, an alert opens whose callback
 * starts the manager's stone shop page. The static dialogBusy flag is true while PopUp runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;

public class MelranorStoneChangeInfoDialog : Dialog
{
    /// <summary>
    /// Object passed to Init; the back-button handler expects it to carry a ShopGUI component.
    /// </summary>
    private GameObject _root;
    public GameObject _arrow;

    public UILabel _info;
    public UILabel priceLabel;
    public UILabel topAddInfoTitle;
    public UILabel bottomAddInfoTitle;
    public UILabel topAddInfoLabel;
    public UILabel bottomAddInfolabel;
    public UILabel itemName;
    public UILabel itemCount;
    public UILabel limit;
    public UISprite topAddInfoIcon;
    public UISprite topAddInfoAttributeIcon;
    public UISprite bottomAddInfoIcon;
    public UISprite attributeIcon;
    public UISprite priceIcon;
    public UISprite item;
    public UISprite bg;

    private ShopItem _shopItem;
    
    

    public GameObject addInfo;
    [SerializeField]
    private UIGrid _rareGrid;

    /// <summary>
    /// Id of the MasterMelranorMansionItem shown; Shopping passes this id to Buy.
    /// </summary>
    public int MelranorMantionItemId;

    // GetItemData用
    private MasterMelranorMansionItem ItemData;
    private MelranorShopKind ItemKind;
    private int ItemId;
    private string ItemName;
    private int ItemCount;

    [SerializeField]
    private UISprite UiSpriteObject;

    [SerializeField]
    private UIAtlas EggAtlas;
    [SerializeField]
    private UIAtlas BattlePreparationTexture;
    [SerializeField]
    private UIAtlas SimItemAtlasTexture;


    /// <summary>
    /// Scale applied to every rarity star that SetRare creates.
    /// </summary>
    private float RareScale = 0.77f;
    /// <summary>
    /// When false, PopUp finishes at once without animating.
    /// </summary>
    private bool pupUpAni = true;

    /// <summary>
    /// Static, so every instance shares it; PopUp sets it on entry and clears it on both exit
    /// paths.
    /// </summary>
    private static bool dialogBusy = false;

    /// <summary>
    /// The id must exist in masterMelranorMansionItems; otherwise GetItemData returns null and
    /// reading itemKind throws a NullReferenceException.
    /// </summary>
    public void Init(int melranorMantionItemId, GameObject root)
    {
        SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1, false);

        MelranorMantionItemId = melranorMantionItemId;
        ItemData = GetItemData(melranorMantionItemId);

        ItemKind = (MelranorShopKind)ItemData.itemKind;
        ItemId = ItemData.itemId;
        // Kind and id are resolved first because the name, count, info and icon lookups all switch
        // on them.
        ItemName = GetItemName(ItemKind, ItemId);
        ItemCount = GetItemCount(ItemKind, ItemId);
        _root = root;

        _info.text = GetItemInfo(ItemKind, ItemId);
        itemName.text = ItemName;
        itemCount.text = ItemCount.ToString();
        // The icon goes on UiSpriteObject, not on item.
        SetItemIcon(UiSpriteObject, ItemKind, ItemId);

        StartCoroutine(PopUp());
    }

    void SetItemAtlas(UIAtlas atlas)
    {
        item.atlas = atlas;
    }

    protected void SetItemImage(string spriteName)
    {
        item.spriteName = spriteName;
        item.MakePixelPerfect();
    }

    protected void SetAttributeIcon(SortUI.DINOSAUR_ATTRIBUTE type)
    {
        attributeIcon.spriteName = "Card_IconElement" + (int)type;
        attributeIcon.MakePixelPerfect();
    }

    /// <summary>
    /// Ignored while Dialog.BusyDialog() is true; strings other than "Close" and "Buy" do nothing.
    /// </summary>
    public void ButtonMessageReceiver(string val)
    {
        Debug.Log("void ButtonMessageReceiver(string val)");

        if (Dialog.BusyDialog())
        {
            return;
        }

        switch (val)
        {
        case "Close":
            CloseShopDialog();
            break;
        case "Buy":
            Shopping();
            break;
        }
    }

    /// <summary>
    /// Branches are checked in order and the first match wins; only dinosaurs set the bottom icon,
    /// and when no branch matches both icons stay as they were.
    /// </summary>
    protected void SetTopBottomAddInfoIcon()
    {
        if (_shopItem.IsDinosaur())
        {
            topAddInfoIcon.spriteName = "Icon_Sim_Shop_Coin";
            bottomAddInfoIcon.spriteName = Dinosaur.AttributeIconName((int)_shopItem.dinosaurType, Dinosaur.AttributeIconStatus.ShopIcon);
            bottomAddInfoIcon.MakePixelPerfect();
        }
        else if (_shopItem.IsHabitat())
        {
            topAddInfoIcon.spriteName = "Icon_Sim_Shop_Capacity";
        }
        else if (_shopItem.IsCoinPot())
        {
            topAddInfoIcon.spriteName = string.Format("Icon_Sim_Main_IconStatus{0}", 1);
        }

        else if (_shopItem.IsMagicTemple())
        {
            topAddInfoIcon.spriteName = string.Format("Icon_Cmm_BigElement{0}", _shopItem._shrineAttributeId);
            topAddInfoIcon.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Destroys the parents of both info titles, removing whole rows, plus the attribute icon; the
    /// fields still refer to these objects afterward.
    /// </summary>
    protected void delCapacityInfo()
    {
        Destroy(topAddInfoTitle.transform.parent.gameObject);
        Destroy(bottomAddInfoTitle.transform.parent.gameObject);
        Destroy(attributeIcon.gameObject);
    }

    public void CloseShopDialog(bool animation = true)
    {
        CloseDialog(animation);
    }

    /// <summary>
    /// TutorialAction runs before the purchase whatever its outcome; the dialog closes only on
    /// success, while a refusal leaves it open under the alert that Buy opens.
    /// </summary>
    private void Shopping()
    {
        TutorialAction();
        bool bResult = Buy(MelranorMantionItemId);
        
        if (bResult)
        {
            CloseShopDialog();
        }
    }

    /// <summary>
    /// Adds one full star per whole unit of rare and one half star for any fraction. For example,
    /// 3.5 gives full stars named 0, 1 and 2 plus a half star named 3, and 2.2 also adds a half
    /// star. Stars are appended to the grid, so existing children stay.
    /// </summary>
    private void SetRare(double rare)
    {
        int rareNum = (int)System.Math.Truncate(rare);
        int num = 0;
        float scale = RareScale;
        // 星一個あたりのグリッドサイズ 
        float w = 50 * scale;

        // レア度数分.5以下は無し
        for (int i = 0; i < rareNum; i++)
        {
            GameObject obj = Instantiate(Resources.Load("Prefab/Icon/RareStar")) as GameObject;
            obj.name = string.Format("{0}", num);

            obj.transform.parent = _rareGrid.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = new Vector3(scale, scale, 1f);

            // 星追加
            obj.GetComponent<RareStar>().SetStar(RareStar.RareKind.Normal);
            num++;
        }

        float halfTime = (float)(rare % 1);
        if (halfTime > 0)
        {
            GameObject obj = Instantiate(Resources.Load("Prefab/Icon/RareStar")) as GameObject;
            obj.name = string.Format("{0}", num);

            obj.transform.parent = _rareGrid.transform;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = new Vector3(scale, scale, 1f);

            // 星追加
            obj.GetComponent<RareStar>().SetStar(RareStar.RareKind.Half);
            num++;
        }
        // Lays out all grid children, old and new, after the stars are added.
        _rareGrid.Reposition();
    }

    // ==============================================
    // ガイドを表示させる
    private void CheckTutorial()
    {
        // Acts only during a tutorial: the arrow shows for events 1, 4, 8 and 24 and hides for any
        // other event; outside a tutorial it is left as it is.
        if (TutorialController.InTutorialNow())
        {
            switch (TutorialController.GetCurrentTutorialEvent())
            {
            // ミッション案内
            case 1:
            case 4:
            case 8:
            case 24:
                _arrow.SetActive(true);
                break;
            default:
                _arrow.SetActive(false);
                break;
            }
        }
    }

    private void TutorialAction()
    {
        // Advances only at exact steps, so a repeated purchase does not advance twice. Events 1
        // and 24 move tutorialCount from 3 to 4 and event 8 moves it from 5 to 6, each then
        // placing and showing the MainGUI arrow. Event 4 at count 2 moves to event 5. Any other
        // event hides this dialog's arrow.
        if (TutorialController.InTutorialNow())
        {
            switch (TutorialController.GetCurrentTutorialEvent())
            {


            // 温泉お片付け
            case 1:
            case 24:
                if (TutorialController.tutorialCount == 3)
                {
                    TutorialController.tutorialCount++;
                    MainGUI.GetMainGUI().SetTutorialArrow(MainGUI.OBJECT_BUTTON_ARROW_POSITION2, 0, MainGUI.ArrowBase.BottomRight);
                    MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(true);
                }
                break;

            // エサ２個を２回
            case 8:
                if (TutorialController.tutorialCount == 5)
                {
                    TutorialController.tutorialCount++;
                    MainGUI.GetMainGUI().SetTutorialArrow(MainGUI.OBJECT_BUTTON_ARROW_POSITION2, 0, MainGUI.ArrowBase.BottomRight);
                    MainGUI.GetMainGUI().tutorialArrow.gameObject.SetActive(true);
                }
                break;

            case 4:
                // 卵購入箇所(購入終了)
                if (TutorialController.tutorialCount == 2)
                {
                    TutorialController.SetNextTutorialEvent(5);
                }
                break;

            default:
                _arrow.SetActive(false);
                break;
            }
        }
    }

    protected override void AndroidBackButton()
    {
        // && binds tighter than ||, so this matches Escape on Android or Backspace in the Windows
        // or macOS editor.
        if (Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android
		    || Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor
		    || Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)
        {
            // The back key is ignored during a tutorial and while ShopGUI on _root reports a
            // shortage, upgrade or finish dialog open; _root must carry ShopGUI or these calls
            // throw.
            if (TutorialController.InTutorialNow())
            {
                return;
            }
            if (_root.GetComponent<ShopGUI>().isShortageDialogOpen())
            {
                return;
            }
            if (_root.GetComponent<ShopGUI>().isUpGradeDialogOpen())
            {
                return;
            }
            if (_root.GetComponent<ShopGUI>().isFinishDialogOpen())
            {
                return;
            }
            CloseShopDialog();
        }
    }

    //　アラン商店用 // 
    // 引数の商品IDから、表示しているダイアログの情報を取得する

    public MasterMelranorMansionItem GetItemData(int melranorMantionItemId)
    {
        // 商品情報分割鷹 
        foreach (MasterMelranorMansionItem masterMelranorMantionItem in DApiReceiverData.masterMelranorMansionItems)
        {
            // Linear search; the first entry with a matching id wins, and null is returned when
            // none matches.
            if (masterMelranorMantionItem.id == melranorMantionItemId)
            {
                return masterMelranorMantionItem;
            }
        }
        return null;
    }

    /// <summary>
    /// Egg and NoChangeEgg share the dinosaur master lookup. An unknown kind yields a debug text
    /// such as "itemKind X ItemId 7", and an id missing from the master list gives null.
    /// </summary>
    public string GetItemName(MelranorShopKind itemkind, int itemId)
    {
        string tempName;

        switch (itemkind)
        {
        case MelranorShopKind.Egg:
        case MelranorShopKind.NoChangeEgg:
            tempName = FetchEggItemName(itemId);
            break;
        case MelranorShopKind.BattleItem:
            tempName = FetchBattleItemName(itemId);
            break;
        case MelranorShopKind.MapItem:
            tempName = FetchMapItemName(itemId);
            break;
        default:
            tempName = string.Format("itemKind {0} ItemId {1}", itemkind, itemId);
            break;
        }
        return tempName;


    }

    /// <summary>
    /// Like the other Fetch methods below, this is a linear search that returns the first match's
    /// field, or null when the id is absent.
    /// </summary>
    public string FetchBattleItemName(int itemId)
    {
        // バトルアイテム
        foreach (MasterBattleItem masterBTTLI in DApiReceiverData.masterBattleItems)
        {
            if (masterBTTLI.id == itemId)
            {
                return masterBTTLI.name;
            }
        }
        return null;
    }

    public string FetchMapItemName(int itemId)
    {
        // マップアイテム 
        foreach (MastermTicket masterTicket in DApiReceiverData.mastermTicketLists)
        {
            if (masterTicket.id == itemId)
            {
                return masterTicket.name;
            }
        }
        return null;
    }

    public string FetchEggItemName(int itemId)
    {
        // 卵加工 
        foreach (MasterDinosaur masterDinosaur in DApiReceiverData.dinosaurMasters)
        {
            if (masterDinosaur.id == itemId)
            {
                return masterDinosaur.name;
            }
        }
        return null;
    }

    /// <summary>
    /// Only battle and map items have counts; eggs and other kinds give 0.
    /// </summary>
    public int GetItemCount(MelranorShopKind itemKind, int itemId)
    {
        switch (itemKind)
        {
        case MelranorShopKind.BattleItem:
            return FetchBattleItemCount(itemId);
        case MelranorShopKind.MapItem:
            return FetchMapItemCount(itemId);
        default:
            return 0;
        }
    }

    /// <summary>
    /// Adds the value of the first matching setting slot to having[itemId - 1], so having must hold
    /// id N at index N - 1, and an id of 0 or past its length throws. Example: id 3 with setting
    /// value 2 and having[2].value 5 gives 7.
    /// </summary>
    public int FetchBattleItemCount(int itemId)
    {
        int num = 0;
        // セットしたバトルアイテム
        for (int i = 0; i < DApiReceiverData.playerData.itemData.setting.Length; i++)
        {
            if (DApiReceiverData.playerData.itemData.setting[i].id == itemId)
            {
                num = DApiReceiverData.playerData.itemData.setting[i].value;
                break;
            }
        }
        // 保有しているバトルアイテム 
        num = num + DApiReceiverData.playerData.itemData.having[itemId - 1].value;
        return num;
    }

    /// <summary>
    /// Each ticket is its own entry, so the count is the number of entries whose masterId matches;
    /// a null list gives 0.
    /// </summary>
    public int FetchMapItemCount(int itemId)
    {
        int num = 0;
        // 保有数
        if (DApiReceiverData.playerData.havingStorageTickets != null)
        {
            foreach (MapItemData mapItemData in DApiReceiverData.playerData.havingStorageTickets)
            {
                if (mapItemData.masterId == itemId)
                {
                    num++;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Ids are zero-padded: egg 7 becomes "Egg007" and battle item 7 becomes "Card_ItemBattle07",
    /// while wider ids keep every digit. An unknown kind only logs an error and leaves the sprite
    /// as it was. The same sprite is returned.
    /// </summary>
    public UISprite SetItemIcon(UISprite uiSprite, MelranorShopKind itemkind, int itemId)
    {
        switch (itemkind)
        {
        case MelranorShopKind.Egg:
        case MelranorShopKind.NoChangeEgg:
            // NoChangeEgg 引き継ぎダイナソー絶滅個体 & ストーリーオリジナル個体「ネミエストロサウルス」
            uiSprite.atlas = EggAtlas;
            uiSprite.spriteName = string.Format("Egg{0}", itemId.ToString("000"));
            break;
        case MelranorShopKind.BattleItem:
            uiSprite.atlas = BattlePreparationTexture;
            uiSprite.spriteName = string.Format("Card_ItemBattle{0}", itemId.ToString("00"));
            break;
        case MelranorShopKind.MapItem:
            uiSprite.atlas = SimItemAtlasTexture;
            uiSprite.spriteName = string.Format("Card_ItemTicket{0}", itemId.ToString("00"));
            break;
        default:
            Debug.LogError(string.Format("itemkind ERROR {0}", itemkind)); ;
            break;
        }

        return uiSprite;
    }

    /// <summary>
    /// Uses the same kind switch as GetItemName, returning description text instead of names.
    /// </summary>
    private string GetItemInfo(MelranorShopKind itemKind, int itemId)
    {
        string tempInfo;
        switch (itemKind)
        {
        case MelranorShopKind.Egg:
        case MelranorShopKind.NoChangeEgg:
            tempInfo = FetchEggItemInfo(itemId);
            break;
        case MelranorShopKind.BattleItem:
            tempInfo = FetchBattleItemInfo(itemId);
            break;
        case MelranorShopKind.MapItem:
            tempInfo = FetchMapItemInfo(itemId);
            break;
        default:
            tempInfo = string.Format("itemKind {0} ItemId {1}", itemKind, itemId);
            break;
        }

        return tempInfo;
    }

    public string FetchBattleItemInfo(int itemId)
    {
        // バトルアイテム
        foreach (MasterBattleItem masterBTTLI in DApiReceiverData.masterBattleItems)
        {
            if (masterBTTLI.id == itemId)
            {
                return masterBTTLI.info;
            }
        }
        return null;
    }

    public string FetchMapItemInfo(int itemId)
    {
        // マップアイテム 
        foreach (MastermTicket masterTicket in DApiReceiverData.mastermTicketLists)
        {
            if (masterTicket.id == itemId)
            {
                return masterTicket.info;
            }
        }
        return null;
    }

    public string FetchEggItemInfo(int itemId)
    {
        // 卵加工 
        foreach (MasterDinosaur masterDinosaur in DApiReceiverData.dinosaurMasters)
        {
            if (masterDinosaur.id == itemId)
            {
                return masterDinosaur.info;
            }
        }
        return null;
    }


    // Anim
    private IEnumerator PopUp()
    {
        dialogBusy = true;

        if (!pupUpAni)
        {
            if (endPopUp != null)
                endPopUp();
            ActionManager.Finish();
            dialogBusy = false;
            yield break;
        }

        _bgBlack.color = new Color(1f, 1f, 1f, 0.686274528f); // 175
        // dt is read once, on the first frame, so the animation counts frames: pi grows by 2π·dt a
        // frame, and with dt 1/60 it reaches π/2 after about 15 frames, a quarter second.
        float dt = Time.deltaTime, pi = 0f;

        yield return 0;

        pi = 0f;
        Vector3 scl = new Vector3(1f, 1f, 1f);
        Vector3 loc = _rootObject.transform.localPosition;
        Vector3 bgScl = _bgBlack.transform.localScale, bgPos = _bgBlack.transform.position;
        Color bgColor = _bgBlack.color;

        while (pi < (Mathf.PI / 2f))
        {
            pi += Mathf.PI * dt / 0.5f; // 0.25f * 2

            // この arcsin っぽく拡大するのが一番気持ち良かった
            float sin = Mathf.Sin(pi);

            // The guard avoids dividing bgScl by zero. Each frame the dialog scales by sin and the
            // background color, alpha included, fades in by the same factor. The background scale
            // shrinks as 1/sin toward its original size while its position is held fixed.
            if (sin > 0)
            {
                _rootObject.transform.localScale = scl * sin;
                _bgBlack.color = bgColor * sin;
                _bgBlack.enabled = true;
                _bgBlack.transform.localScale = bgScl / sin;
                _bgBlack.transform.position = bgPos;
                yield return 0;
            }

        }

        // Snaps to exact end values and pushes the dialog back 5 units per open dialog: a
        // Dialog.dialogCount of 2 moves it 10 units along Vector3.back.
        _rootObject.transform.localScale = scl;
        _rootObject.transform.localPosition = loc + Vector3.back * Dialog.dialogCount * 5;
        _bgBlack.color = bgColor;
        _bgBlack.transform.localScale = bgScl;
        _bgBlack.transform.position = bgPos;

        if (endPopUp != null)
            endPopUp();
        ActionManager.Finish();
        dialogBusy = false;
    }




    /// <summary>
    /// Waits for the loading overlay to turn off, refreshes the shop badge and reactivates
    /// _rootObject. It asks any MainGUI under it to run its collection-dialog check, then destroys
    /// this dialog and unloads unused assets.
    /// </summary>
    IEnumerator Close()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        NoneSelection.SetShopBadge();

        _rootObject.SetActive(true);

        MainGUI gui = _rootObject.gameObject.GetComponentInChildren<MainGUI>();

        if (gui != null)
        {
            gui.CallbackCheckFiveDragonCollectDialog();
        }

        Destroy(gameObject);
        yield return new WaitForEndOfFrame();
        yield return Resources.UnloadUnusedAssets();
    }

    // 交換所用 //

    public bool Buy(int melranorMantionItemId)
    {
        bool result = false;
        Debug.Log("交換");
        // The manager decides whether the exchange is allowed and performs it; a refusal plays the
        // select sound and opens a localized alert, and the result tells Shopping whether to
        // close.
        if (MelranorMansionManager.Instance.IsBuy(melranorMantionItemId))
        {
            Debug.Log("交換できる");
            MelranorMansionManager.Instance.Buy(melranorMantionItemId);
            result = true;
        }
        else
        {
            Debug.Log("交換できない");
            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT, false, 1, false);
            SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("MelranorMansionInfoDialogBuy"), Localization.Get("StoneExchangeNotEnough"));
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Instantiates the one-button alert under this dialog, keeping local coordinates because
    /// SetParent gets false. It gets an explicit render queue starting at 4300, depth 10 and
    /// sorting order 1, and is handed RedirectToValuesStones as its callback with the localized
    /// shortage button text.
    /// </summary>
    private void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward)
    {
        GameObject obj = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
        obj.transform.SetParent(gameObject.transform, false);
        obj.transform.localPosition = new Vector3(0, 0, 0);
        obj.transform.localRotation = Quaternion.identity;
        UIPanel panel = obj.GetComponent<UIPanel>();
        panel.depth = 10;
        panel.renderQueue = UIPanel.RenderQueue.Explicit;
        panel.startingRenderQueue = 4300;
        panel.sortingOrder = 1;
        obj.GetComponent<AlertBt1Dialog>().Initalize(type, title, ward, Dialog.Page_Kind.MELRANOR_MANSION, RedirectToValuesStones, true, Localization.Get("MelranorMansionStoneShortageButton"));
    }

    private void RedirectToValuesStones()
    {
        // The manager's coroutine runs on this dialog, so destroying or disabling the dialog stops
        // it.
        StartCoroutine(MelranorMansionManager.Instance.MakeShopPage(SortUI.VALUE_ATTRIBUTE.STONE));
    }

    public void SetDialogPostion(GameObject setObject)
    {
        // Reparents setObject under this dialog and resets its local scale to 1 and its position
        // to the origin.
        setObject.transform.parent = gameObject.transform;
        setObject.transform.localScale = new Vector3(1f, 1f, 1f);
        setObject.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
        setObject.transform.localPosition = new Vector3(0f, 0f, 0f);
    }
}
