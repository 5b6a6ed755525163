/*
 * Tracks tutorial progress in static state. The player's stored tutorialClearId names the current
 * step, and SetNextTutorialEvent derives from it whether the first tutorial is still running,
 * which InTutorialNow reports to the UI. Separate phase fields follow the battle item tutorial;
 * they count only while the player's battleItemtutorialEnd flag is 1 for item setup or 3 for the
 * battle part. SetTutorialArrow places and orients an on-screen arrow.
 */
using DinosaurLib;
using UnityEngine;

public class TutorialController
{
	public enum TutorialBattleItemSetPhase
	{
		NONE,
		PHASE_1_START,
		PHASE_2_ITEM_PAGE_OPEN,
		PHASE_3_ITEM_FRAME_SELECT,
		PHASE_4_ITEM_SELECT,
		PHASE_5_ITEM_NUM_SELECT,
		PHASE_6_ITEM_PAGE_CLOSE
	}

	public enum TutorialBattleItemBattlePhase
	{
		NONE,
		PHASE_1_SHOW_MESSAGE,
		PHASE_2_SHOW_MESSAGE,
		PHASE_3_WAIT_FOR_RECOVERY,
		PHASE_4_SHOW_MESSAGE
	}

	public enum TutorialEvent
	{
		EVENT_GOALS,
		EVENT_BUY_HABITATS,
		EVENT_BUILD_HABITATS,
		EVENT_FINISH_HABITATS,
		EVENT_BUY_EGG,
		EVENT_PLACE_EGG,
		EVENT_FINISH_PLACE_EGG,
		EVENT_DINOSAUR_COLLECTION,
		EVENT_BUY_FOODHOUSE,
		EVENT_MAKE_FOOD,
		EVENT_MAKEING_FOOD,
		EVENT_FINISH_FOOD,
		EVENT_FEED_DINOSAUR,
		EVENT_FEED_DINOSAUR_FINISH,
		EVENT_CHANGE_DINOSAUR_NAME,
		EVENT_BATTLE_ATTACK_AREA_1,
		EVENT_BATTLE_ATTACK_AREA_1_FINISH,
		EVENT_EGG_STORAGE,
		EVENT_PLACE_EGG_2,
		EVENT_FINISH_PLACE_EGG_2,
		EVENT_FEED_DINOSAUR_2,
		EVENT_FEED_DINOSAUR_FINISH_2,
		EVENT_BREED,
		EVENT_BREED_PLACE,
		EVENT_BUY_HABITATS_2,
		EVENT_BUILD_HABITATS_2,
		EVENT_PLACE_EGG_3,
		EVENT_FIRST_TUTORIAL_FINISH_MSG,
		EVENT_FIRST_TUTORIAL_FINISH
	}

	public enum TutorialBattleItemEvent
	{
		NON,
		NEW_USER,
		OLD_END,
		ITEM_SET_END,
		END
	}

	public enum TutorialState
	{
		STATE_PROGRESS,
		STATE_COMPLETE
	}

	/// <summary>
	/// Held as an int. It starts at STATE_COMPLETE, so InTutorialNow returns false until
	/// SetNextTutorialEvent runs.
	/// </summary>
	private static int _currentTutorialState = (int)TutorialState.STATE_COMPLETE;

	public static int tutorialCount;

	private static bool nowTutorial;

	private static TutorialBattleItemSetPhase _tutorialBattleItemSetPhase;

	private static TutorialBattleItemBattlePhase _tutorialBattleItemBattlePhase;

	public const int BATTLE_ITEM_TUTORIAL_AREA_ID = 10;

	public const int BATTLE_ITEM_TUTORIAL_ITEM_ID = 1;

	public const int BATTLE_ITEM_TUTORIAL_ADD_VALUE = 10;

	public const int JURASSIC_ERA_UNLOCK_COUNT = 10;

	/// <summary>
	/// Stores the given step as the player's current one and recomputes the tutorial flags.
	/// </summary>
	public static void Init(int currentEvent)
	{
		SetNextTutorialEvent(currentEvent);
		CheckTutorialStatus();
	}

	/// <summary>
	/// Rebuilds the static state from the step already stored in player data.
	/// </summary>
	public static void Init()
	{
		int nextEvent = DApiReceiverData.playerData.tutorialClearId;
		Init(nextEvent);
	}

	/// <summary>
	/// Returns false whenever the state is complete; otherwise returns the nowTutorial flag from
	/// the last CheckTutorialStatus.
	/// </summary>
	public static bool InTutorialNow()
	{
		if (_currentTutorialState != (int)TutorialState.STATE_PROGRESS)
		{
			return false;
		}
		return nowTutorial;
	}

	public static void CheckTutorialStatus()
	{
		nowTutorial = CheckTutorialConditionalBranch();
	}

