/*
 * Runs the goals screen: it hides the main screen's root object, fills one grid with feature goals
 * (feature 1 or 2) and another with event goals (feature 0), and shows badge counts for the tab
 * that is not selected. Init must run first, because it stores the root object, counts the badges
 * and sets the tutorial close lock, and Start later localizes the labels and starts two coroutines
 * that add one GoalItem per frame. Clearing a goal goes through RepositionList, which opens the
 * reward dialog, removes the item and adds any goals this releases. The hint links in OnGoHint and
 * the Make/Go methods wait for the loading overlay, then either reactivate the main root or create
 * another screen, and most of them destroy this one. closeFlag and isRewardDialogOpen decide when
 * the close button and the back key may leave the screen.
 */
using UnityEngine;
using DinosaurLib;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GoalGUI : MonoBehaviour
{
    /// <summary>
    /// Has the same form as the paths given to Resources.Load in the rest of this class.
    /// </summary>
    public const string PB_PATH = "Prefab/Dialog/GoalDialog";
    /// <summary>
    /// Assigned at the end of Start and set to null in OnDisable, so GetGoalGUI returns null before
    /// the first Start and after the screen is disabled.
    /// </summary>
    public static GoalGUI instance;  

	/// <summary>
	/// Holds the items whose master feature is 1 or 2. The grid's parent is switched on and off as
	/// the feature page, and the grid's grandparent carries the UIScrollView that Reposition
	/// resets.
	/// </summary>
	[SerializeField] private UIGrid featureGrid;
	/// <summary>
	/// Holds every item whose feature is not 1 or 2, with the same parent and scroll-view layout as
	/// featureGrid.
	/// </summary>
	[SerializeField] private UIGrid eventGrid;
    private GameObject _rootObject;
    /// <summary>
    /// Created again with one free slot and a maximum of one each time Init runs.
    /// </summary>
    public static System.Threading.Semaphore _pool;
    public GoalCategoryTab tab;
    /// <summary>
    /// The tab that the last ShowGoalView drew. The new-icon refresh runs only when the selected
    /// tab differs from it.
    /// </summary>
    private GoalCategoryTab.TAB oldtab;
    public UISprite _progress;
    public UILabel _featureValue;
    public UILabel _bagValue;
    public GameObject _arrow;
    public UILabel underAnnounce;
    /// <summary>
    /// Gates both the close button and the back key. It is set to false while the tutorial still
    /// has an unclaimed cleared goal.
    /// </summary>
    private bool closeFlag = true;

    /// <summary>
    /// These four counters are reset and rebuilt by CountBudgeNumberMain, and SetStatus reads them
    /// to choose the badge on the other tab.
    /// </summary>
    private int featureClearNo;
    private int eventClearNo;
    private int eventNewNo;
    private int eventAppearNo;
    /// <summary>
    /// True from SetGoalRewardDialog until OnCloseGoalRewardDialog, and AndroidBackButton ignores
    /// the key while it is set.
    /// </summary>
    private bool isRewardDialogOpen;

	/// <summary>
	/// Filled by the list coroutines and by RepositionList, and DeliteTempGoalList removes entries
	/// from them. ShowGoalView skips null entries.
	/// </summary>
	private List<GoalItem> featureGoalItems;
	private List<GoalItem> eventGoalItems;

    [SerializeField] private UILabel goalText;
    [SerializeField] private UILabel featureText;
    [SerializeField] private UILabel eventText;

    /// <summary>
    /// The player level taken at Init. RepositionList compares it with the current level to notice
    /// a level-up after a goal is cleared.
    /// </summary>
    private int playerLv;
      	
    //-----------------------------------------------
    //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
    // MonoBehaviour default methods.
    //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
	public void Init(GameObject rootObj)
    {
        // A new semaphore with one permit replaces any earlier one held in the static field.
        _pool = new System.Threading.Semaphore(1, 1);
        CameraRevise.Revise(GetComponent<UIRoot>());
        playerLv = CalcPlayerLv.CalcLv();

		// _rootObject must be stored before AddStatusPanel, because the status panel is given it.
		_rootObject = rootObj;
		// The main screen stays hidden while goals are shown. Close and the navigation coroutines
		// reactivate it.
		_rootObject.SetActive (false);
		AddStatusPanel ();

        // The badges start hidden and stay hidden until SetStatus runs for the tab being shown.
        _progress.gameObject.SetActive(false);
        _bagValue.gameObject.transform.parent.gameObject.SetActive(false);
        _featureValue.gameObject.transform.parent.gameObject.SetActive(false);
        // The clear counters must exist before TutorialRewardCheck reads featureClearNo and
        // eventClearNo.
        CountBudgeNumberMain();
        // During the tutorial with a cleared goal still unclaimed, closing is locked and the arrow
        // is hidden. Otherwise CheckTutorial shows the arrow when a tutorial is running.
        if (!TutorialRewardCheck())
        {
            CheckTutorial();
        }
        else
        {
            closeFlag = false;
            _arrow.gameObject.SetActive(false);
        }

	}
    public static GoalGUI GetGoalGUI()
    {
        return instance;
    }
	//---------------------------------------------------
	void Awake()
	{
        // Hides the arrow before Init, and Init or the reward dialog close may show it again.
        _arrow.gameObject.SetActive(false);
    }
    //---------------------------------------------------
    void Update()
    {
        // Polls the back key once per frame.
        AndroidBackButton();
    }
    //---------------------------------------------------
    void ReturnTips(AccountManager.ActionRetureKind kind)
    {
        // Raised through AccountManager.returnTips while this component is enabled. The alert's
        // action leaves for the tips screen.
        SetOKDinalog(Dialog.ICON_TYPE.Cancel,
            Localization.Get("ReturnTipsNetworkTitle"),
                    Localization.Get("ReturnTipsNetworkWord"), false, new System.Action(ReturnTipsGo));

    }
    void ReturnTipsGo()
    {
        // Creates the tips screen, then destroys the whole root hierarchy that contains this GUI,
        // not just this object.
        TipsGUI.CreateTipsGui();
        Destroy(gameObject.transform.root.gameObject);
    }
    void SetOKDinalog(Dialog.ICON_TYPE type, string title, string ward, bool fireworks = false, System.Action action = null)
    {
        GameObject obj;
        // Builds a one-button alert under this object through Dialog.SetDialogPostion. It is
        // always initialized with the Exclamation icon and the SHOP page kind, and the given
        // action is passed on.
        obj = Instantiate(Resources.Load("Prefab/AlertDialog/AlertBt1Dialog")) as GameObject;
        Dialog.SetDialogPostion(obj, gameObject.transform);
        AlertBt1Dialog script = obj.GetComponent<AlertBt1Dialog>();
        script.Initalize(Dialog.ICON_TYPE.Exclamation, title, ward, Dialog.Page_Kind.SHOP, action, true);
    }
    //---------------------------------------------------
    void OnEnable()
    {
        // The subscription here and the removal in OnDisable keep ReturnTips bound only while the
        // screen is active.
        AccountManager.returnTips += ReturnTips;
    }
    //---------------------------------------------------
    void OnDisable()
    {
        // When the screen goes away it also refreshes GoalsDirector's active goal list and clears
        // the static instance.
        GoalsDirector.SetActiveGoalList();
        AccountManager.returnTips -= ReturnTips;
        instance = null;
    }

    //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
    // ゴール一覧の描画
    //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
    void ShowGoalView()
    {
        // Only the parent of the selected tab's grid stays active. The other page is hidden, not
        // destroyed.
        if (GoalCategoryTab.selectTab == GoalCategoryTab.TAB.FEATURE)
        {
            featureGrid.gameObject.transform.parent.gameObject.SetActive(true);
            eventGrid.gameObject.transform.parent.gameObject.SetActive(false);

            // Because this check runs only on a real tab switch, calling ShowGoalView again for
            // the same tab does not refresh the icons.
            if (oldtab != GoalCategoryTab.TAB.FEATURE)
            {
				foreach(var item in featureGoalItems)
				{
					if(item != null)
					{
                    	item.SetUpdateNewIconStatus();
					}
                }
            }
        }
        else
        {
            featureGrid.gameObject.transform.parent.gameObject.SetActive(false);
            eventGrid.gameObject.transform.parent.gameObject.SetActive(true);
            
            if (oldtab != GoalCategoryTab.TAB.EVENT)
            {
				foreach (var item in eventGoalItems)
				{
					if(item != null)
					{
                    	item.SetUpdateNewIconStatus();
						// Event items also replay their increment display on a switch, and feature
						// items do not.
						item.ShowIncrement();
					}
				}
            }
        }
        // Updates the badge that belongs to the tab that is not shown.
        SetStatus();
		// Passing true makes Reposition also reset the scroll view, so the new page starts at its
		// top.
		StartCoroutine(Reposition(true));
        // Recorded after drawing, so the next call can tell whether the tab changed.
        oldtab = GoalCategoryTab.selectTab;
    }
    //-----------------------------------------------
    private IEnumerator SetFeatureGoalLists()
    {
        // Building starts one frame later, after Start has finished.
        yield return null;
		featureGoalItems = new List<GoalItem>();
		featureGoalItems.Clear();

		int i = 0;
        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        // 孵化・繁殖短縮ゴールを生成
        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        List<DinosaurLib.MasterGoal> speedUpGoal = EggGoalManager.GetHatchGoalList();
        // A null result from either manager becomes an empty list, so AddRange and the Count check
        // below work.
        if (speedUpGoal == null) { speedUpGoal = new List<DinosaurLib.MasterGoal>(); }
        List<DinosaurLib.MasterGoal> brSpeedUpGoal = BreedingSpeedUpGoalManager.GetBreedGoalList();
        if (brSpeedUpGoal == null) { brSpeedUpGoal = new List<DinosaurLib.MasterGoal>(); }
        // Egg and breeding speed-up goals are merged and sorted together.
        speedUpGoal.AddRange(brSpeedUpGoal);
		if (0 < speedUpGoal.Count)
        {
            // Numbers are zero-padded to four digits so that string order matches number order.
            // Priority 5 becomes "0005" and sorts before 12 ("0012"), where "5" would sort after
            // "12". Ties are broken by newest rewardGoalBeginTime first, then reward type and then
            // attribute.
            var m_speedUpGoal =
                from x in speedUpGoal

                orderby string.Format("{0:D4}", x.priority),
                x.rewardGoalBeginTime.Ticks descending,
                string.Format("{0:D2}", x.rewardGoalType), //孵化ゴールか繁殖ゴールにしたい
                string.Format("{0:D4}", x.attribute)

                select x;

            foreach (DinosaurLib.MasterGoal mg in m_speedUpGoal)
            {
                // rewardGoalType 1 marks an egg speed-up goal, and any other value is treated as a
                // breeding speed-up goal.
                bool isEggFlag = mg.rewardGoalType == 1 ? true : false;
				// These items are not added to featureGoalItems, so the tab-switch refresh and
				// DeliteTempGoalList's list search do not see them.
				GoalItem item = AddGoalList(mg, isEggFlag, isEggFlag == false);
                item.ShowIncrement();
                // Each item is laid out and the coroutine waits a frame, so the list fills in
                // visibly one row at a time.
                StartCoroutine(Reposition());
				yield return null;
            }
        }
        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        // サーバからのゴールリストの生成
        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        var m_viewItems =
            from goals in DinosaurLib.DApiReceiverData.masterGoals
            where goals.items != null
            from x in goals.items
            where x.feature == 1 || x.feature == 2  // 就任 or 称号
            where x.IsActive()

            orderby string.Format("{0:D4}", x.GetGoalFinishNo()) descending,
            string.Format("{0:D4}", x.priority),
            string.Format("{0:D4}", x.level),            
            string.Format("{0:D4}", x.releaseArea),
            string.Format("{0:D4}", x.id)

            select x;
		i = 0;
        if (m_viewItems != null)
        {
            foreach (DinosaurLib.MasterGoal master in m_viewItems)
            {
                // A limited goal is shown only if the player has a record for it and either its
                // time window is open or it is finished at 2, which is the state CountBudgeNumber
                // counts as cleared.
                if (GoalsDirector.CheckLimitedGoal(master))
                {
                    DinosaurLib.PlayerGoalInfo playerGoalInfo = GoalsDirector.GetPlayerGoalInfoFromMasterGoal(master);
                    if (playerGoalInfo == null)
                    {
                        continue;
                    }
                    else
                    {
                        if (!GoalsDirector.LimitedTimeAppear(master) && playerGoalInfo.finish != 2)
                        {
                            continue;
                        }
                    }
                }
                // Announce-only goals drop out once the goal they announce has been released; see
                // IsAnnounceGoalAppear.
                if (!IsAnnounceGoalAppear(master))
                {
                    continue;
                }
                GoalItem item = AddGoalList(master, false, false);
                item.ShowIncrement();
                featureGoalItems.Add(item);
                yield return null;
                // The wait above lets the new child settle. Only the first item also resets the
                // scroll view, and later items just reposition.
                if (i == 0)
                {
                    StartCoroutine(Reposition(true));
                }
                else
                {
                    StartCoroutine(Reposition());
                }
                i++;
            }
            // A final layout pass runs after all items are added, and the one after the block also
            // runs when there were none.
            StartCoroutine(Reposition());
            yield return null;
        }
        StartCoroutine(Reposition());
    }
    //-----------------------------------------------
	private IEnumerator SetEventGoalLists()
    {
        yield return null;
		// The event list is rebuilt from scratch whenever this coroutine runs. It runs in parallel
		// with the feature coroutine and alternates frames with it.
		eventGoalItems = new List<GoalItem>();
		eventGoalItems.Clear();

        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        // サーバからのイベントリストの生成
        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        var m_viewItems =
            from goals in DinosaurLib.DApiReceiverData.masterGoals
            where goals.items != null
            from x in goals.items
            where x.feature == 0
            where x.IsActive()

            orderby string.Format("{0:D4}", x.GetGoalFinishNo()) descending,
            string.Format("{0:D4}", x.priority),
            string.Format("{0:D4}", x.level),
            string.Format("{0:D4}", x.releaseArea),
            string.Format("{0:D4}", x.id)

            select x;
        // The query is lazy. It keeps active feature-0 goals in the same order as the feature list
        // and is evaluated by the foreach, after this extra frame.
        yield return null;
		int i = 0;
        if (m_viewItems != null)
        {
            foreach (DinosaurLib.MasterGoal master in m_viewItems)
            {
				if(GoalsDirector.CheckLimitedGoal(master))
				{
					DinosaurLib.PlayerGoalInfo playerGoalInfo = GoalsDirector.GetPlayerGoalInfoFromMasterGoal(master);
					if(playerGoalInfo == null)
					{
						continue;
					}
					else
					{
						if(!GoalsDirector.LimitedTimeAppear(master) && playerGoalInfo.finish != 2)
						{
							continue;
						}
					}
				}
				if(!IsAnnounceGoalAppear(master))
				{
					continue;
				}
                // Applies the same limited-time and announce filters as the feature list. Items go
                // under eventGrid because their feature is 0.
                GoalItem item = AddGoalList(master, false, false);
                eventGoalItems.Add(item);
                StartCoroutine(Reposition());
				yield return null;
				// After the first event item, the scroll view above featureGrid is reset, not the
				// one above eventGrid.
				if(i == 0)
				{
					UIScrollView scrView = featureGrid.gameObject.transform.parent.parent.gameObject.GetComponent<UIScrollView>();
					scrView.ResetPosition();
				}
				i++;
            }
        }
    }
	/// <summary>
	/// Returns false only for an ANNOUNCE_ONLY goal whose announced goal is already released. All
	/// other goals, and announce goals with count 0 or an unknown target, return true.
	/// </summary>
	private bool IsAnnounceGoalAppear(DinosaurLib.MasterGoal master)
	{
		bool ret = true;
		// For this type, count holds the id of another master goal instead of a quantity.
		if (master.type == (int)GoalsDirector.GOAL_TYPE.ANNOUNCE_ONLY)
		{
			if(master.count != 0)
			{
				// Example: count 305 looks up master 305, and if its parentId passes
				// CheckReleaseGoal, this announcement is hidden.
				int releaseId = (int)master.count;
				DinosaurLib.MasterGoal releaseMaster = GoalsDirector.GetMasterGoalFromId(releaseId);
				if(releaseMaster != null)
				{
					ret = !GoalsDirector.CheckReleaseGoal(releaseMaster.parentId);
					if(ret == false)
					{
						// A hidden announcement is also marked finish 1, the same value a received
						// reward sets, so later counts stop treating it as open.
						DinosaurLib.PlayerGoalInfo playerData = GoalsDirector.GetPlayerGoalInfoFromMasterGoal(master);
						playerData.finish = 1;
					}
				}
			}
		}	
		return ret;
	}
    //-----------------------------------------------
	private GoalItem AddGoalList(DinosaurLib.MasterGoal master, bool eggSpeedUpGoal, bool breedingSpeedUpGoal)
    {
        // Regular goals use the player's stored record. Speed-up goals get a new record built
        // below.
        DinosaurLib.PlayerGoalInfo playerGoalInfo = GoalsDirector.GetPlayerGoalInfoFromMasterGoal(master);

        // A regular goal with no player record makes no item and returns null, so callers get
        // null.
        if(playerGoalInfo == null && !eggSpeedUpGoal && !breedingSpeedUpGoal)
        {
			return null;
        }
        // The speed-up state arrays are indexed by attribute minus one, so attribute 1 reads index
        // 0.
        if(eggSpeedUpGoal)
        {
            playerGoalInfo = new DinosaurLib.PlayerGoalInfo();
            playerGoalInfo.finish = DinosaurLib.DApiReceiverData.playerData.hatchGoal[master.attribute - 1];
        }
        else if(breedingSpeedUpGoal)
        {
            playerGoalInfo = new DinosaurLib.PlayerGoalInfo();
            playerGoalInfo.finish = DinosaurLib.DApiReceiverData.playerData.breedingSpeedUpGoal[master.attribute - 1];
        }

		GameObject obj;
        // The item is parented by the master's feature, so it lands in the matching grid whichever
        // list added it.
        obj = Instantiate(Resources.Load("Prefab/Dialog/GoalItem")) as GameObject;
		if(master.feature == 1 || master.feature == 2)
        {
			obj.transform.parent = featureGrid.gameObject.transform;
        }
        else
        {
			obj.transform.parent = eventGrid.gameObject.transform;
        }
        // A finish of 0 gives the prefix "1" and any other finish gives "0". When a grid sorts by
        // name, cleared or received goals therefore come before open ones.
        string strKind = playerGoalInfo.finish == 0 ? "1" : "0"; //未、クリア＞完了
        strKind += string.Format("{0:d4}{1:d4}{2:d4}", master.priority, master.level, master.releaseArea);
		// Example: finish 0, priority 3, level 12, releaseArea 2 and id 57 give the name
		// "1000300120002List0057".
		obj.name = string.Format("{0}List{1:d4}", strKind, master.id);        
        // The local transform is reset after reparenting, so the item starts at the grid origin
        // until Reposition lays it out.
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;
		GoalItem goalItem = obj.GetComponent<GoalItem>();
        goalItem.Initalize(master, playerGoalInfo, gameObject, eggSpeedUpGoal, breedingSpeedUpGoal);

        // A DateTime whose ToBinary is 0 is the default, never-viewed value. The first display
        // stamps it with the game's PST time, which CountBudgeNumber also checks.
        if (playerGoalInfo.viewTime.ToBinary() == 0)
        {
            playerGoalInfo.viewTime = DinoDateTime.GetDinosaurPstTime();
        }
        return goalItem;
    }
	//-----------------------------------------------
	private void CountBudgeNumberMain()
	{
        // All four counters are recomputed from zero on each call, so repeated calls do not add
        // up.
        featureClearNo = 0;
        eventClearNo = 0;
        eventNewNo = 0;
        eventAppearNo = 0;

        // Every goal in every group is visited. Groups with null items and goals with no player
        // record are skipped.
        for (int i = 0; i < DinosaurLib.DApiReceiverData.masterGoals.Length; ++i)
        {
            DinosaurLib.MasterGoal[] receiveItems;
            receiveItems = DinosaurLib.DApiReceiverData.masterGoals[i].items;
            if (receiveItems == null)
            {
                continue;
            }
            for (int j = 0; j < receiveItems.Length; ++j)
            {
                DinosaurLib.PlayerGoalInfo playerGoalInfo = GoalsDirector.GetPlayerGoalInfoFromMasterGoal(receiveItems[j]);

                if (playerGoalInfo == null)
                {
                    continue;
                }
				CountBudgeNumber(receiveItems[j], playerGoalInfo);
            }
        }
		// Speed-up rewards are not in masterGoals, so their obtained counts from the two managers
		// are added to the feature count here.
		featureClearNo += EggGoalManager.ObtainedRewardNumber();
        featureClearNo += BreedingSpeedUpGoalManager.ObtainedRewardNumber();
	}
    //-----------------------------------------------
    private void SetStatus()
    {
        // All three badges are hidden first, and at most one is shown again below.
        _progress.gameObject.SetActive(false);
        _featureValue.gameObject.transform.parent.gameObject.SetActive(false);
        _bagValue.gameObject.transform.parent.gameObject.SetActive(false);
        // On the feature tab, the badge describes the event tab. Cleared count wins, then "!" for
        // new goals, then the progress sprite for goals in progress. Example: eventClearNo 0 and
        // eventNewNo 2 show "!".
        if (GoalCategoryTab.selectTab == GoalCategoryTab.TAB.FEATURE)
        {
            if (eventClearNo > 0)
            {
                _bagValue.gameObject.transform.parent.gameObject.SetActive(true);
                _bagValue.text = eventClearNo.ToString();
            }
            else if (eventNewNo > 0)
            {
                _bagValue.gameObject.transform.parent.gameObject.SetActive(true);
                _bagValue.text = "!";
            }
            else if (eventAppearNo > 0)
            {
                _progress.gameObject.SetActive(true);
            }
        }
        else
        {
            // On the event tab, only the feature clear count is shown, and nothing is shown when
            // it is zero.
            if (featureClearNo > 0)
            {
                _featureValue.gameObject.transform.parent.gameObject.SetActive(true);
                _featureValue.text = featureClearNo.ToString();
            }
        }
    }
	//-----------------------------------------------
	public void CallReposition()
	{
        // A public entry point so other objects can ask for a layout pass on the selected grid.
        StartCoroutine(Reposition());
	}
	//-----------------------------------------------
	private IEnumerator Reposition(bool viewUpdate = false)
	{
        // The one-frame wait lets items added or destroyed this frame settle before the grid
        // measures its children. Unity removes destroyed objects at the end of the frame.
        yield return null;
		// Only the selected tab's grid is laid out, and the hidden grid is left as it is.
		if (GoalCategoryTab.selectTab == GoalCategoryTab.TAB.FEATURE)
		{
			featureGrid.Reposition();
		}
		else
		{
			eventGrid.Reposition();
		}
        // With viewUpdate, the scroll view two levels above the selected grid is reset to its
        // start position.
        if (viewUpdate)
        {
            if (GoalCategoryTab.selectTab == GoalCategoryTab.TAB.FEATURE)
            {
                UIScrollView scrView = featureGrid.gameObject.transform.parent.parent.gameObject.GetComponent<UIScrollView>();
                scrView.ResetPosition();
            }
            else
            {
                UIScrollView scrView = eventGrid.gameObject.transform.parent.parent.gameObject.GetComponent<UIScrollView>();
                scrView.ResetPosition();
            }
        }
	}
    //-----------------------------------------------
    private void DelItemObject()
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during this
        // loop.
        for (int i = 0; i < featureGrid.transform.childCount; ++i)
        {
            GameObject childObject = featureGrid.transform.GetChild(i).gameObject;
            Destroy(childObject);
        }
    }
    //-----------------------------------------------
    private void AddStatusPanel()
    {
		GameObject statusBg;
		// Expects a child at "Camera/StatusBg" under this object, and the status panel is placed
		// there.
		statusBg  = gameObject.transform.Find("Camera/StatusBg").gameObject;
		GameObject obj;
		obj = Instantiate(Resources.Load("Prefab/Common/StatusPanel")) as GameObject;
		obj.transform.parent = statusBg.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = new Vector3(1, 1, 1);
		
		StatusPanel statusPanel = obj.GetComponent<StatusPanel> ();
        // The panel gets the main root and CallBackShop, so its shop request opens the VALUES shop
        // from this screen.
        statusPanel.Initalize(_rootObject, CallBackShop);
        // underAnnounce is set here, during Init, not in Start.
        underAnnounce.text = Localization.Get("GoalNoEggUnderDescription");
    }
	//-----------------------------------------------
	void Start()
    {
        // The labels are localized in Start, after Init has run.
        goalText.text = Localization.Get("MainGoals");
        featureText.text = Localization.Get("GoalPageFeature");
        eventText.text = Localization.Get("GoalPageEvent");

        // Matches the tab passed to Initalize, so the first feature view does not count as a tab
        // switch.
        oldtab = GoalCategoryTab.TAB.FEATURE;
        // ChangeTab is the tab's callback, so every switch recounts badges and redraws.
        tab.Initalize(GoalCategoryTab.TAB.FEATURE, ChangeTab);
		StartCoroutine(DisableNowLoading());

		// Both list coroutines run at once and each adds one item per frame.
		StartCoroutine(SetFeatureGoalLists());
		StartCoroutine(SetEventGoalLists());
        // The static instance is published only after the list building has started.
        instance = this;
    }
    //-----------------------------------------------
    private IEnumerator DisableNowLoading()
    {
        yield return StartCoroutine(NowLoading.DisableNowLoading(0));
    }
    //-----------------------------------------------
    public void ButtonMessageReceiver(string buttonName)
	{
        // Only "close" is handled, and any other button name is logged as an error.
        switch (buttonName) {
		case "close": 
            // While the tutorial close lock is on, the close button does nothing.
            if (!closeFlag) { return;}
			StartCoroutine(Close());
            break;

        default:
            DebugPlayMode.LogError("ERROR: GoalGUI.cs ButtonMessageReceiver() 登録されていないボタンからのメッセージング");
            break;
        }
        
    }
	//-----------------------------------------------
	private IEnumerator Close()
	{
		// The loading overlay is shown before the switch back to the main screen.
		yield return StartCoroutine(NowLoading.EnableNowLoading(false));
		// The main screen is restored before the tutorial step advances and before this screen is
		// destroyed.
		_rootObject.SetActive(true);
        TutorialAction();
		Destroy(gameObject);
	}

	//-----------------------------------------------
	private void ChangeTab()
	{
        // The counts are refreshed before ShowGoalView calls SetStatus.
        CountBudgeNumberMain();
		ShowGoalView();
	}
	//-----------------------------------------------
	public void RepositionList(GoalItem mg, bool complete)
	{
        // Called after a goal item is resolved. The counts are refreshed first so the reward
        // dialog and badges see the new state.
        CountBudgeNumberMain();

        // Stays null when mg is null or no new goals apply, and then nothing is added.
        List<DinosaurLib.MasterGoal> setGoalList = null;

        // 該当ゴールを消す or ゴール更新をキャンセル
        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        if (mg != null)
        {
            // complete true handles a cleared goal, and false asks GoalsDirector for the goals
            // tied to the goal's failure.
            if (complete)
            {
                // Outside the tutorial, a level-up replaces the release search with a search for
                // goals of the new level. Example: playerLv 5 and a current level of 6 set
                // playerLv to 6 and fetch the level-6 goals.
                if (!TutorialController.InTutorialNow())
                {
                    // プレイヤーレベルが上がったらゴールを探す
                    //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
                    if (playerLv < CalcPlayerLv.CalcLv())
                    {
                        // プレイヤーレベル更新
                        playerLv = CalcPlayerLv.CalcLv();

                        // 就任ゴール呼び出しのためにメインのマップチップ上に出現させる
                        GoalsDirector.ExclamationAppear();
                        // 新しいレベルのメインゴールを探す
                        setGoalList = GoalsDirector.GetNewLevelGoal(playerLv);

						// The reward dialog opens on both paths, after the new goals have been
						// looked up.
						SetGoalRewardDialog(mg);
                    }
                    else
                    {
                        // With no level-up, the goals released by clearing this goal's id are
                        // fetched.
                        SetGoalRewardDialog(mg);
                        // クリアしたゴールに関わるゴールを探す
                        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
                        setGoalList = GoalsDirector.GetNewReleaseGoal(mg.master.id);
                    }
                }
                else
                {
                    // In the tutorial, the reward dialog opens first, and playerLv is never
                    // updated here.
                    SetGoalRewardDialog(mg);
                    // In the tutorial, released goals are added only when the level has not risen.
                    if (playerLv >= CalcPlayerLv.CalcLv())
                    {
                        // クリアしたゴールに関わるゴールを探す
                        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
                        setGoalList = GoalsDirector.GetNewReleaseGoal(mg.master.id);
                    }
                }
            }
            else
            {
                // A failed goal releases its own follow-up goals through GoalsDirector.
                setGoalList = GoalsDirector.FailReleaseGoalList(mg.master.id);
            }
            
        }
		// The resolved item is removed from its list and destroyed before new items are added.
		DeliteTempGoalList(mg);
		//_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        // 新しいゴールを一時リストに追加
        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        if (setGoalList != null)
        {
            // Only goals that pass CanViewItem become items, and each goes to the list that
            // matches its feature.
            foreach (DinosaurLib.MasterGoal setGoal in setGoalList)
            {
                if (CanViewItem(setGoal))    // 表示するゴールか
                {
                    GoalItem item = AddGoalList(setGoal, false, false);
                    item.ShowIncrement();
                    // feature 1 or 2 goes to the feature tab, and every other value goes to the
                    // event tab.
                    if (setGoal.feature == 1 || setGoal.feature == 2)    // 表示するタブ
                    {
                        // Sets the grid to sorted so the name built in AddGoalList decides where
                        // the new item appears.
                        featureGrid.sorted = true;
						featureGoalItems.Add(item);
                    }
                    else
                    {
                        eventGrid.sorted = true;
						eventGoalItems.Add(item);
                    }
                }
            }

            // A single layout pass runs after all new items are added.
            CallReposition();
        }
	}
    //-----------------------------------------------
    //-----------------------------------------------
    private bool CanViewItem(DinosaurLib.MasterGoal mg)
    {
        // A goal with no player data is never shown.
        DinosaurLib.PlayerGoalInfo playerGoalInfo = mg.GetPlayerData();
        if (playerGoalInfo == null)
        {
            return false;
        }
        
        int nowLv = CalcPlayerLv.CalcLv();
        // The goal must meet the level, expansion, cleared-area, max-level and league gates before
        // its state is checked.
        if (nowLv >= mg.level &&
            GoalsDirector.CheckExpandGoal(mg) &&
            mg.releaseArea <= Battle.BattleInfo.CalClearAreaId() &&
            GoalsDirector.CheckMaxLevelGoal(mg, playerGoalInfo, nowLv) &&
            GoalsDirector.CheckLeagueIdGoal(mg, playerGoalInfo)
            )
        {
            // A goal finished at 2 is shown even outside its time windows.
            if (playerGoalInfo.finish == 2)
            {
                return true;
            }
            // Otherwise the goal must not be failed, any limited and event windows must be open,
            // and it must not be finished at 1.
            if (GoalsDirector.CheckFailGoal(mg))
            {
                if (!GoalsDirector.CheckLimitedGoal(mg) || GoalsDirector.LimitedTimeAppear(mg))
                {
                    if (!GoalsDirector.CheckEventLimitedGoal(mg) || GoalsDirector.EventLimitedTimeAppear(mg))
                    {
                        if (playerGoalInfo.finish != 1)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    private void GetReward(GoalItem gItem)
    {
        // A goal whose reward is an egg goes through the nest instead of the reward dialog.
        if (gItem.master.acqEgg != 0)
        {
            GetEggReward(gItem);
            return;
        }

        // Any other reward uses the regular completion path.
        RepositionList(gItem, true);
    }
    private void OnSkipGoal(GoalItem item)
    {
        // The finish dialog is told the jewel cost of skipping this goal.
        GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefab/AlertDialog/FinishDialog"));
        SetDialogPostion(dialog);
        FinishDialog script = dialog.GetComponent<FinishDialog>().Initalize(
            item.master.CalcSkipJewel(),
            null,
            FinishDialog.ObjectType.Goal);

        // The skip runs only if the dialog raises OnOk, and closing it any other way leaves the
        // goal as it is.
        script.OnOk += () =>
        {
            item.Skip();
        };
    }

    private void OnGoHint(DinosaurLib.MasterGoal mg)
    {
        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        // ゴール装飾でメインへ行けるゴールの場合
        //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        GoalsDirector.GO_LINK goLink = GoalsDirector.GetGoLink(mg.type);

        // Starts as NO, and only the breeding and seine cases below replace it.
        SortUI.DINOSAUR_ATTRIBUTE attribute = SortUI.DINOSAUR_ATTRIBUTE.NO;

        // The link is chosen from the goal type. Each case either starts a page change or performs
        // the action for that link.
        switch (goLink)
        {
            // ショップに飛ぶ
            case GoalsDirector.GO_LINK.SHOP_EGG_ATTRIBUTE:
                GoShopPageEgg(CategoryTab.TAB.EGG, (SortUI.DINOSAUR_ATTRIBUTE)mg.attribute);
                break;
            case GoalsDirector.GO_LINK.SHOP_EGG:
                GoShopPageEggDetail(mg.attribute);
                break;
            case GoalsDirector.GO_LINK.SHOP_HABITAT:
                GoShopPage(CategoryTab.TAB.HABITAT, SortUI.VALUE_ATTRIBUTE.NO);
                break;
            case GoalsDirector.GO_LINK.SHOP_BUILDING:
                GoShopPage(CategoryTab.TAB.BUILDING, SortUI.VALUE_ATTRIBUTE.NO);
                break;
            case GoalsDirector.GO_LINK.SHOP_EXPAND:
                GoShopPage(CategoryTab.TAB.EXPAND, SortUI.VALUE_ATTRIBUTE.NO);
                break;
            case GoalsDirector.GO_LINK.SHOP_DECOR:
                GoShopPage(CategoryTab.TAB.DECOR, SortUI.VALUE_ATTRIBUTE.NO);
                break;
            case GoalsDirector.GO_LINK.SHOP_VALUES:
                GoShopPage(CategoryTab.TAB.VALUES, SortUI.VALUE_ATTRIBUTE.NO);
                break;
            // アドベンチャー
            case GoalsDirector.GO_LINK.ADVENTURE:
                GoAdventurePage();
                break;
            // ソーシャル
            case GoalsDirector.GO_LINK.SOCIAL:
                GoSocialPage();
                break;
            // 進化神殿
            case GoalsDirector.GO_LINK.EVOLUTION:
                GoEvolutionTemple();
                break;
            // アルバム
            case GoalsDirector.GO_LINK.COLLECTION_REWARD:
                GoCollectionReward();
                break;
            // 繁殖場に飛ぶ            
            case GoalsDirector.GO_LINK.BREEDING_CAVE:
				// Breeding defaults to FIRE when the goal names no attribute.
				attribute = SortUI.DINOSAUR_ATTRIBUTE.FIRE;
				// For NUM_BREED_ATTRIBUTE, attribute is an attribute id. For other types, a
				// positive attribute is a dinosaur master id whose own attribute is looked up.
				if(mg.type == (int)GoalsDirector.GOAL_TYPE.NUM_BREED_ATTRIBUTE)
				{
					attribute = (SortUI.DINOSAUR_ATTRIBUTE)mg.attribute;
				}
				else if(mg.attribute > 0)
				{
					// Example: a goal with attribute 42 uses dinosaur master 42's
					// dinosaurAttributeId.
					attribute = (SortUI.DINOSAUR_ATTRIBUTE)Dinosaur.GetMasterData(mg.attribute).dinosaurAttributeId;
				}
                StartCoroutine(GoBreedingCave(attribute));
                break;
            case GoalsDirector.GO_LINK.BREEDING_HINT:
                // Stays 0 unless the goal names a specific dinosaur, and only then is that dragon
                // passed to the hint.
                int dragonId = 0;
                if (mg.type == (int)GoalsDirector.GOAL_TYPE.NUM_PLACE_DINOSAUR_ATTRIBUTE)
                {
					attribute = (SortUI.DINOSAUR_ATTRIBUTE)mg.attribute;
                }
                else if (mg.attribute > 0)
                {
                    attribute = (SortUI.DINOSAUR_ATTRIBUTE)Dinosaur.GetMasterData(mg.attribute).dinosaurAttributeId;
                    dragonId = mg.attribute;
                }
                // For NUM_PLACE_DINOSAUR_ATTRIBUTE, the attribute field is used directly and no
                // dragon id is passed.
                StartCoroutine(GoBreedingBoostHint(attribute, dragonId));
                break;
            // マップ上のオブジェクトフォーカス
            case GoalsDirector.GO_LINK.OBSTACLE:
                // attribute holds the obstacle master id to focus on.
                ObstacleDelete(mg.attribute);
                break;
            // メインでドラゴンが出現
            case GoalsDirector.GO_LINK.OVER_LV4_SPECIFIC_DINOSUAR:
                GotoDragonDialogWhenLessLv4(mg.attribute);
                break;
			case GoalsDirector.GO_LINK.EVOLVING_HINT:
				StartCoroutine(GoEvolvingHint(mg.attribute));
				break;
			//リーグのショップチラシ
			case GoalsDirector.GO_LINK.LEAGUE:
			{
				GoArenaBattlePage();
				break;
			}
			// クランルーム
			case GoalsDirector.GO_LINK.GUILD:
				GoClanRoom();
				break;
            // プレミアムセイン drecaでモンスター登場
            case GoalsDirector.GO_LINK.SEINE_GENERATING:
                // The attribute filter applies only to NUM_ATTRIBUTE_FOOD_PLANT goals, and other
                // types open with NO.
                attribute = SortUI.DINOSAUR_ATTRIBUTE.NO;
			    if(mg.type == (int)GoalsDirector.GOAL_TYPE.NUM_ATTRIBUTE_FOOD_PLANT)
			    {
				    attribute = (SortUI.DINOSAUR_ATTRIBUTE)mg.attribute;
			    }
                StartCoroutine(GoSeineGenerating(attribute));
                break;
            default:
                break;
        }
        // Runs after the switch, so a speed-up goal with a link may start both coroutines. Type 1
        // opens the nest finish dialog and type 2 opens the breeding finish dialog.
        if (mg.rewardGoalType == 1)
        {
            StartCoroutine(GotoNestFinishDialog(mg.attribute));
        }
        else if (mg.rewardGoalType == 2)
        {
            StartCoroutine(GotoBreedingCaveFinishDialog());
        }
    }

    private void GotoDragonDialogWhenLessLv4(int masterId)
    {
        // 対象ドラゴンのデータを探す
        List<DinosaurLib.DinosaurData> dinos = DinosaurLib.DApiReceiverData.dinosaurDatas.FindAll(dino => dino.dinosaurMasId == masterId);
        // Only owned dinosaurs with this master id are checked, and the first one with status 1
        // below level 4 is chosen.
        for (int i = 0; i < dinos.Count; i++)
        {
            DinosaurLib.DinosaurData findDino = dinos[i];
            // Dinosaurs with any other status are skipped.
            if (findDino.status == 1)
            {
                if (Dinosaur.CalcDinosaurLv(findDino.exp) < 4)
                {
                    StartCoroutine(GotoDragonDialog(findDino));
                    return;
                }
            }
        }
        // With no match, the screen just closes back to the main screen.
        StartCoroutine(Close());
    }
    //-----------------------------------------------
    /// <summary>
    /// ゴール報酬の孵化ゴールをクリアした際のダイアログのゴート処理
    /// </summary>
    /// <param name="dragonId"></param>
    /// <returns></returns>
    private IEnumerator GotoNestFinishDialog(int dragonId)
    {
        // The same pattern as the other main-screen links: show loading, set the MainGUI loading
        // flag, show the root, disable the main page UI, and hand this object to MainGUI.
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        MainGUI.GetMainGUI().loading = true;
        _rootObject.gameObject.SetActive(true);
        StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
        // This object is passed to MainGUI instead of being destroyed here.
        StartCoroutine(MainGUI.GetMainGUI().NestFromGoals(gameObject, dragonId));

	}
	//-----------------------------------------------
	private IEnumerator GotoBreedingCaveFinishDialog()
	{
		// The breeding version of the finish-dialog handoff. It takes no dragon id.
		yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        MainGUI.GetMainGUI().loading = true;
        _rootObject.gameObject.SetActive(true);
        StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
		StartCoroutine(MainGUI.GetMainGUI().BreedFinishDialogFromGoal(gameObject));
	}
	//-----------------------------------------------
    private IEnumerator GotoDragonDialog(DinosaurLib.DinosaurData dinosaurData)
    {
        // Hands the chosen dinosaur to MainGUI's dragon dialog.
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        MainGUI.GetMainGUI().loading = true;
        _rootObject.gameObject.SetActive(true);
        StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
        StartCoroutine(MainGUI.GetMainGUI().GotoDragonDialog(gameObject, dinosaurData));

    }
    //-----------------------------------------------
    private void SetGoalRewardDialog(GoalItem mg)
    {
        GameObject obj;
        // The dialog calls OnCloseGoalRewardDialog when it closes, and that clears
        // isRewardDialogOpen.
        obj = Instantiate(Resources.Load("Prefab/Dialog/GoalRewardDialog")) as GameObject;
        SetDialogPostion(obj);
        obj.GetComponent<GoalRewardDialog>().Initalize(mg.master, OnCloseGoalRewardDialog);
        // Set at once so the back key is ignored while the dialog is open.
        isRewardDialogOpen = true;
        // データサーバ側に孵化・繁殖短縮のゴール受け取りフラグを立てる
        if (mg.GetEggGoal())
        {
            EggGoalManager.SetReceiveReward(mg.master.attribute);
        }
		else if(mg.GetBreedingSpeedUpGoal())
		{
			BreedingSpeedUpGoalManager.SetReceiveReward(mg.master.attribute);
		}
        else
        {
            // A regular goal is marked received by setting its player record to finish 1. Speed-up
            // goals record this through their managers, keyed by attribute.
            mg.master.GetPlayerData().finish = 1;
        }
        SoundManager.PlaySE(SoundManager.SE_TYPE.GOAL_COMPLETE);
        // The limited flag is sent as 1 for a limited goal and 0 otherwise, both for effect
        // measurement and for the SDK event.
        EffectMeasureManager.AddGoalData(mg.master.id, GoalsDirector.CheckLimitedGoal(mg.master) ? 1 : 0);
        SdkEvent.GoalReward(mg.master, GoalsDirector.CheckLimitedGoal(mg.master) ? 1 : 0);
        // One fewer unclaimed reward is counted globally.
        --GoalsDirector.rewardNumber; //未受取、報酬数の更新
    }
    //-----------------------------------------------
    //-----------------------------------------------
    public void CreateShortageDialog(ShortageDialog.Value type, int needValue)
    {
        GameObject obj;
        obj = Instantiate(Resources.Load("Prefab/AlertDialog/ShortageDialog")) as GameObject;
        SetDialogPostion(obj);
		UIPanel cPanel = obj.GetComponent<UIPanel>();
		cPanel.renderQueue = UIPanel.RenderQueue.Explicit;
		// The explicit render queue starts this panel at 4500 instead of NGUI's automatic order,
		// so it draws above panels with lower queues.
		cPanel.startingRenderQueue = 4400 + 100;
        obj.GetComponent<ShortageDialog>().Initalize(type, needValue, gameObject, Dialog.Page_Kind.GOAL);
    }
    //-----------------------------------------------
    //-----------------------------------------------
    private void DeliteTempGoalList(GoalItem mg)
    {
        // A null item has nothing to remove.
        if(mg == null)
        {
            return;
        }
		// Holds -1 until the item is found in one of the lists.
		int idx = -1;
		if(featureGoalItems != null)
		{
			// The loop body never uses item, so the first pass decides. It returns right after
			// RemoveAt, so the list is not enumerated again after the change.
			foreach(var item in featureGoalItems)
			{
				// The item is destroyed and removed from the first list that contains it. If
				// featureGoalItems is empty, the loop does not run.
				idx = featureGoalItems.IndexOf(mg);
				if(idx >= 0)
				{
					DebugPlayMode.Log("DeliteTempGoalList featureGoalItems id:" + mg.master.id + " title:" + mg.master.title);
					Destroy (mg.gameObject);
					featureGoalItems.RemoveAt(idx);
					return;
				}
			}
		}
		if(eventGoalItems != null)
		{
			foreach(var item in eventGoalItems)
			{
				idx = eventGoalItems.IndexOf(mg);
				if(idx >= 0)
				{
					DebugPlayMode.Log("DeliteTempGoalList eventGoalItems id:" + mg.master.id + " title:" + mg.master.title);
					Destroy (mg.gameObject);
					eventGoalItems.RemoveAt(idx);
					return;
				}
			}
		}
        // リスト生成で登場できないものはチュートリアルで受取、リストに存在せずここに入っている
        if (mg.master.id == 0)
        {
            // An item found in neither list is destroyed only when its master id is 0, and any
            // other unlisted item is left in place.
            Destroy(mg.gameObject);
        }
    }
    private void OnCloseGoalRewardDialog(DinosaurLib.MasterGoal masterGoal)
    {
        // In the tutorial, the counts are rebuilt because other cleared goals may still be
        // waiting.
        if (TutorialController.InTutorialNow())
        {
			// 多数報酬を受けとる前に開いた場合の更新 
	        CountBudgeNumberMain();
            // With no unclaimed clears left, closing is unlocked and the arrow points the way out.
            // Otherwise the lock stays on.
            if (!TutorialRewardCheck())
            {
                closeFlag = true;
                _arrow.gameObject.SetActive(true);
            }
            else
            {
                closeFlag = false;
            }
        }
        else
        {
            closeFlag = true;
        }
		// The layout pass picks up the item removed in RepositionList.
		StartCoroutine(Reposition());
        isRewardDialogOpen = false;
    }
    //-----------------------------------------------
    void SetDialogPostion(GameObject setObject)
    {
		// Places a dialog under this object at its origin with unit scale.
		setObject.transform.parent = gameObject.transform;
        setObject.transform.localScale = new Vector3(1, 1, 1);
        setObject.transform.localRotation = new Quaternion(0, 0, 0, 0);
        setObject.transform.localPosition = new Vector3(0, 0, 0);

    }
	//-----------------------------------------------
	private void CountBudgeNumber(DinosaurLib.MasterGoal mg, DinosaurLib.PlayerGoalInfo pg)
	{
		// The level is read once per goal, inside the CountBudgeNumberMain loop.
		int nowLv = CalcPlayerLv.CalcLv();
		// These gates are the ones CanViewItem uses plus the parent release check, and the fail
		// check is applied before any count.
		if(
			nowLv >= mg.level &&
			GoalsDirector.CheckExpandGoal(mg) &&
			Battle.BattleInfo.CalClearAreaId() >= mg.releaseArea &&
			GoalsDirector.CheckMaxLevelGoal(mg, pg, nowLv) &&
            GoalsDirector.CheckLeagueIdGoal(mg, pg) &&
            GoalsDirector.CheckReleaseGoal(mg.parentId) &&
			GoalsDirector.CheckFailGoal(mg)
		)
		{
			// The new and in-progress counts require open limited and event windows. A goal never
			// viewed passes the event window check.
			if(!GoalsDirector.CheckLimitedGoal(mg) || GoalsDirector.LimitedTimeAppear(mg))
			{
				// A viewTime whose ToBinary is 0 counts as never viewed, which lets the goal be
				// counted even when its event window is closed.
				if(!GoalsDirector.CheckEventLimitedGoal(mg) || GoalsDirector.EventLimitedTimeAppear(mg) || pg.viewTime.ToBinary() == 0)
				{
					// An event goal with show 0 counts as new, which is what makes SetStatus show
					// "!".
					if(pg.show == 0 && mg.feature == 0)
					{
						++eventNewNo;
					}
					// An event goal counts as in progress when it has been shown, is not
					// announce-only or reward-get, and is not finished at 1.
					if(mg.type != (int)GoalsDirector.GOAL_TYPE.ANNOUNCE_ONLY && mg.type != (int)GoalsDirector.GOAL_TYPE.REWARD_GET && pg.show != 0 && mg.feature == 0 && pg.finish!=1)
					{
						++eventAppearNo;
					}
				}
			}
			// Finished at 2 counts as cleared for the tab that matches its feature, even outside
			// the time windows.
			if(pg.finish == 2)
			{
				if(mg.feature == 1 || mg.feature == 2)
				{
					++featureClearNo;
				}
				else
				{
					++eventClearNo;
				}
			}
		}		
	}
	bool CheckTutorial()
	{
		// Always returns true. The only effect is showing the arrow during the tutorial.
		bool ret = true;
		if (TutorialController.InTutorialNow())
		{
			_arrow.gameObject.SetActive(true);
		}
		
		return ret;
	}
	void TutorialAction()
	{
		if(TutorialController.InTutorialNow())
		{
			// Advances the tutorial on close. Some events move on only when tutorialCount is 1,
			// and others set tutorialCount to 2 instead of moving to the next event.
			switch(TutorialController.GetCurrentTutorialEvent()){
			case (int)TutorialController.TutorialEvent.EVENT_GOALS:
				// Example: at EVENT_GOALS with tutorialCount 1, closing moves the tutorial to
				// EVENT_BUY_HABITATS. With any other count, nothing changes.
				if(TutorialController.tutorialCount == 1)
				{
					TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_BUY_HABITATS);
				}
				break;
			case (int)TutorialController.TutorialEvent.EVENT_FINISH_HABITATS:
				if(TutorialController.tutorialCount == 1)
				{
					TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_BUY_EGG);
				}
				break;
			case (int)TutorialController.TutorialEvent.EVENT_FINISH_PLACE_EGG:
				TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_BUY_FOODHOUSE);
				break;
			case (int)TutorialController.TutorialEvent.EVENT_FINISH_PLACE_EGG_2:
				TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR_2);
				break;

			case (int)TutorialController.TutorialEvent.EVENT_BUY_FOODHOUSE:
				if(TutorialController.tutorialCount == 1)
				{
					TutorialController.tutorialCount = 2;
				}
				break;
			case (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR_FINISH_2:
				TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_BREED);
				break;
			case (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR_FINISH:
				if(TutorialController.tutorialCount == 1)
				{
					TutorialController.SetNextTutorialEvent((int)TutorialController.TutorialEvent.EVENT_BATTLE_ATTACK_AREA_1);
					MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().NonSelectObject());
				}
				break;
			case (int)TutorialController.TutorialEvent.EVENT_FEED_DINOSAUR_2:
				if(TutorialController.tutorialCount == 1)
				{
					TutorialController.tutorialCount = 2;
				}
				break;
			}
		}
	}
	//-----------------------------------------------
	private bool TutorialRewardCheck()
	{
		// True only during the tutorial while a feature or event goal is cleared but unclaimed. It
		// relies on counts from CountBudgeNumberMain.
		bool ret = false;
		if (TutorialController.InTutorialNow())
		{
			if(featureClearNo > 0 || eventClearNo > 0)
			{
				ret = true;
			}
		}
		return ret;
	}
    //-----------------------------------------------
    //-----------------------------------------------
    //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
    // ゴートボタン遷移処理
    //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
    //-----------------------------------------------
    public void GoShopPage(CategoryTab.TAB category, SortUI.VALUE_ATTRIBUTE sort = SortUI.VALUE_ATTRIBUTE.NO)
    {
        // Uses the overload whose sort value is VALUE_ATTRIBUTE.
        StartCoroutine(MakeShopPage(category, sort));
    }
    //-----------------------------------------------
    public void GoShopPageEgg(CategoryTab.TAB category, SortUI.DINOSAUR_ATTRIBUTE sort = SortUI.DINOSAUR_ATTRIBUTE.NO)
    {
        // Uses the overload whose sort value is DINOSAUR_ATTRIBUTE.
        StartCoroutine(MakeShopPage(category, sort));
    }
    //-----------------------------------------------
    public void GoShopPageEggDetail(int eggId)
    {
        StartCoroutine(MakeShopPageEggDetail(eggId));
    }
    public void GoAdventurePage()
    {
        StartCoroutine(MakeAdventurePage());
    }
    public void GoSocialPage()
    {
        StartCoroutine(MakeSocialPage());
    }
    public void GoArenaBattlePage()
    {
        StartCoroutine(MakeArenaBattlePage());
    }
    public void GoClanRoom()
    {
        StartCoroutine(MakeClanRoom());
    }

    private IEnumerator GoSeineGenerating(SortUI.DINOSAUR_ATTRIBUTE sort) {
        // With the seine facility placed, the main screen opens on it. Otherwise the EXPAND shop
        // opens.
        if (GameObjectList.seineGeneration != null)
        {
            yield return StartCoroutine(NowLoading.EnableNowLoading(false));
            MainGUI.GetMainGUI().loading = true;
            _rootObject.gameObject.SetActive(true);
            StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
            var sgf = GameObjectList.seineGeneration.GetComponentInChildren<SeineGeneratingFacility>();
            StartCoroutine(MainGUI.GetMainGUI().SeineGeneratingFromGoals(gameObject, sgf, sort));
        } else
        {
            // The shop coroutine destroys this screen, so this coroutine ends at once.
            GoShopPage(CategoryTab.TAB.EXPAND);
            yield break;
        }
	}
	
    //-----------------------------------------------
    //-----------------------------------------------
    public IEnumerator MakeShopPage(CategoryTab.TAB category, SortUI.VALUE_ATTRIBUTE sort)
    {
        // Every Make... coroutine waits for the loading overlay, builds the next screen, gives it
        // the main root and then destroys this one.
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Shop/Shop"));
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        // This overload passes false as the last Init argument. The DINOSAUR_ATTRIBUTE overload
        // relies on Init's default for that argument.
        go.GetComponent<ShopGUI>().Init(category, sort, _rootObject.gameObject, false);
        // The main root stays hidden here because the new screen received it.
        Destroy(gameObject);
    }
    //-----------------------------------------------
    private IEnumerator MakeShopPage(CategoryTab.TAB category, SortUI.DINOSAUR_ATTRIBUTE sort)
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Shop/Shop"));
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        // The sort value here is a dinosaur attribute, and the value shop takes a VALUE_ATTRIBUTE.
        go.GetComponent<ShopGUI>().Init(category, sort, _rootObject.gameObject);
        Destroy(gameObject);
    }
    //-----------------------------------------------
    private IEnumerator MakeShopPageEggDetail(int eggId)
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Shop/Shop"));
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        // Opens the shop by egg id rather than by category.
        go.GetComponent<ShopGUI>().Init(eggId, _rootObject.gameObject, false);
        Destroy(gameObject);
    }
    //-----------------------------------------------
    //-----------------------------------------------
    private IEnumerator MakeAdventurePage()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        // When no helper list is loaded, one is requested before the adventure screen opens.
        if (FriendUtil.GetPlayerHelperLists() == null)
        {
            FriendUtil.SetEnableGetHelperList(true);
        }
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Adventure/Adventure"));
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
		go.GetComponent<AdventureGUI>().Init(_rootObject.gameObject, false);
        Destroy(gameObject);
    }
    //-----------------------------------------------
    private IEnumerator MakeSocialPage()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Social/Social"));
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.GetComponentInChildren<SocialMainGUI>().Init(_rootObject.gameObject, SocialCategoryTab.TAB.FrinedList);
        Destroy(gameObject);
    }
    private IEnumerator MakeArenaBattlePage()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        // With no leader dragon, outside the arena season, or below level 8, the player returns to
        // the map with the portal selected and its arena message shown, and the arena screen is
        // not opened.
        if (Dinosaur.GetLeaderDragon() == null || !ArenaBattle.ArenaManager.IsArenaSeason() || CalcPlayerLv.CalcLv() < 8)
        {
            MainGUI.GetMainGUI().loading = true;
            _rootObject.gameObject.SetActive(true);

            // GameObjectList.mapPortal must exist for this path, because its MapPortal component
            // is used at once.
            MapPortal mapPortal = GameObjectList.mapPortal.GetComponentInChildren<MapPortal>();

            mapPortal.MSelectObject(true);
            mapPortal.MSetStatus(ObjectCollider.State.STATE_SELECTED);
            mapPortal.CheckArenaMsg();
            StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
        } else {
            // Otherwise the arena opens in League mode with 0 as its last argument.
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Arena/ArenaBattle"));
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
            go.GetComponent<ArenaBattle.ArenaManager>().Init(_rootObject.gameObject, ArenaBattle.ArenaManager.Arena_Battle_Kind.League, 0);
        }
		// Both branches destroy this screen.
		Destroy(gameObject);
    }
	private IEnumerator MakeClanRoom()
	{
		yield return StartCoroutine(NowLoading.EnableNowLoading(false));
		// The guild building on the map is selected and CheckClanMsg runs when
		// CurrentPlayer.IsPlayer() is true and the level reaches masterGuildMinLv. Otherwise the
		// guild room opens on its chat tab.
		if(CurrentPlayer.IsPlayer() && DinosaurLib.DApiReceiverData.masterGuildMinLv <= CalcPlayerLv.CalcLv())
		{
			MainGUI.GetMainGUI().loading = true;
			_rootObject.gameObject.SetActive(true);

			MapGuild mapGuild = GameObjectList.mapGuild.GetComponentInChildren<MapGuild>();

			mapGuild.MSelectObject(true);
			mapGuild.MSetStatus(ObjectCollider.State.STATE_SELECTED);
			mapGuild.CheckClanMsg();
			StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
		}
		else
		{
			// The guild room receives the main root just as the other screens do.
			GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Guild/GuildRoom"));
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			go.GetComponentInChildren<GuildRoom>().Initalize(GuildCategoryTab.TAB.CHAT ,_rootObject.gameObject);
		}
        Destroy(gameObject);
	}
    private void CallBackShop(SortUI.VALUE_ATTRIBUTE sort)
    {
        // The status panel's shop request opens the VALUES tab with the requested sort.
        StartCoroutine(MakeShopPage(CategoryTab.TAB.VALUES,sort));
    }
    //-----------------------------------------------
    private void GoEvolutionTemple()
    {
        // A non-empty result is a localization key explaining why the temple cannot be used, and
        // it is shown in an alert.
        string m = EvolutionTemple.CheckEvolutionTemple(1);
        if (m.Length > 0)
        {
            SetOKDinalog(Dialog.ICON_TYPE.Exclamation, Localization.Get("Sorry"), Localization.Get(m));
        }
        else
        {
            // If the temple building exists, the main screen opens on it. If not, the BUILDING
            // shop opens so it can be bought.
            if (GameObjectList.evolutionTemple != null)
            {
                StartCoroutine(SetEvolution());
            }
            else
            {
                GoShopPage(CategoryTab.TAB.BUILDING);
            }
        }
    }
    //-----------------------------------------------
    //-----------------------------------------------
    private IEnumerator SetEvolution()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        MainGUI.GetMainGUI().loading = true;
        _rootObject.gameObject.SetActive(true);
        StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
        StartCoroutine(MainGUI.GetMainGUI().EvolutionFromGoals(gameObject));
    }
    public void EggButtonAction(int acqEgg)
    {
        // A public entry that opens the egg reward check dialog for the given egg.
        SetCheckEggRewardDialog(acqEgg);
    }
    private void SetCheckEggRewardDialog(int acqEgg)
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefab/Dialog/CheckEggRewardDialog"));
        Dialog.SetDialogPostion(obj, gameObject.transform);
        obj.GetComponent<CheckEggRewardDialog>().Initialize(acqEgg, Dialog.Page_Kind.GOAL);
    }
    /// <summary>
    /// Stores the egg reward item while the nest upgrade dialog is open, so NestUpgrade can finish
    /// it later.
    /// </summary>
    GoalItem _gItem;
    private void GetEggReward(GoalItem gItem)
    {
        _gItem = gItem;
        // A full nest stops the reward. If the nest can still grow, an upgrade is offered, and at
        // the top level a sorry alert is shown.
        if (IsNestFull())
        {
            if (!IsNestMaxUpgrade())
            {
                CreateUpgradeDialog();
            }
            else
            {
                SetOKDinalog(Dialog.ICON_TYPE.Cancel, Localization.Get("Sorry"), Localization.Get("OKDialogFullNestText"));
            }
            return;
        }
        // With space in the nest, the egg is placed without an upgrade.
        StartCoroutine(EggHatch(_gItem, false));
    }
    //-----------------------------------------------
    //-----------------------------------------------
    private bool IsNestMaxUpgrade()
    {
        // Treats nest master ids as counting from 1 and the last id as the top level. With 5 nest
        // masters, masterId 5 is the maximum.
        return (DinosaurLib.DApiReceiverData.nestDataLists[0].masterId == DinosaurLib.DApiReceiverData.masterNestLists.Length);
    }
    //-----------------------------------------------
    public bool IsNestFull()
    {
        // Reads the first nest only. The nest is full when its master's upgrade value is at most
        // the current dinosaur count, so an upgrade value of 3 with 3 dinosaurs counts as full.
        if (DinosaurLib.DApiReceiverData.masterNestLists[DinosaurLib.DApiReceiverData.nestDataLists[0].masterId - 1].upgrade <= DinosaurLib.DApiReceiverData.nestDataLists[0].dinosaurDatas.Count)
        {
            return true;
        }
        return false;
    }
    //-----------------------------------------------
    //-----------------------------------------------
    private void CreateUpgradeDialog()
    {
        GameObject obj;
        obj = Instantiate(Resources.Load("Prefab/AlertDialog/UpgradeDialog")) as GameObject;
        SetDialogPostion(obj);
		UIPanel cPanel = obj.GetComponent<UIPanel>();
		cPanel.renderQueue = UIPanel.RenderQueue.Explicit;
		// Uses the same explicit render queue start as the shortage dialog.
		cPanel.startingRenderQueue = 4400 + 100;
        // The dialog is given this GameObject, and NestUpgrade and NestUpgradeJewelShortage are
        // its public continuations.
        obj.GetComponent<UpgradeDialog>().Initalize(UpgradeDialog.ValueType.Jewel, 0, gameObject, UpgradeDialog.UpgradeType.FullNest, Dialog.Page_Kind.GOAL);
    }
    //-----------------------------------------------
    public void NestUpgradeJewelShortage()
    {
        // With too few jewels for the upgrade, the value shop opens on jewels.
        StartCoroutine(MakeShopPage(CategoryTab.TAB.VALUES, SortUI.VALUE_ATTRIBUTE.JEWEL));
    }
    //-----------------------------------------------
    public void NestUpgrade()
    {
        // After an upgrade is confirmed, the stored egg reward continues with the nest upgrade
        // included.
        StartCoroutine(EggHatch(_gItem, true));
    }
    //-----------------------------------------------
    private IEnumerator EggHatch(GoalItem gItem, bool upgread)
    {
        // The main GUI's grandparent is reactivated instead of _rootObject, then the nest
        // component is found under "Collider".
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        MainGUI.GetMainGUI().gameObject.transform.parent.parent.gameObject.SetActive(true);

        // Waits one frame after reactivation before the nest is used.
        Nest nest = GameObjectList.nest.transform.Find("Collider").GetComponent<Nest>();
        yield return null;

        // The reward is marked received and the unclaimed count drops before the egg is placed.
        gItem.playerGoalInfo.finish = 1;
        --GoalsDirector.rewardNumber; //未受取、報酬数の更新

        // The upgrade comes before MSetEgg, so the new capacity is in place for the egg.
        if (upgread)
        {
            nest.Upgrade();
        }
        // Places the reward egg with acqEgg as its id. The EnumDataStatus value and false are
        // passed to MSetEgg unchanged.
        nest.MSetEgg((uint)gItem.master.acqEgg, DinosaurLib.EnumDataStatus.PLAYER_VIEW_FACTORY_JEWELMINE_LARGE_INDEX, false);
        // This screen is destroyed after the egg is placed.
        Destroy(gameObject);
    }
    //-----------------------------------------------
    //-----------------------------------------------
    private void GoCollectionReward()
    {
        StartCoroutine(MakeCollectionReward());
    }
    //-----------------------------------------------
    private IEnumerator MakeCollectionReward()
    {
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        // The collection screen opens on its REWARD tab.
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefab/Collection/Collection"));
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
		go.GetComponent<CollectionGUI>().Init(CollectionCategoryTab.TAB.REWARD, _rootObject.gameObject);
        Destroy(gameObject);
    }
	//-----------------------------------------------
	//-----------------------------------------------
	private IEnumerator GoBreedingCave(SortUI.DINOSAUR_ATTRIBUTE sort)
	{
	    // Without the lab object, the coroutine does nothing and this screen stays open.
	    if (GameObjectList.lab != null) {
		    yield return StartCoroutine(NowLoading.EnableNowLoading(false));
		    MainGUI.GetMainGUI().loading = true;
		    _rootObject.gameObject.SetActive(true);
            StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
		    StartCoroutine(MainGUI.GetMainGUI().BreedFromGoals(gameObject, sort));
        }
	}
    //-----------------------------------------------
    //-----------------------------------------------
    private IEnumerator GoBreedingBoostHint(SortUI.DINOSAUR_ATTRIBUTE sort = SortUI.DINOSAUR_ATTRIBUTE.NO, int dragonId = 0)
    {
        if (GameObjectList.lab != null) {
            yield return StartCoroutine(NowLoading.EnableNowLoading(false));
            MainGUI.GetMainGUI().loading = true;
            _rootObject.gameObject.SetActive(true);
            StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));
            // This coroutine is started on MainGUI rather than on this object.
            MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetBreedingBoostHintDialogFromGoalGo(gameObject, sort, dragonId));
        }
    }
    //-----------------------------------------------
    //-----------------------------------------------
    //-----------------------------------------------
    private IEnumerator GoEvolvingHint(int dragonId)
    {
        // The evolving hint is shown only when the temple exists. This path destroys this screen
        // itself, where the other MainGUI handoffs pass this object to MainGUI instead.
        if (GameObjectList.evolutionTemple != null)
        {
            yield return StartCoroutine(NowLoading.EnableNowLoading(false));
            MainGUI.GetMainGUI().loading = true;
            _rootObject.gameObject.SetActive(true);
            MainGUI.GetMainGUI().StartCoroutine(MainGUI.GetMainGUI().SetEvolvingHintDialogFromGoalGo(dragonId));
            Destroy(gameObject);
        }
    }
    //-----------------------------------------------
    //-----------------------------------------------
    //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
    // マップ上で直接行けるタイプ
    //_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
    //-----------------------------------------------
    private void ObstacleDelete(int obstacleID)
    {
        // The obstacle id is passed on to the coroutine that picks and selects the obstacle.
        StartCoroutine(FocusObstacle(obstacleID));
    }
    //-----------------------------------------------
    private IEnumerator FocusObstacle(int obstacleID)
    {
        // The main screen is shown again before the obstacle search.
        yield return StartCoroutine(NowLoading.EnableNowLoading(false));
        MainGUI.GetMainGUI().loading = true;
        _rootObject.gameObject.SetActive(true);
        // Starts as a large bound so the first matching obstacle always becomes the nearest.
        float minDist = 100000000;
        GameObject minObj = null;
        DebugPlayMode.Log("Count: " + GameObjectList.obstacle.Count);
        for (int i = 0; i < GameObjectList.obstacle.Count; ++i)
        {

            // An obstacle matches when its master id equals the goal's and its canceling value is
            // 1.
            if ((obstacleID == GameObjectList.obstacle[i].GetComponentInChildren<Obstacle>().cMaster.id)
                && (GameObjectList.obstacle[i].GetComponentInChildren<Obstacle>().cData.canceling == 1))
            {
                // The map grid is indexed [z, x] with the truncated 2D position. Cells marked
                // NO_PLACEMENT are skipped.
                Vector3 tempVec = ObjectCollider.Calc2DPos(GameObjectList.obstacle[i].transform);
                int x = (int)tempVec.x;
                int z = (int)tempVec.z;

                if (StageDirectorWithServer.mapData[z, x] != MapData.ObjectType.NO_PLACEMENT)
                {
                    // The distance is measured from the stage's position to the negated obstacle
                    // position, so the obstacle nearest the current view wins.
                    float tempDist = Vector3.Distance(StageDirectorWithServer.stageDirectorWithServer.gameObject.transform.localPosition,
                                    -GameObjectList.obstacle[i].transform.localPosition);
                    DebugPlayMode.Log(tempDist);
                    if (minDist > tempDist)
                    {
                        minDist = tempDist;
                        minObj = GameObjectList.obstacle[i];
                    }
                }
            }
        }
        // When no obstacle matches, nothing is selected, but the main page and the destroy still
        // run.
        if (minObj != null)
        {
            Obstacle tempObstacle = minObj.GetComponentInChildren<Obstacle>();
            tempObstacle.MSelectObject(true);
        }
        // The main page UI is disabled after the selection, and then this screen is destroyed.
        StartCoroutine(MainGUI.GetMainGUI().MainPageEnabled(false));

        Destroy(gameObject);
    }

    protected void AndroidBackButton()
    {
		//Androidの戻るボタン処理 (動作未確認)
		if ((Input.GetKeyDown (KeyCode.Escape) && Application.platform == RuntimePlatform.Android)
			|| (Input.GetKeyDown (KeyCode.Backspace) && Application.platform == RuntimePlatform.WindowsEditor)
			|| (Input.GetKeyDown (KeyCode.Backspace) && Application.platform == RuntimePlatform.OSXEditor)) {
            // The back key is ignored while closing is locked or a reward dialog is open.
            if (!closeFlag || isRewardDialogOpen)
            {
                return;
            }
			// Escape on Android, or Backspace in the Windows or macOS editor, plays the select
			// sound and closes the screen the same way as the close button.
			SoundManager.PlaySE (SoundManager.SE_TYPE.OBJECT_SELECT);

			//ゴールを閉じる
			StartCoroutine(Close());
		}
    }
}
