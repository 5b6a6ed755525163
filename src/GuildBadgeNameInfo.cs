/*
 * Shows the player's guild badge and name once the player's level reaches the guild minimum, and
 * hides both below it. It refreshes on enable and whenever ForceUpdate raises a static flag that
 * Update checks.
 */
using UnityEngine;
using DinosaurLib;

public class GuildBadgeNameInfo : MonoBehaviour
{
	[SerializeField] private UISprite		_guildBadge;
	[SerializeField] private UILabel		_guildName;

	/// <summary>
	/// Shared by all instances: the first instance whose Update sees the flag clears it and
	/// refreshes.
	/// </summary>
	private static bool						updateTrigger	= false;

	private bool							isVisible 		= false;

	void OnEnable()
	{
		UpdateUI();		
	}

	void Update()
	{
		if(updateTrigger == true)
		{
			updateTrigger = false;
			UpdateUI();
		}
	}

	void UpdateUI()
	{
		CheckForLevel();
		ChangeBadge();
		ChangeName();	
	}

	public static void ForceUpdate()
	{
		updateTrigger = true;
	}

	void CheckForLevel()
	{
		// Only ever sets isVisible to true, so once the level is reached this component stays
		// visible.
		if(DApiReceiverData.masterGuildMinLv <= CalcPlayerLv.CalcLv(DApiReceiverData.playerData.totalExp))
		{
			isVisible = true;
		}
	}

	void ChangeBadge()
	{
		if(_guildBadge == null) return;
		if(!isVisible)
		{
			_guildBadge.gameObject.SetActive(false);
			return;
		}
		else
		{
			_guildBadge.gameObject.SetActive(true);

			if(GuildManager.GetGuildId() == 0)
			{
				_guildBadge.spriteName = "Icon_Clan_Clan_Badge000";
			}
			else
			{
				// coatArms selects the sprite by a three-digit number, so 7 gives
				// Icon_Clan_Clan_Badge007; guild id 0 uses the 000 sprite.
				_guildBadge.spriteName = "Icon_Clan_Clan_Badge" + GuildManager.guildBaseInfo.coatArms.ToString("000");
			}
		}
	}

	void ChangeName()
	{
		if(_guildName == null) return;
		if(!isVisible)
		{
			_guildName.gameObject.SetActive(false);
			return;
		}
		else
		{
			// For Japanese the label takes font 0 from its FontContainer; other languages take
			// font 1.
			_guildName.gameObject.SetActive(true);

			// フォントの変更
			if(PlatformManager.GetLocalLanguageCode() == "JA")
			{
				// JP Font
				_guildName.ambigiousFont = _guildName.gameObject.GetComponent<FontContainer>().ReturnFont(0);
			}
			else
			{
				// Default Font
				_guildName.ambigiousFont = _guildName.gameObject.GetComponent<FontContainer>().ReturnFont(1);
			}

			if(GuildManager.GetGuildId() == 0)
			{
				_guildName.text = Localization.Get("NoClan");
			}
			else
			{
				_guildName.text = GuildManager.guildBaseInfo.name;
			}
		}
	}
}
