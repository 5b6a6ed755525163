/*
 * Shows a guild league prize for a given rank and adds the prize stones to the player. Initalize
 * writes the ordinal rank text and the title mark. It must then run PlaceRewardBoxes,
 * UpdateStoneIcons and SetStone in that order, because the icon pass stops at the first inactive
 * frame.
 */
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

public class GuildLeaguePrizeDialog : Dialog
{
    #region Fields
	public const string PREFAB_PATH = "Prefab/Dialog/GuildLeaguePrizeDialog";

	[SerializeField] public UISprite _rewardIcon;
	[SerializeField] public UILabel _rewardWord;
	[SerializeField] private GameObject[] _rewardFrames;
	[SerializeField] private UILabel _info;
	[SerializeField] private UILabel _rank;
	[SerializeField] private UISprite _kind;
	[SerializeField] private UISprite _mark;

    private System.Action _act;
	private GiftReceiveData _prizeData;
	/// <summary>
	/// This is filled with prizeData.dValue to pick the title mark sprite.
	/// </summary>
	private readonly string TitleMark = "Icon_Sim_Dialog_TitleClan{0}";

	private List<RewardManager.Reward> _reward = new List<RewardManager.Reward>();

	private static readonly string[] ICON_NAME =
	{
		"Icon_Sim_Main_IconStatus1",
		"Icon_Sim_Main_IconStatus2",
		"Icon_Sim_Main_IconStatus3",
		"Icon_Sim_Main_IconStatus5",
	};
    #endregion

    #region Methods
	public void Initalize(int rank, GiftReceiveData prizeData, System.Action act)
	{
		SetAnchorCamera(Page_Kind.MAIN);
		_info.text = string.Format (Localization.Get ("GuildPrizeDialogInfo"), Util.OrdinalNumber (rank));
		_rank.text = rank.ToString();
		_mark.spriteName = string.Format(TitleMark, prizeData.dValue);
		_prizeData = prizeData;
        _act = act;
		PlaceRewardBoxes ();
		UpdateStoneIcons ();
		SetStone ();
		// 成功SE
		SoundManager.PlaySE(SoundManager.SE_TYPE.AREA_CLEAR);
	}

	/// <summary>
	/// One frame is activated per acquired stone, or none when acqStones is null, and the frames
	/// are spread around frame 0's original position. Two frames sit at -100 and +100 on x; with
	/// three, frame 0 moves to -190 and frame 2 to +190, while frame 1 stays put.
	/// </summary>
	private void PlaceRewardBoxes()
	{
		GiftReceiveData m = _prizeData;
		int rewardBoxNum = m.acqStones != null ? m.acqStones.GetLength(0) : 0;
		Debug.Log (rewardBoxNum);
		foreach(GameObject po in _rewardFrames)
		{
			po.SetActive(false);
		}
		for(int po=0;po<rewardBoxNum;po++)
		{
			_rewardFrames[po].SetActive(true);
		}
		Vector3 scnd = _rewardFrames[0].transform.localPosition;
		switch(rewardBoxNum)
		{
		case 1:
			break;
		case 2:
			_rewardFrames[0].transform.localPosition = new Vector3(-100,0,0)+scnd;
			_rewardFrames[1].transform.localPosition = new Vector3(100,0,0)+scnd;
			break;
		case 3:
			_rewardFrames[0].transform.localPosition = new Vector3(-190,0,0)+scnd;
			_rewardFrames[2].transform.localPosition = new Vector3(190,0,0)+scnd;
			break;
		}
		
	}
	
	/// <summary>
	/// The loop stops at the first inactive frame, so only frames opened by PlaceRewardBoxes get an
	/// icon named from their stone id.
	/// </summary>
	private void UpdateStoneIcons()
	{
		for(int po = 0; po<_rewardFrames.Length; po++)
		{
			if(!_rewardFrames[po].activeSelf)
				break;
			UISprite sr = _rewardFrames[po].GetComponent<RewardFrame>().sprite;
			sr.spriteName = string.Format ("Icon_Sim_Dialog_IconClanReward{0}", _prizeData.acqStones[po].stoneId);
		}
	}
	
    /// <summary>
    /// While a dialog is busy, input is ignored. OK closes the dialog first, then runs the optional
    /// callback.
    /// </summary>
    private void ButtonMessageReceiver(string val)
    {
		if (Dialog.BusyDialog()) {
			return;
		}
        switch (val)
        {   
		    case "OKButton":
                this.CloseDialog(true, true);
				if(_act != null)
				_act();
                break;
            default:break;
        }
    }
    #endregion

    #region Rewards
	/// <summary>
	/// Each stone's count goes into its frame's label and the stones are added to the player, so
	/// the grant happens as soon as the dialog is initialized.
	/// </summary>
	private void SetStone()
	{
		Debug.Log ("Entered SetStone()");
		if (_prizeData.acqStones != null) 
		{
			for (int i = 0; i < _prizeData.acqStones.Length; i++)
			{
				// ボーナス石の枠になにか設定しているかもしれないので、Label以外は書き換えない
				Debug.Log ("Adding Stones");
				_rewardFrames[i].GetComponent<RewardFrame>().label.text = _prizeData.acqStones[i].count.ToString();
				StoneUtil.AddStone(_prizeData.acqStones[i].stoneId,_prizeData.acqStones[i].count);
			}
		}
    }
    #endregion
}
