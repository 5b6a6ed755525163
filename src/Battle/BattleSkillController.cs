/*
 * Plays the skill cut-in for a battle character and shows or hides the player and enemy skill-info
 * panels. Battle code reaches it through the static instance set in Awake. It runs
 * SkillCutInEffect or SkillCutInEffectEnemy as a coroutine, and each one raises busyCutIN for its
 * 1.5-second run. Each also starts three sprite animations and a fading skill-name label, and
 * starts SkillBgControll alongside to fade a black backdrop in and out. The two coroutines share
 * the cutinEnd flag: the backdrop is switched off only when a fade finishes after the character
 * animation has set that flag through OnSkillCutInEffectFinish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DinosaurLib;
using Battle;

namespace Battle
{
public class BattleSkillController : MonoBehaviour 
{
	/// <summary>
	/// シーンに一つしかないインスタンスを返す。
	/// </summary>
	/// <value>The instance.</value>
	public static BattleSkillController instance { get; private set; }

	private GameObject _skillInfo;
	private GameObject _enemySkillInfo;

	private const string SKILL_INFO_PATH  = "SkillInfo";
	private const string SKILL_ENEMY_INFO_PATH = "EnemySkillInfo"; 

	private const float SkillWaitTime = 1.5f;

	public SsSprite ssSpeed;
	public SsSprite ssSkillName;
	public SsSprite ssCutINChara;
	public UISprite bgblack;
	public UILabel cutINSkillName;
	/// <summary>
	/// True from the first step of a cut-in coroutine until its sprites are hidden after
	/// SkillWaitTime.
	/// </summary>
	public bool busyCutIN;

	/// <summary>
	/// Set by OnSkillCutInEffectFinish when the character animation ends and cleared at the start
	/// of each cut-in; CutinEnd reads it to decide whether a finished backdrop fade may hide
	/// bgblack.
	/// </summary>
	bool cutinEnd;

	


	void Awake()
	{
		// Find returns null when no direct child has this name, so the .gameObject access would
		// throw; both children must exist under this object.
		_skillInfo = gameObject.transform.Find(SKILL_INFO_PATH).gameObject;
		_enemySkillInfo = gameObject.transform.Find(SKILL_ENEMY_INFO_PATH).gameObject;

		// The backdrop stays hidden until SkillBgControll enables it.
		bgblack.enabled = false;


		// OnDestroy clears this again, so a destroyed controller is not reached through the
		// static.
		instance = this;
	}

	void OnDestroy(){instance=null;}

	void Start()
	{
		SkillInfo.GetInstance().gameObject.SetActive(false);
		EnemySkillInfo.GetInstance().gameObject.SetActive(false);

		cutINSkillName.enabled = false;
		// Depth 30 draws the label above lower-depth widgets in the same panel.
		cutINSkillName.depth = 30;

		busyCutIN = false;
	}


	public void SetSkillInfo( int no )
	{
		SkillInfo.GetInstance().gameObject.SetActive(true);
		SkillInfo.GetInstance().Initalize( no );
	}

	public void NoSkillInfo()
	{
		SkillInfo.GetInstance().gameObject.SetActive(false);
	}

	public void SetEnemySkillInfo( int no )
	{
		EnemySkillInfo.GetInstance().gameObject.SetActive(true);
		EnemySkillInfo.GetInstance().Initalize( no );
	}

	public void NoEnemySkillInfo()
	{
		EnemySkillInfo.GetInstance().gameObject.SetActive(false);
	}


	/// <summary>
	/// Player-side cut-in. It must be run with StartCoroutine or yielded from another coroutine,
	/// because calling the iterator on its own runs none of its body. The sprites face right (x
	/// scale 1) and the name label is left-pivoted at x = -300.
	/// </summary>
	public IEnumerator SkillCutInEffect( Battle.Character.CharaStatus status ) 
	{
		busyCutIN = true;
		
		// Waits one frame after raising busyCutIN before any effect starts.
		yield return null;

		// Reset before SkillBgControll starts, so a flag left from the previous cut-in cannot hide
		// the new backdrop early.
		cutinEnd = false;

		StartCoroutine(SkillBgControll());

		//エフェクト
		ssSpeed.PlayCount = 1;
		ssSpeed.transform.localScale = new Vector3( 1f, 1, 1);
		ssSpeed.gameObject.SetActive(true);
		ssSpeed.ResetAnimationStatus();
		ssSpeed.Play();

		ssSkillName.PlayCount = 1;
		ssSkillName.transform.localScale = new Vector3( 1f, 1, 1);
		ssSkillName.gameObject.SetActive(true);
		ssSkillName.ResetAnimationStatus();
		ssSkillName.Play();

		// Loads the cut-in animation for this character number and generation before it is played.
		ssCutINChara.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.CharacterCutIn, status.charaNo, status.generation );
		ssCutINChara.PlayCount = 1;
		ssCutINChara.transform.localScale = new Vector3( 1f, 1, 1);
		ssCutINChara.gameObject.SetActive(true);
		ssCutINChara.ResetAnimationStatus();
		ssCutINChara.Play();

		// Assigning replaces any handler set earlier; when this one-shot animation ends, cutinEnd
		// becomes true.
		ssCutINChara.AnimationFinished = OnSkillCutInEffectFinish;

		cutINSkillName.pivot        = UIWidget.Pivot.Left;
		// Only x changes; y and z keep their scene values.
		cutINSkillName.transform.localPosition = new Vector3( -300, cutINSkillName.transform.localPosition.y, cutINSkillName.transform.localPosition.z);
		cutINSkillName.enabled = true;
		MasterDinosaur master = Dinosaur.GetMasterData( status.charaNo );
		cutINSkillName.text = master.battleSkill.name;

		// Needs a TweenAlpha on the label's object; resetting to the beginning replays the fade
		// for every cut-in.
		TweenAlpha alpha = cutINSkillName.gameObject.GetComponent<TweenAlpha>();
		alpha.ResetToBeginning();
		alpha.PlayForward();

		SoundManager.PlaySE( SoundManager.SE_TYPE.BATTLE_SKILL_CUTIN, false);

		// After 1.5 s the sprites and label are hidden whether or not their animations finished;
		// the backdrop is left to SkillBgControll.
		yield return new WaitForSeconds(SkillWaitTime);

		ssSpeed.gameObject.SetActive(false);
		ssSkillName.gameObject.SetActive(false);
		ssCutINChara.gameObject.SetActive(false);

		cutINSkillName.enabled = false;

		busyCutIN = false;
	}

	/// <summary>
	/// Enemy-side mirror of SkillCutInEffect: the three sprites use x scale -1 and the label is
	/// right-pivoted at x = 300. Timing, sound and flags match the player version.
	/// </summary>
	public IEnumerator SkillCutInEffectEnemy( Battle.Character.CharaStatus status ) 
	{
		busyCutIN = true;

		
		yield return null;

		cutinEnd = false;

		StartCoroutine(SkillBgControll());

		//エフェクト
		ssSpeed.PlayCount = 1;
		ssSpeed.transform.localScale = new Vector3( -1f, 1, 1);
		ssSpeed.gameObject.SetActive(true);
		ssSpeed.ResetAnimationStatus();
		ssSpeed.Play();

		ssSkillName.PlayCount = 1;
		ssSkillName.transform.localScale = new Vector3( -1f, 1, 1);
		ssSkillName.gameObject.SetActive(true);
		ssSkillName.ResetAnimationStatus();
		ssSkillName.Play();

		ssCutINChara.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.CharacterCutIn, status.charaNo, status.generation );
		ssCutINChara.PlayCount = 1;
		ssCutINChara.transform.localScale = new Vector3( -1f, 1, 1);
		ssCutINChara.gameObject.SetActive(true);
		ssCutINChara.ResetAnimationStatus();
		ssCutINChara.Play();

		ssCutINChara.AnimationFinished = OnSkillCutInEffectFinish;

		cutINSkillName.pivot        = UIWidget.Pivot.Right;
		cutINSkillName.transform.localPosition = new Vector3( 300, cutINSkillName.transform.localPosition.y, cutINSkillName.transform.localPosition.z);
		cutINSkillName.enabled = true;
		MasterDinosaur master = Dinosaur.GetMasterData( status.charaNo );
		cutINSkillName.text = master.battleSkill.name;


		TweenAlpha alpha = cutINSkillName.gameObject.GetComponent<TweenAlpha>();
		alpha.ResetToBeginning();
		alpha.PlayForward();

		SoundManager.PlaySE( SoundManager.SE_TYPE.BATTLE_SKILL_CUTIN, false);

		yield return new WaitForSeconds(SkillWaitTime);

		ssSpeed.gameObject.SetActive(false);
		ssSkillName.gameObject.SetActive(false);
		ssCutINChara.gameObject.SetActive(false);

		cutINSkillName.enabled = false;

		busyCutIN = false;


	}

	/// <summary>
	/// Fades bgblack in after a 0.3 s delay, then about 1 s after starting plays the same tween
	/// backwards with a 0.18 s delay.
	/// </summary>
	private IEnumerator SkillBgControll()
	{
		bgblack.enabled = true;

		TweenAlpha twBg = bgblack.gameObject.GetComponent<TweenAlpha>();
		// Set clears earlier onFinished handlers before adding CutinEnd, so repeated cut-ins do
		// not stack callbacks; CutinEnd runs at the end of both the forward and the reverse fade.
		EventDelegate.Set(twBg.onFinished, new EventDelegate.Callback(CutinEnd));
		twBg.ResetToBeginning();
		twBg.delay = 0.3f;
		twBg.enabled = true;

		twBg.PlayForward();

		yield return new WaitForSeconds(0.999f);

		twBg.delay = 0.18f;

		twBg.PlayReverse();
	}

	private void CutinEnd()
	{
		// If the character animation has not finished yet, this fade end is ignored and bgblack
		// stays enabled.
		if( cutinEnd )
		{
			bgblack.enabled = false;	
		}
	}


	
	public void OnSkillCutInEffectFinish(SsSprite ss)
	{
		cutinEnd = true;
	}


	/// <summary>
	/// Builds a cut-in file name, where d3 pads the id to three digits: id 7 with GENERATION_1ST
	/// gives "CutIn_Chr007_1st_ssa". Any other generation logs an error and returns null.
	/// </summary>
	string CutinSkillPath( int id, Dinosaur.Generation generation )
	{
		switch(generation)
		{
		case Dinosaur.Generation.GENERATION_1ST:
			return string.Format("CutIn_Chr{0:d3}_1st_ssa", id);
		case Dinosaur.Generation.GENERATION_2ND:
			return string.Format("CutIn_Chr{0:d3}_2nd_ssa", id);
		}
		
		DebugPlayMode.LogError("NON CutinSkillPath");
		return null;
	}

}
}
