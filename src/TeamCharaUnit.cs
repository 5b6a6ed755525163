/*
 * Shows one battle-team slot, chosen by the index given to Init, with the creature's animation,
 * stats, attribute icon, leader badge and status badge, or hides them when the slot is empty. Init
 * must run before the other methods, because it sets the slot index and the sprite they read. In
 * drag mode, a press clones the animation sprite, OnDrag moves the clone with the touch, and
 * release destroys it; outside drag mode a press only plays a sound. Clicks are forwarded to the
 * root object as TeamCharaMessageReceiver with the slot index.
 */
using UnityEngine;

using DinosaurLib;

public class TeamCharaUnit : MonoBehaviour {

	GameObject _root;
	
	public GameObject chara;
	int _index;
	public SsSprite _animationFile;
	/// <summary>
	/// Drag copy of _animationFile; it exists only between a press and its release.
	/// </summary>
	SsSprite _cloneAnimationFile;

	public UILabel _lv;
	public UILabel _hp;
	public UILabel _def;
	public UILabel _rec;
	public UILabel _atk;
	public UISprite icon;
	public UISprite _leader;
	public UISprite _status;

	public enum DragMode
	{
		No,
		Yes,
	}
	DragMode _dragMode;

	const string STATUS_BG = "StatusInfo/StatusBg";
	GameObject _statusBg;

	void Awake()
	{
		_statusBg = gameObject.transform.Find( STATUS_BG ).gameObject;
	}

	/// <summary>
	/// Hides and pauses the sprite first, so nothing plays until SetParam finds a creature in the
	/// slot.
	/// </summary>
	public void Init( GameObject root, int index )
	{
		_animationFile = chara.GetComponent<SsSprite> ();
		_animationFile.gameObject.SetActive (false);
		_animationFile.Pause ();

		_index = index;
		_root = root;
		_status.gameObject.SetActive( false );
		SetParam();
	}

	/// <summary>
	/// Changes the stats background only for an occupied slot; an empty slot keeps the hidden state
	/// that SetParam gave it.
	/// </summary>
	public void displayStatus( bool display )
	{
		BattleMemberData battleMemberData = DApiReceiverData.playerData.battleMemberData[_index];
		DinosaurData dinoData = Dinosaur.GetDinosaurData( battleMemberData.dragonId );

		if( battleMemberData.dragonId.Year != 2000 && dinoData != null )
		{
			_statusBg.gameObject.SetActive( display );
		}
	}
	
	void SetParam()
	{
		try 
		{
			BattleMemberData battleMemberData = DApiReceiverData.playerData.battleMemberData[_index];
			DinosaurData dinoData = Dinosaur.GetDinosaurData( battleMemberData.dragonId );

			// A dragonId in year 2000 marks an empty slot; when the id names no creature, this
			// code writes that marker into battleMemberData.dragonId.
			if( battleMemberData.dragonId.Year == 2000 || dinoData == null )
			{
				_statusBg.gameObject.SetActive( false );
				_animationFile.gameObject.SetActive (false);
				_leader.gameObject.SetActive( false );
				if( dinoData == null )
				{
					battleMemberData.dragonId = new System.DateTime( 2000, 1, 1 );
				}
				return;
			}

			_statusBg.gameObject.SetActive( true );

			CharaShow();
			_animationFile.gameObject.SetActive( true );

			_lv.text = string.Format( "{0}", Dinosaur.CalcDinosaurLv (dinoData.exp ) );
			_hp.text = dinoData.dinosaurBattleData.strength.ToString();
			_def.text = dinoData.dinosaurBattleData.def.ToString();
			_rec.text = dinoData.dinosaurBattleData.heal.ToString();
			_atk.text = dinoData.dinosaurBattleData.attack.ToString();
			// MakePixelPerfect sets the icon to its native size, and the scale set right after
			// shrinks it to 72 percent.
			icon.spriteName = Dinosaur.AttributeIconName( Dinosaur.GetAttributeId( dinoData.dinosaurMasId ), Dinosaur.AttributeIconStatus.BigIcon );
			icon.MakePixelPerfect();
			icon.gameObject.transform.localScale = new Vector3(0.72f, 0.72f, 1.0f);
			if (battleMemberData.leader)
			{
    			_leader.gameObject.SetActive (true);
			}
			else
			{
    			_leader.gameObject.SetActive (false);
			}
			// SetStatus reads the creature data without a null check, so it runs only here, after
			// the empty-slot test.
			SetStatus();
		} 
		catch( System.Exception e ) 
		{
			// Any exception is logged and swallowed, so labels set before it keep their new
			// values.
			DebugPlayMode.LogError( "編成のSetParam関数で例外発生 e:" + e.ToString() );
		}
	}

