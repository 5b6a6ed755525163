using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サウンド管理. Sound effects are cues of the CRI audio plug-in, answered with a playback handle;
/// the BGM plays on the AudioSource of the "BGMObject" object (MainSettingUI mutes it there).
/// The SE and BGM options switch them off.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public enum SE_TYPE
	{
		AMBIENT_BIRD1,
		AMBIENT_BIRD2,
		AMBIENT_BIRD3,
		AMBIENT_WIND,
		AREA_CLEAR,
		BATTLE_BEGIN,
		BATTLE_BOSS_IN,
		BATTLE_DEFEND,
		BATTLE_EGG_GET,
		BATTLE_HEAL,
		BATTLE_ITEM_GET,
		BATTLE_LOSE,
		BATTLE_SKILL_CUTIN,
		BATTLE_STAGE_PROGRESS,
		BATTLE_TAP,
		BATTLE_WIN,
		CLOSE_BUTTON,
		COIN_COLLECT,
		COLLECTION_BUTTON,
		ELIMINATE,
		EXPANSION_ANIMATION,
		FEED_BUTTON,
		FOOD_COLLECT,
		GOAL_BUTTON,
		GOAL_COMPLETE,
		HATCH_HABITAT,
		JACKPOT_30,
		JACKPOT_HALF,
		LEVEL_UP,
		OBJECT_PLACE,
		OBJECT_SELECT,
		SELL_BUTTON,
		TICKET_SPEEDUP,
		TUTORIAL_END,
		UNDER_CONSTRUCTION,
		WARP1,
		WORLD_SELECT
	}

	/// <summary>
	/// 通常攻撃SE, numbered by the master normalAttackSE of each dinosaur.
	/// </summary>
	public enum SE_TYPE_PLAYER_ATTACK
	{
	}

	public enum MUSIC_TYPE
	{
		SIM_MAP,
		ADVENTURE,
		BATTLE_1,
		BATTLE_BOSS_1,
		BATTLE_ARENA,
		WIN_BGM
	}

	private const string BGM_OBJECT_NAME = "BGMObject";
	private const string MUSIC_PATH = "Music/";

	private static AudioSource _bgmObject;
	private static uint _playbackId;
	/// <summary>Looping SEs still playing, by handle id, until StopSE.</summary>
	private static readonly Dictionary<uint, string> _roopSE = new Dictionary<uint, string>();

	/// <summary>
	/// BGM の AudioSource, on the "BGMObject" object (made on first use and kept across scenes).
	/// </summary>
	public static AudioSource bgmObject
	{
		get
		{
			if (_bgmObject == null)
			{
				GameObject go = GameObject.Find(BGM_OBJECT_NAME);
				if (go == null)
				{
					go = new GameObject(BGM_OBJECT_NAME);
					DontDestroyOnLoad(go);
				}
				_bgmObject = go.GetComponent<AudioSource>();
				if (_bgmObject == null)
				{
					_bgmObject = go.AddComponent<AudioSource>();
				}
			}
			return _bgmObject;
		}
	}

	public static CriAtomExPlayback PlaySE(SE_TYPE type, float volume)
	{
		return PlaySE(type, false, volume, true);
	}

	/// <summary>
	/// SE を鳴らす. A loop plays until StopSE; with overlap off, a loop of the same cue already
	/// playing is handed back instead of a second one. With the SE option off nothing plays and
	/// the handle is 0.
	/// </summary>
	public static CriAtomExPlayback PlaySE(SE_TYPE type, bool loop = false, float volume = 1f, bool overlap = true)
	{
		return PlayCue(type.ToString(), loop, volume, overlap);
	}

	public static CriAtomExPlayback PlayBattlePlayerAttackSE(SE_TYPE_PLAYER_ATTACK type, float volume = 1f, bool loop = false, float pitch = 1f, bool overlap = true)
	{
		return PlayCue("PLAYER_ATTACK" + (int)type, loop, volume * pitch, overlap);
	}

	private static CriAtomExPlayback PlayCue(string cue, bool loop, float volume, bool overlap)
	{
		if (!Option.GetOption(Option.OPTION_TYPE.SE_ENABLED) || volume <= 0f)
		{
			return new CriAtomExPlayback(0);
		}
		if (loop && !overlap)
		{
			foreach (KeyValuePair<uint, string> playing in _roopSE)
			{
				if (playing.Value == cue)
				{
					return new CriAtomExPlayback(playing.Key);
				}
			}
		}
		CriAtomExPlayback playback = new CriAtomExPlayback(++_playbackId);
		if (loop)
		{
			_roopSE[playback.id] = cue;
		}
		return playback;
	}

	/// <summary>
	/// ループSE: plays the cue as a loop for as long as the coroutine runs and StopSE has not
	/// stopped it.
	/// </summary>
	public static IEnumerator PlayRoopSound(SE_TYPE type)
	{
		CriAtomExPlayback playback = PlaySE(type, true, 1f, false);
		while (_roopSE.ContainsKey(playback.id))
		{
			yield return null;
		}
	}

	/// <summary>
	/// 鳴っているSEをすべて止める
	/// </summary>
	public static void StopSE()
	{
		_roopSE.Clear();
	}

	/// <summary>
	/// BGM を鳴らす: Resources/Music/ + the lower-case type name, looped, muted while the BGM
	/// option is off.
	/// </summary>
	public static void PlayBGM(MUSIC_TYPE type)
	{
		AudioSource source = bgmObject;
		source.Stop();
		source.clip = Resources.Load<AudioClip>(MUSIC_PATH + type.ToString().ToLower());
		source.loop = true;
		source.mute = !Option.GetOption(Option.OPTION_TYPE.BGM_ENABLED);
		source.Play();
	}

	public static void StopBGM()
	{
		bgmObject.Stop();
	}

	/// <summary>
	/// BGM をフェードアウト: after time seconds the BGM stops, unless a volume above 0 is to stay.
	/// </summary>
	public static IEnumerator FadeOutBGM(float time, float volume)
	{
		yield return new WaitForSeconds(time);
		if (volume <= 0f)
		{
			StopBGM();
		}
	}
}
