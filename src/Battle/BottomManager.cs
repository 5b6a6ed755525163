/*
 * Shows the currently targeted enemy in the bottom bar: its HP ratio, name and attribute icon.
 * Start finds the three widgets by scene path, so SetTargetEnemyInfo must not run before Start.
 * Passing null clears all three widgets.
 */
using UnityEngine;
using DinosaurLib;
using Battle;

namespace Battle
{
public class BottomManager : MonoBehaviour {

	UIProgressBar enemyBar;
	UISprite attributeIcon;
	UILabel enemyName;

	// Use this for initialization
	void Start () {
		enemyBar = GameObject.Find("enemyBar").GetComponent<UIProgressBar>();
		attributeIcon = GameObject.Find("bottom/targetFrame/AttributeIcon").GetComponent<UISprite>();
		enemyName = GameObject.Find("bottom/targetFrame/name").GetComponent<UILabel>();
	}

	// Update is called once per frame
	void Update () {
	}

	public void SetTargetEnemyInfo( Enemy select )
	{
		SetTargetEnemyBar( select );
		SetTargetEnemyName( select );
		SetTargetEnemyAttribute( select );
	}


	void SetTargetEnemyBar( Enemy select )
	{
		if( select == null )
		{
			enemyBar.value = 0;
			return;
		}

		// A maxHp of zero or less returns before dividing and leaves the bar at its previous
		// value.
		if( select.status.maxHp <= 0 ) return;

		// Float division gives the fill fraction: hp 30 with maxHp 120 gives 0.25.
		float v = (float)select.status.hp / (float)select.status.maxHp;
		enemyBar.value = v;
	}

	void SetTargetEnemyName( Enemy select )
	{

		if( select == null )
		{
			enemyName.text = string.Empty;
			return;
		}

		// charaNo is 1-based, so charaNo 1 reads dinosaurMasters[0].
		int no = select.status.charaNo - 1;
		MasterDinosaur md = DApiReceiverData.dinosaurMasters[no];
		enemyName.text = md.name;
	}


	void SetTargetEnemyAttribute( Enemy select )
	{
		if( select == null )
		{
			attributeIcon.enabled = false;
			return;
		}

		//テクスチャの名前を変える（属性ごと）
		int no = select.status.charaNo - 1;
		MasterDinosaur md = DApiReceiverData.dinosaurMasters[no];
		// The master's numeric attribute id is cast straight to the enum, so the two numberings
		// must match.
		EnumDinosaurAttribute attributeId = (EnumDinosaurAttribute)md.dinosaurAttributeId;
		
		string s = Attribute.GetSpriteName(attributeId);

		// Re-enabled here because a null target earlier disables the icon.
		attributeIcon.enabled = true;
		attributeIcon.spriteName = s;
	}

}
}
