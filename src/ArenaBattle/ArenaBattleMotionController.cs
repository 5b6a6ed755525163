/*
 * Switches a character sprite to an animation built from the character's master id and generation,
 * then plays the frame range that the character's master data stores for the requested motion.
 * Both methods follow the same order: load the animation, rewind to frame 0, read the start and
 * end frames from one slot of the master tables, attach the optional finish callback, reset status
 * and play. SetBattleAnimation pauses first and maps each of its four commands to a fixed slot.
 * SetAnimation uses the motion enum's integer value as the slot.
 */
namespace ArenaBattle
{
	public class ArenaBattleMotionController : UnityEngine.MonoBehaviour
	{

		public const string BATTLE_PRE_PATH = "Prefab/SpriteStudioPrefabsFromInstance/BattleWarning_ssa";

		/// <summary>
		/// Each command selects a fixed slot in the master start and end frame arrays (BattleMove
		/// 6, BattleWait 7, BattleAttack 8, BattleChara 9); the slot is not the enum's own value.
		/// </summary>
		public enum CommandList
		{
			BattleMove,
			BattleWait,
			BattleAttack,
			BattleChara
		}

		public static void SetBattleAnimation(SsSprite motionFile, int charaMstId, Dinosaur.Generation ration, CommandList command, SsSprite.AnimationCallback finishAction = null)
		{
			motionFile.Pause();

			SsAnimation _name = DinosaurLib.Util.MakeCharaSsAnimation(DinosaurLib.Util.SSFileKind.DragonRGBA, charaMstId, ration);

			motionFile.Animation = _name;
			// The current frame is rewound before the new range is set, so the new animation does
			// not resume from the frame where the previous one stopped.
			motionFile._animeFrame = 0f;

			DinosaurLib.MasterDinosaur masterData = Dinosaur.GetMasterData(charaMstId);

			// Only the attack command sets PlayCount to 1; the other three set it to 0. A command
			// outside the four cases leaves the previous range and callback in place.
			switch (command) {
				case CommandList.BattleMove:
					{
						motionFile.PlayCount = 0;
						motionFile._startAnimeFrame = masterData.motion.startFlame[6];
						motionFile._endAnimeFrame = masterData.motion.endFlame[6];
						// AnimationFinished is assigned, not added to, so a null finishAction
						// clears any callback left from an earlier call.
						motionFile.AnimationFinished = finishAction;
						break;
					}

				case CommandList.BattleWait:
					{
						motionFile.PlayCount = 0;
						motionFile._startAnimeFrame = masterData.motion.startFlame[7];
						motionFile._endAnimeFrame = masterData.motion.endFlame[7];
						motionFile.AnimationFinished = finishAction;
						break;
					}

				case CommandList.BattleAttack:
					{
						motionFile.PlayCount = 1;
						motionFile._startAnimeFrame = masterData.motion.startFlame[8];
						motionFile._endAnimeFrame = masterData.motion.endFlame[8];
						motionFile.AnimationFinished = finishAction;
						break;
					}

				case CommandList.BattleChara:
					{
						motionFile.PlayCount = 0;
						motionFile._startAnimeFrame = masterData.motion.startFlame[9];
						motionFile._endAnimeFrame = masterData.motion.endFlame[9];
						motionFile.AnimationFinished = finishAction;
						break;
					}
			}

			// Status is reset only after the new animation, range and callback are in place, and
			// then playback starts.
			motionFile.ResetAnimationStatus();
			motionFile.Play();
		}

		public static void SetAnimation(SsSprite motionFile, int charaMstId, Dinosaur.Generation ration, DinosaurLib.EnumMotionDinosaur motion, SsSprite.AnimationCallback finishAction = null)
		{
			SsAnimation _name = DinosaurLib.Util.MakeCharaSsAnimation(DinosaurLib.Util.SSFileKind.DragonRGBA, charaMstId, ration);

			motionFile.Animation = _name;
			motionFile._animeFrame = 0f;

			DinosaurLib.MasterDinosaur masterData = Dinosaur.GetMasterData(charaMstId);

			// The motion's integer value is the array index: a motion whose value is 8 reads
			// startFlame[8] and endFlame[8].
			if (motion == DinosaurLib.EnumMotionDinosaur.BattleAttack) {
				motionFile.PlayCount = 1;
				motionFile._startAnimeFrame = masterData.motion.startFlame[(int)motion];
				motionFile._endAnimeFrame = masterData.motion.endFlame[(int)motion];
				motionFile.AnimationFinished = finishAction;
			} else {
				motionFile.PlayCount = 0;
				motionFile._startAnimeFrame = masterData.motion.startFlame[(int)motion];
				motionFile._endAnimeFrame = masterData.motion.endFlame[(int)motion];
				motionFile.AnimationFinished = finishAction;
			}

			motionFile.ResetAnimationStatus();
			motionFile.Play();
		}

	}
}