	void SetStatus()
	{
		BattleMemberData battleMemberData = DApiReceiverData.playerData.battleMemberData[_index];
		DinosaurData dinoData = Dinosaur.GetDinosaurData( battleMemberData.dragonId );

		if( dinoData.status == 4 )	// 進化ダイナソー
		{
			_status.gameObject.SetActive( true );
			_status.spriteName = "Icon_SIm_Main_BadgeEvoolution";
		}
		else if( dinoData.status == 2 )	// 育成中ダイナソー
		{
			_status.gameObject.SetActive( true );
			_status.spriteName = "Icon_SIm_Main_BadgeBreed";
		}
		else
		{
			_status.gameObject.SetActive( false );
		}
	}

	void CharaShow()
	{
		BattleMemberData battleMemberData = DApiReceiverData.playerData.battleMemberData[_index];
		DinosaurData dinoData = Dinosaur.GetDinosaurData( battleMemberData.dragonId );

		if( battleMemberData.dragonId.Year == 2000 || dinoData == null )
		{
			return;
		}


		// Pausing and resetting first stops the previous creature's motion before the new
		// animation is assigned.
		_animationFile.Pause();
		_animationFile.ResetAnimationStatus();

		MasterDinosaur master = Dinosaur.GetMasterData ( dinoData.dinosaurMasId );
		Dinosaur.Generation generation = Dinosaur.CalcGenerationFromExp (dinoData.exp);
		// Start and end frames are set both before and after Animation is assigned, so the
		// chara-motion range holds even if assignment changes them.
		_animationFile._startAnimeFrame = master.motion.startFlame [(int)EnumMotionDinosaur.SimDiaChara];
		_animationFile._endAnimeFrame = master.motion.endFlame [(int)EnumMotionDinosaur.SimDiaChara];
		_animationFile.Animation = Util.MakeCharaSsAnimation ( Util.SSFileKind.DragonRGBA,
		                                                      dinoData.dinosaurMasId, 
		                                                      generation);
		_animationFile._startAnimeFrame = master.motion.startFlame [(int)EnumMotionDinosaur.SimDiaChara];
		_animationFile._endAnimeFrame = master.motion.endFlame [(int)EnumMotionDinosaur.SimDiaChara];
		_animationFile.Play ();
	}

	public void SetLeaderCap( bool b )
	{
		if (b)
		{
            _leader.gameObject.SetActive( true );
		}
		else
		{
            _leader.gameObject.SetActive( false );
		}
	}

	void OnPress(bool isPressed)
	{
		// The clone is destroyed on any release before the multi-touch test, so a drag copy never
		// outlives its press; with two or more touches, no clone is made.
		if( isPressed == false && _cloneAnimationFile != null )
		{
			Destroy( _cloneAnimationFile.gameObject );
			_cloneAnimationFile = null;
		}

        if (Input.touchCount >= 2)
        {
            return;
        }

		DebugPlayMode.Log( string.Format( "TeamCharaUnit OnPress {0}", isPressed ) );
		if( _dragMode == DragMode.Yes )
		{
			if( isPressed == true )
			{
				_cloneAnimationFile = Instantiate( _animationFile );
				_cloneAnimationFile.gameObject.transform.parent = gameObject.transform.parent.gameObject.transform;
				Vector3 vec = chara.transform.position;
				
				// The clone sits 0.1 world units above the creature, the same offset that OnDrag
				// keeps.
				_cloneAnimationFile.gameObject.transform.position = new Vector3( vec.x, vec.y + 0.1f, vec.z );
				_cloneAnimationFile.transform.localRotation = Quaternion.identity;
				_cloneAnimationFile.transform.localScale = new Vector3(1, 1, 1);
			}
		}
		else
		{
			if (isPressed == true) 
			{
				SoundManager.PlaySE( SoundManager.SE_TYPE.OBJECT_SELECT, false, 1.0f, false );
			}
		}
		return;
	}

	public void OnClick()
	{
		if( _root != null )
		{
			// SendMessage calls TeamCharaMessageReceiver on the root's components, passing the
			// slot index.
			_root.SendMessage( "TeamCharaMessageReceiver", _index );
		}
		DebugPlayMode.Log( "TeamCharaUnit click" );
	}

	void OnDrag(Vector2 delta)
	{
		if( _dragMode == DragMode.Yes )
		{
			if( _cloneAnimationFile != null )
			{
				// Converts the last touch position to world space and keeps this unit's z, so the
				// clone follows the finger at the unit's depth.
				Vector2 curPos = UICamera.lastTouchPosition;
				Vector2 wPos = UICamera.currentCamera.ScreenToWorldPoint( curPos );
				_cloneAnimationFile.gameObject.transform.position = new Vector3( wPos.x, wPos.y + 0.1f, this.transform.position.z );
			}
		}
	}

	public void SetDragMode( DragMode mode )
	{
		_dragMode = mode;
	}
}
