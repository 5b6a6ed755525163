/*
 * Plays a treasure chest opening and reveals its tickets one tap at a time. StartOpenAnimation, an
 * IEnumerator for the caller to run, loads the chest animation for the treasure id and steps it
 * through timed frame ranges. It also reveals the first ticket's icon, light and title, and shows
 * a badge counting the tickets still to come. Each later tap runs SecondStartOpenAnimation for the
 * next ticket; once ticketIndex passes the list, a tap sends OnOpenTresureFinish to rootObject.
 * ticketAnimationBusy makes taps do nothing while a sequence is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;

public class TreasureOpen : MonoBehaviour
{
	public GameObject rootObject = null;
	private bool openFinish = false;

	[SerializeField]
	private SsSprite treasurechest = null;
	
	[SerializeField]
	private UISprite ticket = null;
	
	[SerializeField]
	private UILabel ticketNum = null;
	
	[SerializeField]
	private UISprite badge = null;
	
	[SerializeField]
	private UISprite badgeWhite = null;
	
	[SerializeField]
	private UILabel title = null;
	
	[SerializeField]
	private UISprite light = null;

	/// <summary>
	/// Chest animation file name; the id is zero-padded to two digits, so id 3 gives
	/// M_TreasureBox03_ssa under effect/assets/.
	/// </summary>
	private const string treasureName = "M_TreasureBox{0:00}_ssa";

	// スプライト画像のパス名
	private const string ITEM_ICON_NAME_FORMAT = "Icon_Sim_Str_Ticket{0:d2}";

	private List<int> _selectTicketIdList;
	/// <summary>
	/// Light spin speed read from its rotation component in Awake. init sets the speed to zero and
	/// each sequence restores it at its end, so the light stays still while it fades in.
	/// </summary>
	private float rotationSpeed;
	/// <summary>
	/// Index of the next ticket to reveal; each sequence reads it and increments it once at its
	/// end.
	/// </summary>
	private int ticketIndex;
	private bool ticketAnimationBusy = false;

	private void Awake(){
		rotationSpeed = light.gameObject.GetComponent<LibRotaionContinuity>().anglePerSec;
	}

	void OnEnable(){
		// Busy is set so taps are ignored until StartOpenAnimation finishes; the badges stay
		// hidden until batchNumShow shows them.
		init();
		ticketAnimationBusy = true;
		badge.gameObject.SetActive(false);
		badgeWhite.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the ticket, light and title and rewinds their tweens, so each reveal starts from the
	/// first tween frame.
	/// </summary>
	private void init(){
		ticket.gameObject.SetActive(false);
		light.gameObject.SetActive(false);
		title.gameObject.SetActive(false);
		light.gameObject.GetComponent<LibRotaionContinuity>().anglePerSec = 0.0f;
		TicketAnimePlay(false);
		LightAnimePlay(false);
		TitleAnimePlay(false);
	}
	
	public IEnumerator StartOpenAnimation(List<int> selectTicketIdList, int treasureId)
	{
		// アニメーションが再生される前に変数を初期化
		_selectTicketIdList = selectTicketIdList;
		// The list must hold at least one id, since its first element is read right below.
		ticketIndex = 0;

		DebugPlayMode.Log("TreasureOpen StartOpenAnimation start");

		// 最初に一つ目のチケットのイメージを読み込んでおく
		ticket.spriteName = String.Format(ITEM_ICON_NAME_FORMAT,_selectTicketIdList[ticketIndex]);

		// 第1アニメーション
		InitMotionData(treasureId);
		// The badge shows Count - 1, the tickets left after this one, 0.33 s into the sequence;
		// for three tickets it shows 2.
		StartCoroutine(batchNumShow(0.33f,_selectTicketIdList.Count-1,true));
		yield return new WaitForSeconds(0.03f);
		// Chest steps: frames 0-7, then 8-11, then a hold on frame 12 while the ticket appears.
		SetMotionData(1);
		yield return new WaitForSeconds(0.27f);
		SetMotionData(3);
		yield return new WaitForSeconds(0.1f);
		SetMotionData(4);
		ticket.gameObject.SetActive(true);
		TicketAnimePlay(true);
		SoundManager.PlaySE( SoundManager.SE_TYPE.BATTLE_EGG_GET);
		yield return new WaitForSeconds(0.17f);
		light.gameObject.SetActive(true);
		LightAnimePlay(true);
		yield return new WaitForSeconds(0.07f);
		title.gameObject.SetActive(true);
		// The ticket master table is indexed by ticket id - 1.
		MastermTicket mt = DApiReceiverData.mastermTicketLists[_selectTicketIdList[ticketIndex]-1];
		title.text = string.Format(Localization.Get("TicketStorageOpenTreasureTitle"), mt.name);
		TitleAnimePlay(true);
		light.gameObject.GetComponent<LibRotaionContinuity>().anglePerSec = rotationSpeed;

		ticketIndex++;
		// Cleared only after the title and light are up, so the next tap advances to another
		// ticket or finishes.
		ticketAnimationBusy = false;
		DebugPlayMode.Log("TreasureOpen StartOpenAnimation end");


	}

	/// <summary>
	/// firstFlag true disables the badge tweens, so the first showing is static; the second
	/// sequence re-enables and replays them.
	/// </summary>
	private IEnumerator batchNumShow(float waitTime , int num,bool firstFlag){
		yield return new WaitForSeconds(waitTime);
		badge.gameObject.SetActive(true);
		badgeWhite.gameObject.SetActive(true);
		if(firstFlag){
			badge.gameObject.GetComponent<UITweener>().enabled = false;
			badgeWhite.gameObject.GetComponent<UITweener>().enabled = false;
		}
		ticketNum.text = num.ToString();
	}

	public void SetActive(bool b){
		gameObject.SetActive(b);
	}
	
	/// <summary>
	/// Replays chest frames 12-19 and restarts both badge tweens from the beginning, then returns
	/// the chest to the frame 12 hold and reverses the white badge tween. The count becomes Count -
	/// ticketIndex - 1: with three tickets and ticketIndex 1 it shows 1, and the last ticket shows
	/// 0.
	/// </summary>
	private IEnumerator SecondStartOpenAnimation(){
		
		DebugPlayMode.Log("TreasureOpen SecondStartOpenAnimation start ticketIndex:"+ticketIndex);
		ticketAnimationBusy = true;
		init();
		ticket.spriteName = String.Format(ITEM_ICON_NAME_FORMAT,_selectTicketIdList[ticketIndex]);
		
		SetMotionData(5);
		yield return new WaitForSeconds(0.13f);
		badge.gameObject.GetComponent<UITweener>().enabled = true;
		badge.gameObject.GetComponent<UITweener>().ResetToBeginning();
		badge.gameObject.GetComponent<UITweener>().PlayForward();
		badgeWhite.gameObject.GetComponent<UITweener>().enabled = true;
		badgeWhite.gameObject.GetComponent<UITweener>().ResetToBeginning();
		badgeWhite.gameObject.GetComponent<UITweener>().PlayForward();
		yield return new WaitForSeconds(0.1f);
		ticket.gameObject.SetActive(true);
		TicketAnimePlay(true);
		SoundManager.PlaySE( SoundManager.SE_TYPE.BATTLE_EGG_GET);
		yield return new WaitForSeconds(0.03f);
		SetMotionData(4);
		badgeWhite.gameObject.GetComponent<UITweener>().PlayReverse();
		ticketNum.text = (_selectTicketIdList.Count - ticketIndex - 1).ToString();
		yield return new WaitForSeconds(0.14f);
		light.gameObject.SetActive(true);
		LightAnimePlay(true);
		MastermTicket mt = DApiReceiverData.mastermTicketLists[_selectTicketIdList[ticketIndex]-1];
		title.text = string.Format(Localization.Get("TicketStorageOpenTreasureTitle"), mt.name);
		title.gameObject.SetActive(true);
		TitleAnimePlay(true);
		yield return new WaitForSeconds(0.13f);
		light.gameObject.GetComponent<LibRotaionContinuity>().anglePerSec = rotationSpeed;

		ticketIndex++;
		ticketAnimationBusy = false;
		DebugPlayMode.Log("TreasureOpen SecondStartOpenAnimation end ticketIndex:"+ticketIndex);
	}
	
	/// <summary>
	/// True once ticketIndex reaches Count, that is, after the last ticket's sequence has
	/// incremented it.
	/// </summary>
	private bool CheckTicketEnd(){
		bool ret = false;
		if(_selectTicketIdList.Count <= ticketIndex){
			ret = true;
		}
		return ret;
	}
	
	private void OnClick(){

		if(ticketAnimationBusy)return; 

		if(CheckTicketEnd()){
			rootObject.SendMessage("OnOpenTresureFinish");
		}else{
			StartCoroutine(SecondStartOpenAnimation());
		}

	}

	/// <summary>
	/// Loads the chest animation for the id and turns on the chest's render-queue component with
	/// its _Change flag set.
	/// </summary>
	private void InitMotionData(int id){
		string filePath = "effect/assets/";
		filePath += String.Format(treasureName,id);
		treasurechest.Animation = Util.MakeSsAnimation(filePath);
		treasurechest.gameObject.GetComponent<ChangeRenderQueue>().enabled = true;
		treasurechest.gameObject.GetComponent<ChangeRenderQueue>()._Change = true;
	}
	
	/// <summary>
	/// Each mode sets the current frame and a start and end frame; modes 2 and 4 hold a single
	/// frame. An unknown mode keeps the previous range but still plays once.
	/// </summary>
	private void SetMotionData(int mode)
	{
		treasurechest.Pause();
		switch (mode)
		{
			case 1:
				treasurechest.AnimFrame       = 0;
				treasurechest._startAnimeFrame = 0;
				treasurechest._endAnimeFrame   = 7;
				break;
			case 2:
				treasurechest.AnimFrame       = 6;
				treasurechest._startAnimeFrame = 6;
				treasurechest._endAnimeFrame   = 6;
				break;
			case 3:
				treasurechest.AnimFrame       = 8;
				treasurechest._startAnimeFrame = 8;
				treasurechest._endAnimeFrame   = 11;
				break;
			case 4:
				treasurechest.AnimFrame       = 12;
				treasurechest._startAnimeFrame = 12;
				treasurechest._endAnimeFrame   = 12;
				break;
			case 5:
				treasurechest.AnimFrame       = 12;
				treasurechest._startAnimeFrame = 12;
				treasurechest._endAnimeFrame   = 19;
				break;
		}
		treasurechest.PlayCount       = 1;
		treasurechest.Play();
	}
	

	/// <summary>
	/// True enables the position, alpha and scale tweens and plays them forward; false disables and
	/// rewinds them, as init does before every sequence.
	/// </summary>
	private void TicketAnimePlay(bool mode){
		if(mode){
			UITweener comp;
			comp = ticket.GetComponent<TweenPosition>();
			comp.enabled = true;
			comp.PlayForward();
			comp = ticket.GetComponent<TweenAlpha>();
			comp.enabled = true;
			comp.PlayForward();
			comp = ticket.GetComponent<TweenScale>();
			comp.enabled = true;
			comp.PlayForward();
		}else{
			UITweener comp;
			comp = ticket.GetComponent<TweenPosition>();
			comp.enabled = false;
			comp.ResetToBeginning();
			comp = ticket.GetComponent<TweenAlpha>();
			comp.enabled = false;
			comp.ResetToBeginning();
			comp = ticket.GetComponent<TweenScale>();
			comp.enabled = false;
			comp.ResetToBeginning();
		}
	}
	
	private void LightAnimePlay(bool mode){
		if(mode){
			UITweener comp;
			comp = light.GetComponent<TweenAlpha>();
			comp.enabled = true;
			comp.PlayForward();
			comp = light.GetComponent<TweenScale>();
			comp.enabled = true;
			comp.PlayForward();
		}else{
			UITweener comp;
			comp = light.GetComponent<TweenAlpha>();
			comp.enabled = false;
			comp.ResetToBeginning();
			comp = light.GetComponent<TweenScale>();
			comp.enabled = false;
			comp.ResetToBeginning();
		}
	}
	
	private void TitleAnimePlay(bool mode){
		if(mode){
			UITweener comp;
			comp = title.GetComponent<TweenAlpha>();
			comp.enabled = true;
			comp.PlayForward();
		}else{
			UITweener comp;
			comp = title.GetComponent<TweenAlpha>();
			comp.enabled = false;
			comp.ResetToBeginning();
		}
	}

}
