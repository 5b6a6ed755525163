using UnityEngine;

/// <summary>
/// One row in a guild member ranking list, or a blank divider row. Clicking it reports the member's
/// uid to the root.
/// </summary>
public class GuildInfoCard : MonoBehaviour {

	/// <summary>
	/// The root.
	/// </summary>
	GameObject _root = null;
	
	/// <summary>
	/// The index.
	/// </summary>
	int _index = 0;
	
	/// <summary>
	/// UId no.
	/// </summary>
	int	_uid = 0;
	
	/// <summary>
	/// カードのタイプ、
	/// </summary>
	private CardType _cardType;
	
	/// <summary>
	/// The card type.
	/// </summary>
	public enum CardType
	{
		Trophy,
		TreasurePoint,
	}
	
	[SerializeField] private UILabel _labelTypeValue;
	[SerializeField] private UILabel _labelRankValue;
	[SerializeField] private UILabel _labelPointValue;
	[SerializeField] private UILabel _labelNameValue;
	[SerializeField] private UILabel _labelLevelValue;
	[SerializeField] private UILabel _labelTreasurePointValue;

	[SerializeField] private UISprite _cardBg;
	[SerializeField] private UISprite _rankStar;
	[SerializeField] private UISprite _titleMark;
	[SerializeField] private UISprite _charaFrame;
	[SerializeField] private UISprite _charaIcon;
	
	/// <summary>
	/// The trophy background.
	/// </summary>
	[SerializeField] private GameObject _trophyBg;
	
	/// <summary>
	/// The treasure point background.
	/// </summary>
	[SerializeField] private GameObject _treasurePointBg;
	
	/// <summary>
	/// The divider.
	/// </summary>
	[SerializeField] private GameObject _divider;
	
	
	public const string PB_PATH					= "Prefab/Guild/GuildInfoCard";

	/// <summary>
	/// Both backgrounds start hidden, so setData turns on exactly one of them, chosen by the card
	/// type.
	/// </summary>
	void Awake()
	{
		_trophyBg.SetActive(false);
		_treasurePointBg.SetActive(false);
	}
	// Use this for initialization
	/// <summary>
	/// Initalize the specified index and root.
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	/// <param name='root'>
	/// Root.
	/// </param>
	public void Initalize(int index,GameObject root, CardType cardType)
	{
		_root 	= root;
		_index 	= index;
		_cardType = cardType;
	}
	
	/// <summary>
	/// Inits as divider.
	/// </summary>
	public void InitAsDivider()
	{
		// A divider shows only _divider. All other children and the card's own sprite are hidden.
		for(int i = 0; i < this.transform.childCount; i++)
		{		
			this.transform.GetChild(i).gameObject.SetActive(false);
		}
		
		this.GetComponent<UISprite>().enabled = false;
		
		_divider.SetActive(true);
	}
	
	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name='labelTypeValue'>
	/// Label type value.
	/// </param>
	/// <param name='labelRankValue'>
	/// Label rank value.
	/// </param>
	/// <param name='labelPointValue'>
	/// Label point value.
	/// </param>
	/// <param name='labelNameValue'>
	/// Label name value.
	/// </param>
	/// <param name='level'>
	/// Level.
	/// </param>
	/// <param name='uid'>
	/// Uid.
	/// </param>
	/// <param name='titleMark'>
	/// Title mark.
	/// </param>
	/// <param name='labelTreasurePointValue'>
	/// Label treasure point value.
	/// </param>
	public void setData(string labelTypeValue,string labelRankValue,string labelPointValue,string labelNameValue,
							int level, int uid,int titleMark, string labelTreasurePointValue)
	{
		// The player's own row is tinted green. Otherwise every second row (index 1, 3, ...) is
		// grey, and index 0 keeps the prefab colour.
		if(uid == AccountManager.GetStoragePlayerId()){
			_cardBg.color = new Color32(212,255,156,255);
		}else if((_index+1) % 2 == 0){
			_cardBg.color = new Color32(228,228,228,255);
		}
		
		_labelRankValue.text = labelRankValue;
		// The rank text must parse as an integer. Ranks 1 to 3 get a medal sprite; all others hide
		// it and show the rank number in dark grey.
		var rankvalue = int.Parse(labelRankValue);
		
		if(rankvalue == 1) _rankStar.spriteName = "Icon_Clan_Clan_RankingIcon1";
		else if(rankvalue == 2) _rankStar.spriteName = "Icon_Clan_Clan_RankingIcon2";
		else if(rankvalue == 3) _rankStar.spriteName = "Icon_Clan_Clan_RankingIcon3";
		else { 
			_rankStar.gameObject.SetActive(false);
			_labelRankValue.color = new Color32(72,72,72,255);
		}
		
		_labelTypeValue.text  	= labelTypeValue;
		_labelRankValue.text  	= labelRankValue;
		_labelPointValue.text  	= labelPointValue;
		_labelNameValue.text 		= labelNameValue;
		_labelLevelValue.text 	= level.ToString();
		_uid 						= uid;
		_labelTreasurePointValue.text = labelTreasurePointValue;
		
		if(_cardType == CardType.TreasurePoint){
			_treasurePointBg.SetActive(true);
		}else{
			_trophyBg.SetActive(true);
		}
		
		_titleMark.gameObject.SetActive(false);
		
		// A title mark takes room left of the name, so the name shifts 44 units right. Calling
		// setData again on the same card shifts it again.
		if(titleMark>0){
			_titleMark.spriteName = string.Format("Icon_Clan_Clan_TitlePlayer{0}",titleMark);
			_titleMark.gameObject.SetActive(true);
			var pos = _labelNameValue.transform.localPosition;
			pos.x += 44;
			_labelNameValue.transform.localPosition = pos;
		}
	}
	
	public void setName(string nameObject)
	{
		gameObject.name = nameObject;
	}
	
	public void SetDragonIcon(int dragonMasId,int dragonExp)
	{
		// A master id of 0 falls back to id 1, so an empty slot still gets a valid icon.
		if(dragonMasId == 0) dragonMasId = 1;
		_charaFrame.spriteName = Dinosaur.AttributeIconName( Dinosaur.GetAttributeId(dragonMasId) ,Dinosaur.AttributeIconStatus.Thumbnail);
		
		var dgen = Dinosaur.CalcGenerationFromExp(dragonExp);
		// Only a second-generation dinosaur uses the Battle2nd icon; every other generation uses
		// Battle1St.
		if(dgen==Dinosaur.Generation.GENERATION_2ND){
			_charaIcon.spriteName = Dinosaur.DinosaurIconName(dragonMasId,Dinosaur.DinoStatus.Battle2nd);
		}else{
			_charaIcon.spriteName = Dinosaur.DinosaurIconName(dragonMasId,Dinosaur.DinoStatus.Battle1St);
		}
	}
	
	/// <summary>
	/// ButtonMessageReceiver event.
	/// </summary>
	/// <param name='buttonName'>
	/// Button name.
	/// </param>
	private void ButtonMessageReceiver(string buttonName)
	{
		if(Dialog.BusyDialog())
			return;
		
		// Until Initalize sets a root the card is inert. _uid stays 0 until setData runs.
		if(_root != null)
		{
			SoundManager.PlaySE(SoundManager.SE_TYPE.OBJECT_SELECT);
			_root.SendMessage("OnGuildInfoCard",_uid);
		}
	}

}
