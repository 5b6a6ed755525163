/*
 * Shows the reward dialog for a friend invitation and runs a staggered particle burst. Initalize
 * stores the gift data and a close callback and picks the subject text by invite side. The OK
 * button closes the dialog and then runs that callback. EmitLevelUpParticle builds one effect per
 * entry in Dialog.PARTICLE_POSITION under the camera given to SetParticleCamera, then fires them
 * one after another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DinosaurLib;


/// <summary>
/// 招待報酬受け取り画面
/// </summary>
public class InviteFriendRewardDialog  : Dialog
{
	[SerializeField]
	public UISprite[]	_rewardIcon;
	[SerializeField]
	public UILabel[]	_rewardWord;
	[SerializeField]
	private GameObject _arrow;
	public UILabel		_subject;
	[SerializeField]
	private UISprite[] rewardFrame;
	[SerializeField]
	private GameObject bg;
	private Action 	_act;
	private GiftReceiveData _inviteData;
	public const string PREFAB_PATH = "Prefab/Dialog/InviteFriendRewardDialog";
	public static readonly string[] ICON_NAME = new string[] {"Icon_Sim_Main_IconStatus1","Icon_Sim_Main_IconStatus2","Icon_Sim_Main_IconStatus3","Icon_Sim_Main_IconStatus5"};
	private List<GameObject> effectList = new List<GameObject>();
	private Camera particleCamera;
	/// <summary>
	/// side 1 selects the parent wording and side 2 the child wording; any other value leaves
	/// _subject.text as it was in the prefab.
	/// </summary>
	public void Initalize(GiftReceiveData inviteData, Action act, int side)
	{
		// 自身のページの基準カメラを使用できるようにする
		SetAnchorCamera(Page_Kind.MAIN, null, false);
		
		_inviteData = inviteData;
		_act = act;
		
		switch (side)
		{
		case 1:
			_subject.text = string.Format(Localization.Get("InviteFriendParent"));
			break;
		case 2:
			_subject.text = string.Format(Localization.Get("InviteFriendChild"));
			break;
		}
		
		SoundManager.PlaySE (SoundManager.SE_TYPE.AREA_CLEAR);
	}
	/// <summary>
	/// The dialog is closed first and the stored callback runs afterwards. A null callback is
	/// skipped, so Initalize may be passed null.
	/// </summary>
	void ButtonMessageReceiver(string val)
    {
		switch (val)
		{
		case "OKButton":
			CloseDialog(true, true);
			if (_act != null) { _act (); }
			break;
		}
    }
	
	/// <summary>
	/// パーティクル1- 用カメラの設定.
	/// </summary>
	/// <param name="camera">Camera.</param>
	public void SetParticleCamera(Camera camera)
	{
		// Has to be set before EmitLevelUpParticle builds its effects. Without it the effects keep
		// their default placement instead of sitting at PARTICLE_POSITION under this camera.
		particleCamera = camera;
	}
	
	private IEnumerator EmitLevelUpParticle()
	{
		// The 0.7 s wait delays the burst after the dialog appears. The effect prefab is loaded
		// once and cloned for every position.
		yield return new WaitForSeconds(0.7f);
		this.effectList = new List<GameObject>();
		GameObject effect = null;
		// パーティクル1 - ロードしてコンポーネント取得.
		effect = Resources.Load("Prefab/Particle/TutorialFinishEffect") as GameObject;
		int count = 1;
		foreach (Vector3 pos in Dialog.PARTICLE_POSITION)
		{
			GameObject tmpObj = GameObject.Instantiate(effect) as GameObject;
			// パーティクル1 - エフェクトのスケール生成.
			tmpObj.transform.localScale = Vector3.one;
			// Names run from LevelUpEffect_1 upward, one per position, in the same order as
			// PARTICLE_POSITION.
			tmpObj.name = string.Format("LevelUpEffect_{0}", count);
			if (particleCamera != null)
			{
				tmpObj.transform.parent = particleCamera.transform;
				tmpObj.transform.localPosition = pos;
			}
			this.effectList.Add(tmpObj);
			count++;
		}
		
		foreach (var target in this.effectList)
		{
			// An effect that is null, for example one destroyed while an earlier wait was running,
			// ends the whole sequence rather than skipping ahead to later effects.
			if (target == null) break;
			var obj = target.GetComponentsInChildren<ParticleEmitter>();
			foreach (var o in obj)
			{
				o.Emit();
			}
			// Each effect fires 0.54 s after the one before it, so three positions take about 1.08
			// s after the first burst.
			yield return new WaitForSeconds(0.54f);
		}
	}
}
