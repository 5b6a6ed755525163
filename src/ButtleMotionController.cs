/*
 * Points an SsSprite at a dinosaur's animation and plays one motion's frame range from it. Both
 * methods pause the sprite, zero its frame fields and build the animation from the master id and
 * generation. They then read the motion's start and end frames from the dinosaur master table,
 * indexed by the motion enum's integer value. An attack motion gets PlayCount 1 and every other
 * motion gets 0, while the finish callback is set either way. The sprite's status is reset after
 * the new range is set, and only then is Play called.
 */
using UnityEngine;
using DinosaurLib;

public class ButtleMotionController : MonoBehaviour
{

    /// <summary>
    /// Battle-only subset of motions; SetButtleAnimation maps each member to the EnumMotionDinosaur
    /// value of the same name.
    /// </summary>
    public enum CommandList
    {
        BattleMove,
        BattleWait,
        BattleAttack,
        BattleChara
    }

    public const string BATTLE_PRE_PATH = "Prefab/SpriteStudioPrefabsFromInstance/BattleWarning_ssa";


    /// <summary>
    /// バトル用ssアニメーション設定
    /// </summary>
    /// <param name="motionFile"></param>
    /// <param name="charaMstId"></param>
    /// <param name="generation"></param>
    /// <param name="command"></param>
    /// <param name="finishAction"></param>
    public static void SetButtleAnimation(SsSprite motionFile, int charaMstId, Dinosaur.Generation generation, CommandList command, SsSprite.AnimationCallback finishAction = null)
    {
        // Everything below reconfigures the sprite while it is paused; Play at the end restarts
        // it.
        motionFile.Pause();

        motionFile.ResetAnimationStatus();
        // Zeroed first so that a command matching no case below leaves the range at 0 to 0 rather
        // than the previous motion's frames, with no callback assigned.
        motionFile._animeFrame = 0;
        motionFile._startAnimeFrame = 0;
        motionFile._endAnimeFrame = 0;
        motionFile.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, charaMstId, generation);
        MasterDinosaur masterDino = Dinosaur.GetMasterData(charaMstId);

        switch (command)
        {
            case CommandList.BattleMove:
                motionFile.PlayCount = 0;
                // startFlame and endFlame are indexed by the enum's integer value, so their
                // entries must follow EnumMotionDinosaur's order.
                motionFile._startAnimeFrame = masterDino.motion.startFlame[(int)EnumMotionDinosaur.BattleMove];
                motionFile._endAnimeFrame = masterDino.motion.endFlame[(int)EnumMotionDinosaur.BattleMove];
                motionFile.AnimationFinished = finishAction;
                break;
            case CommandList.BattleWait:
                motionFile.PlayCount = 0;
                motionFile._startAnimeFrame = masterDino.motion.startFlame[(int)EnumMotionDinosaur.BattleWait];
                motionFile._endAnimeFrame = masterDino.motion.endFlame[(int)EnumMotionDinosaur.BattleWait];
                motionFile.AnimationFinished = finishAction;
                break;
            case CommandList.BattleAttack:
                // Attack is the only command with PlayCount 1; the other three use 0.
                motionFile.PlayCount = 1;
                motionFile._startAnimeFrame = masterDino.motion.startFlame[(int)EnumMotionDinosaur.BattleAttack];
                motionFile._endAnimeFrame = masterDino.motion.endFlame[(int)EnumMotionDinosaur.BattleAttack];
                motionFile.AnimationFinished = finishAction;
                break;
            case CommandList.BattleChara:
                motionFile.PlayCount = 0;
                motionFile._startAnimeFrame = masterDino.motion.startFlame[(int)EnumMotionDinosaur.BattleChara];
                motionFile._endAnimeFrame = masterDino.motion.endFlame[(int)EnumMotionDinosaur.BattleChara];
                motionFile.AnimationFinished = finishAction;
                break;
        }
        // Reset again once the new frame range is in place, then play.
        motionFile.ResetAnimationStatus();
        motionFile.Play();
    }

    /// <summary>
    /// ssアニメーション設定
    /// </summary>
    /// <param name="motionFile"></param>
    /// <param name="charaMstId"></param>
    /// <param name="generation"></param>
    /// <param name="motion"></param>
    /// <param name="finishAction"></param>
    public static void SetAnimation(SsSprite motionFile, int charaMstId, Dinosaur.Generation generation, EnumMotionDinosaur motion, SsSprite.AnimationCallback finishAction = null)
    {
        // Unlike SetButtleAnimation, this resets status only after the frames are set, not before
        // the animation is swapped.
        motionFile.Pause();

        motionFile._animeFrame = 0;
        motionFile._startAnimeFrame = 0;
        motionFile._endAnimeFrame = 0;
        motionFile.Animation = Util.MakeCharaSsAnimation(Util.SSFileKind.DragonRGBA, charaMstId, generation);

        motionFile._animeFrame = 0;

        MasterDinosaur masterDino = Dinosaur.GetMasterData(charaMstId);

        // Accepts any motion directly. Only BattleAttack gets PlayCount 1, and every other value
        // takes the default branch, including values with no battle command.
        switch (motion)
        {
            case EnumMotionDinosaur.BattleAttack:
                motionFile.PlayCount = 1;
                motionFile._startAnimeFrame = masterDino.motion.startFlame[(int)motion];
                motionFile._endAnimeFrame = masterDino.motion.endFlame[(int)motion];
                motionFile.AnimationFinished = finishAction;
                break;
            default:
                motionFile.PlayCount = 0;
                motionFile._startAnimeFrame = masterDino.motion.startFlame[(int)motion];
                motionFile._endAnimeFrame = masterDino.motion.endFlame[(int)motion];
                motionFile.AnimationFinished = finishAction;
                break;
        }

        motionFile.ResetAnimationStatus();
        motionFile.Play();
    }
}