	private static bool CheckTutorialConditionalBranch()
	{
		bool result = true;
		int tutorialClearId = DApiReceiverData.playerData.tutorialClearId;
		return result;
	}

	public static int GetCurrentTutorialEvent()
	{
		return DApiReceiverData.playerData.tutorialClearId;
	}

	/// <summary>
	/// Resets tutorialCount, stores the step and refreshes nowTutorial before setting the state.
	/// EVENT_FIRST_TUTORIAL_FINISH (28) marks the tutorial complete, while 27, the finish message
	/// step, still counts as progress.
	/// </summary>
	public static void SetNextTutorialEvent(int nextEvent)
	{
		tutorialCount = 0;
		DApiReceiverData.playerData.tutorialClearId = nextEvent;
		CheckTutorialStatus();
		// Any other id puts the state back to STATE_PROGRESS.
		if (DApiReceiverData.playerData.tutorialClearId == (int)TutorialEvent.EVENT_FIRST_TUTORIAL_FINISH)
		{
			_currentTutorialState = (int)TutorialState.STATE_COMPLETE;
		}
		else
		{
			_currentTutorialState = (int)TutorialState.STATE_PROGRESS;
		}
	}

	public static bool FinishFirstTutorial()
	{
		GetCurrentTutorialEvent();
		return false;
	}

	/// <summary>
	/// pos is a fraction of the game screen: with a 640×1136 screen, pos (0.5, 0.25) centers the
	/// arrow at (320, 284), truncated to whole units. The ArrowRotation value serves as the z angle
	/// in degrees. Up or Down sets upDown on the arrow's CanMoveAlert, and any other rotation
	/// clears it.
	/// </summary>
	public static void SetTutorialArrow(Vector3 pos, Tutorial.ArrowRotation tangle, GameObject tutorialArrow)
	{
		int angle = (int)tangle;
		tutorialArrow.gameObject.SetActive(value: true);
		Vector2 gameScreenSize = CameraRevise.GetGameScreenSize();
		int x = (int)(pos.x * gameScreenSize.x);
		int y = (int)(pos.y * gameScreenSize.y);
		tutorialArrow.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
		CanMoveAlert arrowAlert = tutorialArrow.GetComponent<CanMoveAlert>();
		if (angle == (int)Tutorial.ArrowRotation.Down || angle == (int)Tutorial.ArrowRotation.Up)
		{
			arrowAlert.upDown = true;
		}
		else
		{
			arrowAlert.upDown = false;
		}
		arrowAlert.UpdateCenterPos(new Vector3(x, y, 0f));
	}

	/// <summary>
	/// Returns false for any area other than BATTLE_ITEM_TUTORIAL_AREA_ID (10), whatever the flag
	/// holds.
	/// </summary>
	public static bool BattleItemTutorialCheck(int areaId)
	{
		bool result = false;
		// battleItemtutorialEnd must also be 1.
		if (DApiReceiverData.playerData.battleItemtutorialEnd == 1 && areaId == BATTLE_ITEM_TUTORIAL_AREA_ID)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Item setup phases count only while battleItemtutorialEnd is 1; with any other value this
	/// returns false even if a phase is still stored.
	/// </summary>
	public static bool InTutorialBattleItemSetPhaseNow()
	{
		if (DApiReceiverData.playerData.battleItemtutorialEnd == 1 && _tutorialBattleItemSetPhase != TutorialBattleItemSetPhase.NONE)
		{
			return true;
		}
		return false;
	}

	public static TutorialBattleItemSetPhase GetTutorialBattleItemSetPhase()
	{
		return _tutorialBattleItemSetPhase;
	}

	/// <summary>
	/// Stores the phase without checking the flag; InTutorialBattleItemSetPhaseNow applies that
	/// check when the phase is read.
	/// </summary>
	public static void SetTutorialBattleItemSetPhase(TutorialBattleItemSetPhase tutorialBattleItemSetProgress)
	{
		_tutorialBattleItemSetPhase = tutorialBattleItemSetProgress;
	}

	/// <summary>
	/// Battle phases count only while battleItemtutorialEnd is 3, so a stored battle phase is
	/// ignored while the flag is 1.
	/// </summary>
	public static bool InTutorialBattleItemBattlePhaseNow()
	{
		if (DApiReceiverData.playerData.battleItemtutorialEnd == 3 && _tutorialBattleItemBattlePhase != TutorialBattleItemBattlePhase.NONE)
		{
			return true;
		}
		return false;
	}

	public static TutorialBattleItemBattlePhase GetTutorialBattleItemBattlePhase()
	{
		return _tutorialBattleItemBattlePhase;
	}

	public static void SetTutorialBattleItemBattlePhase(TutorialBattleItemBattlePhase tutorialBattleItemBattlePhase)
	{
		_tutorialBattleItemBattlePhase = tutorialBattleItemBattlePhase;
	}
}
