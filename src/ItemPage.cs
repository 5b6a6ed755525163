/*
 * Runs a three-step item screen: a manage page, a select page for one item slot, and a number page
 * for the chosen item, with nowPage tracking which is showing. Pages switch through the static Set
 * methods on the shared instance that Start assigns. Back and the hardware back key step back one
 * page. From the manage page they hide and destroy the whole screen, after notifying the root
 * through ItemPageMessageReceiver. During the battle-item tutorial, Back is blocked on the select
 * and number pages and at phase 2.
 */
using UnityEngine;

public class ItemPage : MonoBehaviour {

    /// <summary>
    /// Assigned in Start. The static Set methods use it, so they work only after Start has run.
    /// </summary>
    public static ItemPage instance;

    public ItemManage managePage;
    public ItemSelect selectPage;
    public ItemNumber numberPage;

    private GameObject root;

    public GameObject _battleItemArrow;

    enum PAGE_STATE
    {
        MANAGE,
        SELECT,
        NUMBER
    }

    PAGE_STATE nowPage;

    /// <summary>
    /// The id last passed to SetSelectPage. Back reuses it to rebuild the select page when leaving
    /// the number page.
    /// </summary>
    int openId;

    public void Init(GameObject rootObj)
    {
        root = rootObj;
    }

    void Awake()
    {
        _battleItemArrow.gameObject.SetActive(false);
    }

	void Start()
    {
        instance = this;
        SetManagePage();
	}
	
	void Update()
    {
        //アンドロイド用の戻るボタンにも対応する
        AndroidBackButton();
    }

    public void ButtonMessageReceiver(string buttonName)
    {
        switch (buttonName)
        {
            case "back":
                Back();
                break;
            default:
                break;
        }
    }

    void Back()
    {
        switch (nowPage)
        {
            case PAGE_STATE.MANAGE:
                if (TutorialController.InTutorialBattleItemSetPhaseNow() == true)
                {
                    TutorialController.TutorialBattleItemSetPhase phase = TutorialController.GetTutorialBattleItemSetPhase();
                    if (phase == TutorialController.TutorialBattleItemSetPhase.PHASE_2_ITEM_PAGE_OPEN)
                    {
                        return;
                    }
                    else if (phase == TutorialController.TutorialBattleItemSetPhase.PHASE_5_ITEM_NUM_SELECT)
                    {
                        // Leaving the manage page in tutorial phase 5 moves the tutorial to phase
                        // 6 before closing.
                        TutorialController.SetTutorialBattleItemSetPhase(TutorialController.TutorialBattleItemSetPhase.PHASE_6_ITEM_PAGE_CLOSE);
                    }

                }

                gameObject.SetActive(false);
                Close(); 
                break;
            case PAGE_STATE.SELECT:
                if (TutorialController.InTutorialBattleItemSetPhaseNow() == true)
                {
                    return;
                }

                instance.selectPage.Close();
                SetManagePage(); 
                break;
            case PAGE_STATE.NUMBER:
                if (TutorialController.InTutorialBattleItemSetPhaseNow() == true)
                {
                    return;
                }

                instance.numberPage.Close();
                SetSelectPage(openId);
                break;
            default:
                break;
        }
    }

    void Close()
    {
        if (root != null)
        {
            root.SendMessage("ItemPageMessageReceiver");
        }
        // The root is notified before this object is destroyed.
        Destroy(gameObject);
    }

    public static void SetManagePage()
    {
        instance.managePage.Initalize();
        instance.nowPage = PAGE_STATE.MANAGE;
    }

    public static void SetSelectPage(int id)
    {
        instance.openId = id;
        instance.selectPage.Initalize(id);
        instance.nowPage = PAGE_STATE.SELECT;
    }

    public static void SetNumberPage(int id)
    {
        instance.numberPage.Initalize(id);
        instance.nowPage = PAGE_STATE.NUMBER;
    }

    /// <summary>
    /// アンドロイドのバックボタンに対応させるぜ
    /// </summary>
    void AndroidBackButton()
    {
        // バックキーが押された時だけ
        if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
            (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) ||
            (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor))
        {
            SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);

            Back();
        }
    }
}
