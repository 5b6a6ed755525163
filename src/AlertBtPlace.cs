/*
 * Shows a dialog for one egg in the nest, with the egg's dinosaur name, a single still frame of
 * its animation, and place, sell and close buttons. Initalize looks up the master data through the
 * nest's egg entry and keeps the nest and egg index, which the button actions use later. During
 * the egg-placing tutorial events, TutorialAction refuses sell and close. For placing, on tutorial
 * step 2, it advances the step counter and lets placing go ahead. CheckTutorial shows the arrow on
 * step 3. Selling opens a separate sell dialog instead of selling directly.
 */
using System.Collections;
using DinosaurLib;
using UnityEngine;

public class AlertBtPlace : Dialog
{
    public const string PREFAB_PATH = "Prefab/AlertDialog/AlertBtPlace";

    [SerializeField]private UILabel _title;
    [SerializeField]private UILabel _word;
    [SerializeField]private SsSprite _sSprite;
    MasterDinosaur _eggs;
    public int eggsID;
    Nest _nest;
    //チュートリアル中のフキダシ
    public GameObject _arrow;

	/// <summary>
	/// The tutorial arrow starts hidden, and CheckTutorial in Initalize turns it on when needed.
	/// </summary>
	void Awake () {
        _arrow.SetActive(false);
	}

    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="id"></param>
    /// <param name="nest"></param>
    public void Initalize(int id, Nest nest)
    {
        eggsID = id;
        // id is an index into nest.cEggs, not a dinosaur id. The master id read from that entry is
        // 1-based, hence the -1 when indexing dinosaurMasters: master id 5 reads element 4.
        int eggsDBID = nest.cEggs[id].cData.dinosaurMasId;
        _eggs = DApiReceiverData.dinosaurMasters[eggsDBID - 1];

        _nest = nest;

        //アンカーカメラ設置
        SetAnchorCamera(Page_Kind.MAIN);

        _title.text = _eggs.name;

        //ステージに入ることでgameObjectが消えるのでレンダーキュー修正必要(ステージに入るタイミングをプレハブダウンロードに変えれば直ると思われ)
        ChangeRenderQueue changer = _sSprite.gameObject.GetComponent<ChangeRenderQueue>();
        // The sprite is drawn 10 above the panel's starting render queue so it appears over the
        // dialog: a panel starting at 3000 gives 3010. ChangeQueue applies it one frame later.
        int rq = base.gameObject.GetComponent<UIPanel>().startingRenderQueue;
        rq += 10;
        StartCoroutine(ChangeQueue(rq));

        //ドラゴンの表示
        _sSprite.AnimFrame = 0f;
        _sSprite.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, eggsDBID, Dinosaur.Generation.GENERATION_1ST);
        // Start and end frames are set to the same value, taken from the fifth motion entry, so
        // one still frame is shown.
        _sSprite._startAnimeFrame = _eggs.motion.startFlame[4];
        _sSprite._endAnimeFrame = _sSprite._startAnimeFrame;
        _sSprite.PlayCount = 0;
        _sSprite.ResetAnimationStatus();
        _sSprite.Play();

