/*
 * Fills a read-only confirmation page shown before a battle starts, each time the page object is
 * enabled. OnEnable runs in a fixed order: stage numbers and leader skills, then the party icons
 * (leader, other members, then the friend helper), the friend-skill caption position, the equipped
 * battle items, and finally the tutorial prompts. All data is read from shared game state
 * (DApiReceiverData.playerData, the friend and adventure menu pages). The only writes back are
 * clearing broken party slots and advancing the battle-item tutorial phase. The instance is
 * exposed as a static singleton between Awake and OnDestroy.
 */
using UnityEngine;
using System.Collections;
using DinosaurLib;

public class OrganizeConfirmPage : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so GetOrganizeConfirmPage returns null before the
    /// page is created and after it is destroyed.
    /// </summary>
    private static OrganizeConfirmPage _mySelf;
	//UIs
	public UILabel stageInfo;
    public UILabel battleCount;
    public UILabel energyCount;
    public UILabel leaderSkillName;
    public UILabel leaderSkillInfo;
    public UILabel friendLeaderSkillName;
    public UILabel friendLeaderSkillInfo;
    public UILabel friendSkillCap;
    public UILabel NoSkillCap;
    [SerializeField]
    private UILabel aveRarity;
    private const string DRAGON_GRID_PATH = "Manage/bg/CharaGrid";
    private const string ITEM_GRID_PATH   = "ManageItem/bg/ItemBg/ItemGrid";
    private GameObject _dradonGrid;
    private UIGrid _itemGrid;
    public GameObject _battleArrow;
    public GameObject _battleItemArrow;

    [SerializeField]
    private GameObject[] _button;

    /// <summary>
    /// Six icon slots, about 102 units apart on x. Slots 0 to 4 hold the player's own members with
    /// the leader first, and slot 5 is always the friend helper.
    /// </summary>
    Vector3[] PlayerCharaPos = new Vector3[] {
        new Vector3(14f, -108f,0f ),
        new Vector3(117f, -108f,0f ),
        new Vector3(219f, -108f,0f ),
        new Vector3(321f, -108f,0f ),
        new Vector3(423f, -108f,0f ),
        new Vector3(526f, -108f,0f )
    };


    private void Awake() {
        _mySelf = this;
        GameObject obj = transform.Find( DRAGON_GRID_PATH ).gameObject;
        _dradonGrid = obj;
        obj = transform.Find( ITEM_GRID_PATH ).gameObject;
        _itemGrid = obj.GetComponent<UIGrid>();
        // The battle arrow is hidden only here and in CheckTutorial. OnEnable does not reset it,
        // so a re-enabled page keeps whatever state CheckTutorial last left.
        _battleArrow.gameObject.SetActive(false);
    }

    private void OnEnable() {
        SetParam();
        SetDragonIcon();
        adjustFriendSkill();
        SetItem();
        // Hidden before CheckTutorial runs so that CheckTutorial can show it again when the
        // battle-item tutorial is starting.
        _battleItemArrow.gameObject.SetActive(false);
        CheckTutorial();

    }
    
    private void OnDestroy() {
        _mySelf = null;
    }
    
    public static OrganizeConfirmPage GetOrganizeConfirmPage() {
        return _mySelf;
    }

	// Set UIs
    private void SetParam() {
        MassItem massItem = AdventerMenuGUI.GetAdventerMenuGUI().GetMassInfo();
        // With no selected area this returns before SetLeaderSkill and the rarity label, so all of
        // those labels keep their previous text.
        if( massItem == null ) return;
        stageInfo.text = string.Format( Localization.Get( "BattleMapStartAdventureArea" ), massItem.masterBattleAreaInfo.id );
        battleCount.text = massItem.masterBattleAreaInfo.battleCount.ToString();
        energyCount.text = massItem.masterBattleAreaInfo.consumptionEnergy.ToString();
        SetLeaderSkill();
        double val = Dinosaur.CalAverageBattleMemberRarity();
        // The average is formatted to one decimal place, so 3.46 shows as "3.5".
        aveRarity.text = val.ToString("0.0");
    }

    private void SetLeaderSkill() {
        // Returning here also skips the player's own leader skill below, so with no friend page
        // neither skill label is updated.
        if( FriendSelectPage.GetFriendSelectPage() == null ) return;
        PlayerFriendData data = FriendSelectPage.GetFriendSelectPage().GetPlayerFriendData();
        if( data == null ) return;
        BattleLeaderSkill skill = Dinosaur.GetLeaderSkill( data.dragonMasId );
        if (skill != null) {
            friendLeaderSkillName.text = skill.name;
            friendLeaderSkillInfo.text = skill.info;
        } else {
            friendLeaderSkillName.text = string.Empty;
            friendLeaderSkillInfo.text = string.Empty;
        }
        if (data.status == 20) {    //status 20 is helperSummerCamp = 無効
            Color c = friendLeaderSkillInfo.color;
            // 50/255 is about 0.196, which dims the text while keeping its RGB colour.
            friendLeaderSkillInfo.color = new Color(c.r, c.g, c.b, (float)50 / 255); //20%
            c = friendLeaderSkillName.color;
            friendLeaderSkillName.color = new Color(c.r, c.g, c.b, (float)50 / 255);
            c = friendSkillCap.color;
            friendSkillCap.color = new Color(c.r, c.g, c.b, (float)50 / 255);
            NoSkillCap.gameObject.SetActive(true);
        } else {
            NoSkillCap.gameObject.SetActive(false);
        }

        BattleMemberData memberData = null;
        // Only the first five battle members are scanned, and the array is indexed directly, so it
        // must hold at least five entries.
        for( int i=0; i<5; i++ ) {
            BattleMemberData member = DApiReceiverData.playerData.battleMemberData[i];
            if( member.leader == true ) {
                memberData = member;
                break;
            }
        }
        if( memberData == null ) {
            DebugPlayMode.LogError( "バトルメンバーにリーダー存在しません" );
            return;
        }
        DinosaurData leaderDino = Dinosaur.GetDinosaurData( memberData.dragonId );
        skill = Dinosaur.GetLeaderSkill( leaderDino.dinosaurMasId );
        if( skill != null ) {
            leaderSkillName.text = skill.name;
            leaderSkillInfo.text = skill.info;
        } else {
            leaderSkillName.text = string.Empty;
            leaderSkillInfo.text = string.Empty;
        }
		
    }

    private void SetDragonIcon() {
        ClearDragonCards();
        int cnt = 0; //自分の5体＋助っ人
        // Places the leader alone in slot 0. The break stops the loop at the first leader found.
        for (int i = 0; i < 5; ++i) {
            BattleMemberData btdata = DApiReceiverData.playerData.battleMemberData[i];
            if (!btdata.leader) continue;
            GameObject obj = Instantiate(Resources.Load("Prefab/Icon/CharaIcon")) as GameObject;
            obj.name = cnt.ToString();
            obj.transform.parent = _dradonGrid.transform;
            obj.transform.localPosition = PlayerCharaPos[cnt];
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            DinosaurData data = Dinosaur.GetDinosaurData(btdata.dragonId);
            obj.gameObject.GetComponent<CharaIcon>().Initalize(data, new Vector3(0.9f, 0.9f, 0.9f));
            cnt++;
            break;
        }
        for (int i = 0; i < 5; ++i) {
            BattleMemberData btdata = DApiReceiverData.playerData.battleMemberData[i];
            if (btdata.leader) continue;
            DinosaurData data = Dinosaur.GetDinosaurData(btdata.dragonId);
            // A dragonId whose year is 2000 marks an empty slot. This is the same sentinel the
            // next branch writes.
            if (btdata.dragonId.Year == 2000) continue;
            if (data == null) {
                // A member whose dinosaur can no longer be found is turned into an empty slot in
                // the shared player data, so later reads also skip it.
                btdata.dragonId = new System.DateTime(2000, 1, 1);
                btdata.masterId = 0;
                continue;
            }
            GameObject obj = Instantiate( Resources.Load("Prefab/Icon/CharaIcon") ) as GameObject;
            // cnt only advances when an icon is created, so empty or cleared slots leave no gaps.
            // For example, a leader plus two valid members fill slots 0, 1 and 2.
            obj.name = cnt.ToString();
            obj.transform.parent = _dradonGrid.transform;
            obj.transform.localPosition = PlayerCharaPos[cnt];
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = new Vector3( 1f, 1f, 1f );
            obj.gameObject.GetComponent<CharaIcon>().Initalize( data, new Vector3( 0.9f, 0.9f, 0.9f ) );
            cnt++;
        }
        if( FriendSelectPage.GetFriendSelectPage() == null ) return;
        PlayerFriendData friendData = FriendSelectPage.GetFriendSelectPage().GetPlayerFriendData();
        if( friendData == null ) return;
        DinosaurData friendDino = new DinosaurData();
        friendDino.dinosaurMasId = friendData.dragonMasId;
        friendDino.exp = friendData.dragonExp;
        GameObject friendIcon = Instantiate( Resources.Load("Prefab/Icon/CharaIcon") ) as GameObject;
        friendIcon.name = cnt.ToString();
        friendIcon.transform.parent = _dradonGrid.transform;
        // The friend icon always goes in the last slot whatever cnt is, but it takes cnt as its
        // name.
        friendIcon.transform.localPosition = PlayerCharaPos[5];
        friendIcon.transform.localRotation = Quaternion.identity;
        friendIcon.transform.localScale = new Vector3( 1f, 1f, 1f );
        friendIcon.gameObject.GetComponent<CharaIcon>().Initalize( friendDino, new Vector3( 0.9f, 0.9f, 0.9f ) );
        StartCoroutine( scrollReset() );
    }

    /// <summary>
    /// Yields once and then ends without touching the grid.
    /// </summary>
    private IEnumerator scrollReset() {
        yield return null;
    }

    private void ClearDragonCards() {
        Vector3 pos = _dradonGrid.transform.localPosition;
        GameObject parent = _dradonGrid.transform.parent.gameObject;
        int childCount = _dradonGrid.transform.childCount;
        // Unity's Destroy takes effect at the end of the frame, so the child count and indices
        // stay valid while this loop runs.
        for( int i=0; i<childCount; ++i ) {
            Transform child = _dradonGrid.transform.GetChild( i );
            Destroy( child.gameObject );
        }
    }

    private void adjustFriendSkill() {
        //友人スキル能力のLabel調整
        float x  = friendLeaderSkillName.gameObject.transform.localPosition.x;
        float w  = friendLeaderSkillName.width;
        Vector3 tmpPos = friendSkillCap.gameObject.transform.localPosition;
        // Moves the caption left of the friend skill name by exactly the name label's width,
        // measured from the name's local x. A name at x=200 with width 150 puts the caption at
        // x=50.
        friendSkillCap.gameObject.transform.localPosition = new Vector3(x - w, tmpPos.y, tmpPos.z );
    }

    private void SetItem() {
        ClearItemCards();
        // Creates one button per equipped setting, including empty ones, and uses the index i as
        // the button's slot number.
        for( int i=0; i<DApiReceiverData.playerData.itemData.setting.Length; i++ ) {
            SettingItem settingItem = DApiReceiverData.playerData.itemData.setting[i];
            GameObject obj = Instantiate( Resources.Load("Prefab/Item/ItemButton") ) as GameObject;
            obj.transform.parent = _itemGrid.transform;
            obj.transform.localPosition = new Vector3(0f, 0f, 0f);
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = new Vector3(1f, 1f, 1f);
            BoxCollider col = obj.gameObject.GetComponent<BoxCollider>();
            // The collider is disabled so the item buttons on this page cannot be pressed.
            col.enabled = false;
            // An id of 0 is an empty slot. It gets no name or icon, and its first boolean flag is
            // true instead of false.
            if( settingItem.id == 0 ) {
                obj.gameObject.GetComponent<ItemButton>().
                    Initalize( i, this.gameObject, settingItem.id,
                    string.Empty, settingItem.value, string.Empty,
                    true, false, true, false, false );
            } else {
                MasterBattleItem masterItem = Battle.Item.GetMasterBattleItem( settingItem.id );
                obj.gameObject.GetComponent<ItemButton>().
                    Initalize( i, this.gameObject, settingItem.id, masterItem.name, settingItem.value,
                    "Icon_Battle_Battle_Item" + string.Format("{0:d2}", settingItem.id), //10未満は0で表示
                    false, false, true, false, false );
            }
        }
        // The grid is repositioned one frame after the buttons are added, not in the same frame.
        StartCoroutine( ItemGridReset() );
    }

    /// <summary>
    /// Clears the items by replacing the whole grid rather than destroying its children. It copies
    /// the old grid's local position, parent, cell size, maxPerLine and arrangement onto a new
    /// "Grid" object, and _itemGrid then points at that new object.
    /// </summary>
    private void ClearItemCards() {
        Vector3 pos = _itemGrid.transform.localPosition;
        GameObject parent = _itemGrid.gameObject.transform.parent.gameObject;
        float width = _itemGrid.cellWidth;
        float height = _itemGrid.cellHeight;
        int maxpl = _itemGrid.maxPerLine;
        UIGrid.Arrangement arrange = _itemGrid.arrangement;
        Destroy( _itemGrid.gameObject );
        _itemGrid = new GameObject("Grid").AddComponent<UIGrid>();
        _itemGrid.transform.parent = parent.transform;
        _itemGrid.transform.localScale = Vector3.one;
        _itemGrid.transform.localRotation = Quaternion.identity;
        _itemGrid.transform.localPosition = pos;
        _itemGrid.cellWidth = width;
        _itemGrid.cellHeight = height;
        _itemGrid.maxPerLine = maxpl;
        _itemGrid.arrangement = arrange;
    }

    private IEnumerator ItemGridReset() {
        yield return null;
        _itemGrid.Reposition();
    }

    //バトル押下ができないように、押下系のボタンを消しておく
    public void ButtonDisable() {
        // Every entry is dereferenced, so none may be null. Entries without a ButtonBase are
        // skipped.
        for( int i=0; i<_button.Length; i++ ) {
            GameObject obj = _button[i];
            ButtonBase button = obj.GetComponent<ButtonBase>();
            if( button != null ) {
                button.ChangeColor( true );
            }
        }
    }
    private void CheckTutorial() { //チュートリアル系
        

        if (TutorialController.InTutorialNow()) {
            // During the main tutorial every listed button is switched with ChangeColor(true), and
            // any open tutorial panel is hidden before the current event decides whether to reopen
            // it.
            ButtonDisable();
            if (AdventureGUI.GetAdventureGUI()._tutorial != null) {
                AdventureGUI.GetAdventureGUI()._tutorial.gameObject.SetActive( false );
            }

            int tutorialEvent = TutorialController.GetCurrentTutorialEvent();
            switch (tutorialEvent) {
                case (int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1:
                    // Only the first pass (tutorialCount 1) of this event shows the "go to battle"
                    // prompt and arrow. Other counts hide the arrow, and other events leave it
                    // unchanged.
                    if( TutorialController.tutorialCount == 1 ) {
                        AdventureGUI.GetAdventureGUI().OpenTutorial( true );
                        AdventureGUI.GetAdventureGUI()._tutorial.SetInfo( Localization.Get( "TutorialBattleArea_GO_Battle" ) );
                        _battleArrow.gameObject.SetActive( true );
                    } else {
                        _battleArrow.gameObject.SetActive(false);
                    }
                break;
            }    
        } else {
            if( AdventureGUI.GetAdventureGUI()._tutorial != null ) {
                AdventureGUI.GetAdventureGUI()._tutorial.gameObject.SetActive( false ); //一応潰しとく。
            }
            MassItem selectedData = AdventerMenuGUI.GetAdventerMenuGUI().GetMassInfo(); //比較用
            if( selectedData == null ) return; //nullならダメ
            // Outside the main tutorial, only areas accepted by BattleItemTutorialCheck show the
            // battle-item prompts.
            if (TutorialController.BattleItemTutorialCheck(selectedData.masterBattleAreaInfo.id)) {
                if (TutorialController.GetTutorialBattleItemSetPhase() == TutorialController.TutorialBattleItemSetPhase.NONE) {
                    // The phase is advanced before the prompt opens, so re-enabling the page at
                    // phase NONE happens only once and step 1 is not shown again.
                    TutorialController.SetTutorialBattleItemSetPhase(TutorialController.TutorialBattleItemSetPhase.PHASE_1_START); //これ以降はしない          
                    AdventureGUI.GetAdventureGUI().OpenTutorial( true );
                    AdventureGUI.GetAdventureGUI()._tutorial.SetInfo( Localization.Get( "TutorialBattleItem1_1" ) );
                    _battleItemArrow.gameObject.SetActive( true );
                } else if( TutorialController.GetTutorialBattleItemSetPhase() == TutorialController.TutorialBattleItemSetPhase.PHASE_6_ITEM_PAGE_CLOSE ) { //押されておりて、バトル押して。
                    AdventureGUI.GetAdventureGUI().OpenTutorial( true );
                    AdventureGUI.GetAdventureGUI()._tutorial.SetInfo( Localization.Get( "TutorialBattleItem1_3" ) );
                    _battleArrow.gameObject.SetActive(true);
                }
            }
        }
    }
}
