/*
 * Shows the reward popup for a completed goal and grants its rewards. Initalize lays out the
 * frames for the reward count, fills the icons and amounts, and hands the rewards to
 * RewardManager. It also stores the close callback, shows the tutorial arrow when needed and
 * starts the fireworks coroutine. Pressing OK calls the callback with the goal, then closes the
 * dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoalRewardDialog : Dialog
{
	public const string PREFAB_PATH = "Prefab/Dialog/GoalRewardDialog";

    [SerializeField]
    public UISprite[] _rewardIcon;

    [SerializeField]
    public UILabel[]  _rewardWord;

	[SerializeField]
	private GameObject _arrow;

    public UILabel _subject;

    [SerializeField]
    private UISprite[] rewardFrame;

	[SerializeField]
	private GameObject bg;

    private Action<DinosaurLib.MasterGoal> OnClose;
	private DinosaurLib.MasterGoal _mGoal;
    private const float FireworksDelay = 0.5f;

    private List<RewardManager.Reward> _reward = new List<RewardManager.Reward>();

    /// <summary>
    /// The order must match the int values of the GOAL_STONE members used as indexes here and of
    /// the reward types used as indexes by GoalItem.
    /// </summary>
    public static readonly string[] ICON_NAME =
    {
        "Icon_Sim_Main_IconStatus1", //coin
        "Icon_Sim_Main_IconStatus2", //jewel
        "Icon_Sim_Main_IconStatus3", //food
        "Icon_Sim_Main_IconStatus5", //exp
    };

	void Awake()
	{
		_arrow.gameObject.SetActive(false);
	}

	public void Initalize(DinosaurLib.MasterGoal ma, Action<DinosaurLib.MasterGoal> close)
	{
		_mGoal = ma;

		// SetGoalReward must run before ShowReward, because it loads the _reward list that
		// ShowReward fills in and grants.
		SetAnchorCamera(Page_Kind.MAIN);
		SetGoalReward(ma);
		ShowReward();
		OnClose = close;

		CheckTutorial();

		StartCoroutine(EmitParticle());
	}

	/// <summary>
	/// One icon and one label are filled per reward, in list order. The whole list is then granted
	/// through RewardManager.GetReward as a goal reward for this goal id.
	/// </summary>
	private void ShowReward()
	{
        int count = 0;
        foreach (RewardManager.Reward r in _reward)
        {
            switch (r.type)
            {
                case RewardManager.Reward.Type.coin:
                    _rewardIcon[count].spriteName = ICON_NAME[(int)(GoalsDirector.GOAL_STONE.COIN)];
                    break;
                case RewardManager.Reward.Type.exp:
                    _rewardIcon[count].spriteName = ICON_NAME[(int)(GoalsDirector.GOAL_STONE.EXP)];
                    break;
                case RewardManager.Reward.Type.food:
                    _rewardIcon[count].spriteName = ICON_NAME[(int)(GoalsDirector.GOAL_STONE.FOOD)];
                    break;
                case RewardManager.Reward.Type.jewel:
                    _rewardIcon[count].spriteName = ICON_NAME[(int)(GoalsDirector.GOAL_STONE.GEM)];
                    break;
            }

            // サイズを戻して表示
            Vector3 size = _rewardIcon[count].transform.localScale;
            // MakePixelPerfect can change the transform's scale, so the saved localScale is
            // written back afterwards.
            _rewardIcon[count].MakePixelPerfect();
            _rewardIcon[count].gameObject.transform.localScale = size;

            // The #,0 format adds group separators, e.g. 12345 becomes 12,345 under a
            // comma-grouping culture.
            _rewardWord[count].text = string.Empty + string.Format("{0:#,0}", r.value);
            count++;
        }
		RewardManager.GetReward(_reward, EffectMeasureManager.JewelAddKind.GoalReward, _mGoal.id);
	}
    
    /// <summary>
    /// For one reward, frame 0 moves to frame 1's spot. For two, frames 0 and 1 move to x 174 and
    /// 414. Three rewards keep the layout. Any other count destroys the icons and labels, logs an
    /// error and returns before the caption is set.
    /// </summary>
    private void SetGoalReward(DinosaurLib.MasterGoal mg)
	{
        _reward = RewardManager.GetGoalReward(mg);

        switch (_reward.Count)
        {
		case 1:
			Vector3 pos;
			pos = rewardFrame[1].gameObject.transform.localPosition;
			rewardFrame[0].gameObject.transform.localPosition = pos;
                break;
		case 2:
			pos = rewardFrame[0].gameObject.transform.localPosition;
			rewardFrame[0].gameObject.transform.localPosition = new Vector3(174.0f,pos.y,pos.z);
			pos = rewardFrame[1].gameObject.transform.localPosition;
			rewardFrame[1].gameObject.transform.localPosition = new Vector3(414.0f,pos.y,pos.z);
                break;
            case 3:
                break;
            default:
                // ゴールIDが存在しないならば、発生した時点での回収。
                Destroy(_rewardIcon[0].gameObject);
                Destroy(_rewardWord[0].gameObject);
                Destroy(_rewardIcon[1].gameObject);
                Destroy(_rewardIcon[2].gameObject);
                Destroy(_rewardWord[1].gameObject);
                Destroy(_rewardWord[2].gameObject);
                DebugPlayMode.LogError("Goal reward error!");
                return;
        }
        switch(_reward.Count)
        {
		case 1:
			// Destroying the parent removes the whole slot, not just its icon.
			Destroy(_rewardIcon[1].gameObject.transform.parent.gameObject);
			Destroy(_rewardIcon[2].gameObject.transform.parent.gameObject);
                break;
		case 2:
			Destroy(_rewardIcon[2].gameObject.transform.parent.gameObject);
                break;
            case 3:
                break;
            default:
                // ゴールIDが存在しないならば、発生した時点での回収。
                Destroy(_rewardIcon[0].gameObject);
                Destroy(_rewardWord[0].gameObject);
                Destroy(_rewardIcon[1].gameObject);
                Destroy(_rewardIcon[2].gameObject);
                Destroy(_rewardWord[1].gameObject);
                Destroy(_rewardWord[2].gameObject);
                DebugPlayMode.LogError("Goal reward error!");
                return;
        }

        _subject.text = mg.completeCaption;

    }

    /// <summary>
    /// The OK button invokes the callback with the goal before the dialog closes.
    /// </summary>
    private void ButtonMessageReceiver(string val)
    {
        if (BusyDialog())
        {
            return;
        }
        switch (val)
        {
            case "OKButton":
                if (OnClose != null)
                {
                    OnClose(_mGoal);
                }

                this.CloseDialog(true, true);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// After FireworksDelay seconds, one effect is placed per PARTICLE_POSITION entry under bg's
    /// parent, named LevelUpEffect_1, LevelUpEffect_2 and so on. Each effect is then emitted in
    /// turn, 0.24 seconds apart.
    /// </summary>
    private IEnumerator EmitParticle()
    {

        List<GameObject> effectList = new List<GameObject>();
        GameObject effect = null;

        effect = Resources.Load("Prefab/Particle/LevelUpEffectAdventure") as GameObject;
        
        yield return new WaitForSeconds(FireworksDelay);

        int count = 1;
        foreach (var pos in PARTICLE_POSITION)
        {
            GameObject tmpObj = Instantiate(effect) as GameObject;
            tmpObj.transform.parent = bg.transform.parent.gameObject.transform;
            tmpObj.transform.localScale = Vector3.one;
            tmpObj.transform.localPosition = pos;
            tmpObj.name = string.Format("LevelUpEffect_{0}", count);
            effectList.Add(tmpObj);
            ++count;
        }

        // A destroyed Unity object compares equal to null, so emission stops at the first effect
        // that is gone.
        foreach (var obj in effectList)
        {
            //パーティクルが解放されていたなら。
            if (obj == null)
            {
                break;
            }

            // パーティクルの放出
            foreach (ParticleEmitter pe in obj.GetComponentsInChildren<ParticleEmitter>())
            {
                pe.Emit();
            }

            yield return new WaitForSeconds(0.24f);

        }

    }

    /// <summary>
    /// The arrow is shown only while a tutorial runs.
    /// </summary>
    private void CheckTutorial()
    {
        if (TutorialController.InTutorialNow())
        {
            _arrow.gameObject.SetActive(true);
        }
    }
}