        //チュートリアル中か？
        CheckTutorial();
    }

    /// <summary>
    /// クエリの修正
    /// </summary>
    /// <param name="rq"></param>
    /// <returns></returns>
    IEnumerator ChangeQueue(int rq)
    {
        // Waits one frame before applying the render queue computed in Initalize.
        yield return null;

        ChangeRenderQueue changer = _sSprite.gameObject.GetComponent<ChangeRenderQueue>();
        changer.ChangeQueue(rq);
    }

    /// <summary>
    /// ボタンを押した時に受け取る関数
    /// </summary>
    /// <param name="val"></param>
    void ButtonMessageReceiver(string val)
    {
        if (Dialog.BusyDialog() == true)
        {
            return;
        }

        switch (val)
        {
            case "SetButton":
                // A false result swallows the press. For placing, TutorialAction may also advance
                // the tutorial step.
                if (TutorialAction(Button_Kind.PLACE) == false)
                {
                    return;
                }
                // Starts the dragon move on the nest for this egg index, then closes the dialog.
                PlaceButtonAction();
                CloseDialog();
                break;
            case "SellButton":
                if (TutorialAction(Button_Kind.SELL) == false)
                {
                    return;
                }
                // Selling leaves this dialog open and passes its GameObject to the sell dialog.
                SellButtonAction();
                break;
			case "Close":
                if (TutorialAction(Button_Kind.CLOSE) == false)
                {
                    return;
                }
                CloseDialog();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 配置ボタンを押した時に受け取る関数
    /// </summary>
    private void PlaceButtonAction()
    {
        _nest.MStartMoveDragon(eggsID);
    }

    /// <summary>
    /// 売却ボタンを押した時に受け取る関数
    /// </summary>
    private void SellButtonAction()
    {
        // The sell price is half the egg's coin cost, rounded down by integer division: 101 coins
        // sells for 50.
        int value = _nest.cEggs[eggsID].cMaster.coinsToBuy / 2;
        MainGUI.GetMainGUI().SetSellDialog(SellDialog.SellType.Egg,value,this.gameObject);
    }

    private void SellDinosaur()
    {
        // Removes the egg by index, calls MSleepObject(true) on the nest, then closes.
        _nest.MSellEgg((uint)eggsID);
        _nest.MSleepObject(true);

        CloseDialog();
    }

    /// <summary>
    /// チュートリアルチェック
    /// </summary>
    /// <returns></returns>
    bool CheckTutorial()
    {
        // The result is always true. The method's only effect is showing the arrow when one of the
        // three egg-placing events is on tutorial step 3.
        bool isSelectable = true;

        if (TutorialController.InTutorialNow() == true)
        {
            switch (TutorialController.GetCurrentTutorialEvent())
            {
                case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG://アドベンチャー2回目
                case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_2://トレーニング
                case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_3:
                    if(TutorialController.tutorialCount == 3)
                    {
                        _arrow.SetActive(true);
                    }
                    break;
            }
        }

        return isSelectable;
    }

    /// <summary>
    /// チュートリアルアクション
    /// </summary>
    /// <param name="kind"></param>
    /// <returns></returns>
    bool TutorialAction(Button_Kind kind)
    {
        // Outside the tutorial every button is allowed.
        bool isSelectable = true;

        if (TutorialController.InTutorialNow() == true)
        {
            int tutoEvent = TutorialController.GetCurrentTutorialEvent();

            //売るボタンはチュートリアル中は反応させない
            switch (kind)
            {
                // During the tutorial, sell and close are always refused.
                case Button_Kind.SELL:
                case Button_Kind.CLOSE:
                    return false;
                // Placing is allowed during the tutorial. On an egg-placing event at step 2, it
                // also makes sure the nest is set as the touch target and moves the count to 3.
                case Button_Kind.PLACE:

                    //フラグが満たされていたら、ダイアログを閉じる
                    switch (tutoEvent)
                    {
                        case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG://アドベンチャー2回目
                        case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_2://トレーニング
                        case (int)TutorialController.TutorialEvent.EVENT_PLACE_EGG_3:
                            if (TutorialController.tutorialCount == 2)
                            {
                                //タッチイベントが未設定なら、
                                if (ObjectCollider.goSelectedObject == null)
                                {
                                    //巣にタッチオブジェクトを登録する
                                    Nest nest = GameObjectList.nest.GetComponentInChildren<Nest>();
                                    ObjectCollider.goSelectedObject = nest.gameObject;
                                }

                                ++TutorialController.tutorialCount;
                                isSelectable = true;
                            }

                            break;
                        default:
                            break;
                    }

                    break;
                // Any other button kind is refused during the tutorial.
                default:
                    isSelectable = false;
                    break;
            }
        }

        return isSelectable;
    }

    /// <summary>
    /// The back key (Escape on Android, Backspace in the Windows or macOS editor) follows the same
    /// tutorial rule as the Close button.
    /// </summary>
    protected override void AndroidBackButton()
    {

        //バックキーが押された時だけ
        if ((Input.GetKeyDown(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) ||
            (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor) ||
            (Input.GetKeyDown(KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor))
        {
            if (TutorialAction(Button_Kind.CLOSE) == false)
            {
                return;
            }
            CloseDialog();

        }
    }

}
